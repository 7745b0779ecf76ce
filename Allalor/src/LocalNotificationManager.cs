using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The notifications the device shows while the game is closed. Each timed action the player
/// waits for (shuttle travel, factory production, skill training, shuttle building) gets one at its
/// end, from the template of that type in the local notification config, and loses it when it
/// completes or is removed. When the game goes to the background the pending ones, and a launch
/// reminder, are handed to the device; they are taken back when the game returns. A template with
/// UseTimeOfDay moves its notification to that time of its day, and MaxOnePerDay keeps one a day.
/// The list is kept in the save.
/// </summary>
public class LocalNotificationManager : AbstractManager, ICDReportListener, ISave
{
    private List<LocalNotificationData> m_Notifications = new List<LocalNotificationData>();
    private Dictionary<int, List<string>> m_ScheduledByDay = new Dictionary<int, List<string>>();
    private bool m_IsSentToDevice;

    public override void Register()
    {
        Manager.LocalNotification = this;
        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, gameObject.name);
    }

    public override IEnumerator Init()
    {
        Manager.Save.Register(this);
        Manager.CDCore.Register(this);

        yield return base.Init();

        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, "LocalNotificationManager");
    }

    private void OnDestroy()
    {
        if (Manager.CDCore != null)
        {
            Manager.CDCore.Unregister(this);
        }
    }

    public void OnReport(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.TIMED_ACTION_ADD:
                Schedule((BaseTimedAction)aCDDispatch.m_Params[0]);
                break;

            case CDDispatchId.TIMED_ACTION_COMPLETE:
            case CDDispatchId.TIMED_ACTION_REMOVE:
                {
                    string l_UniqueId = ((BaseTimedAction)aCDDispatch.m_Params[0]).UniqueId;
                    m_Notifications.RemoveAll(aNotification => aNotification.UniqueId == l_UniqueId);
                }
                break;
        }
    }

    private static ELocalNotificationType GetNotificationType(BaseTimedAction aAction)
    {
        if (aAction is TravelShuttleAction)
        {
            return ELocalNotificationType.TravelShuttle;
        }
        if (aAction is FactoryProductionAction)
        {
            return ELocalNotificationType.Factory01;
        }
        if (aAction is TrainingAction)
        {
            return ELocalNotificationType.Skill;
        }
        if (aAction is ShipBuildAction)
        {
            return ELocalNotificationType.Hangar01;
        }
        return ELocalNotificationType.Invalid;
    }

    private static TBaseLocalNotif FindTemplate(Predicate<TBaseLocalNotif> aMatch)
    {
        foreach (TemplateId l_Id in TemplateConfig.LocalNotifConfig.Notifications)
        {
            TBaseLocalNotif l_Template = TemplateConfig.GetBaseLocalNotif(l_Id.Id);
            if (aMatch(l_Template))
            {
                return l_Template;
            }
        }
        return null;
    }

    private void Schedule(BaseTimedAction aAction)
    {
        ELocalNotificationType l_Type = GetNotificationType(aAction);
        TBaseLocalNotif l_Template = l_Type == ELocalNotificationType.Invalid ? null : FindTemplate(aTemplate => aTemplate.Type == l_Type);
        if (l_Template == null)
        {
            return;
        }

        LocalNotificationData l_Notification = CreateNotification(l_Template, aAction.EndDateTime, aAction.UniqueId);
        if (l_Notification != null)
        {
            m_Notifications.RemoveAll(aNotification => aNotification.UniqueId == l_Notification.UniqueId);
            m_Notifications.Add(l_Notification);
        }
    }

    private static int GetDateId(DateTime aDate)
    {
        return aDate.Year * 1000 + aDate.DayOfYear;
    }

    /// <summary>
    /// Null when the template allows one a day and that day already has one; the launch reminder,
    /// made anew at each pause, is not counted.
    /// </summary>
    private LocalNotificationData CreateNotification(TBaseLocalNotif aTemplate, DateTime aDate, string aUniqueId, bool aCountInDay = true)
    {
        DateTime l_Adjusted = aTemplate.UseTimeOfDay ? aDate.Date + aTemplate.TimeOfDay : aDate;
        if (l_Adjusted < aDate)
        {
            l_Adjusted = l_Adjusted.AddDays(1);
        }

        int l_DateId = GetDateId(l_Adjusted);
        List<string> l_OfDay;
        if (!m_ScheduledByDay.TryGetValue(l_DateId, out l_OfDay))
        {
            l_OfDay = new List<string>();
        }
        if (aTemplate.MaxOnePerDay && l_OfDay.Contains(aTemplate.Id))
        {
            return null;
        }
        if (aCountInDay)
        {
            l_OfDay.Add(aTemplate.Id);
            m_ScheduledByDay[l_DateId] = l_OfDay;
        }

        return new LocalNotificationData
        {
            Type = aTemplate.Type,
            OriginalScheduledDate = aDate,
            AdjustedScheduledDate = l_Adjusted,
            TemplateId = aTemplate.Id,
            DateId = l_DateId,
            UniqueId = aUniqueId
        };
    }

    /// <summary>
    /// No notification service of a device is linked here: what would be handed to it is logged.
    /// </summary>
    private void OnApplicationPause(bool aPaused)
    {
        if (!IsInit)
        {
            return;
        }

        if (aPaused)
        {
            List<LocalNotificationData> l_ToSend = new List<LocalNotificationData>(m_Notifications);
            TBaseLocalNotif l_Reminder = FindTemplate(aTemplate => aTemplate is TLocalNotifLaunchReminder);
            if (l_Reminder != null)
            {
                DateTime l_Date = Manager.Time.ServerTime.AddDays(((TLocalNotifLaunchReminder)l_Reminder).Days);
                LocalNotificationData l_Notification = CreateNotification(l_Reminder, l_Date, l_Reminder.Id, false);
                if (l_Notification != null)
                {
                    l_ToSend.Add(l_Notification);
                }
            }
            foreach (LocalNotificationData l_Notification in l_ToSend)
            {
                TBaseLocalNotif l_Template = TemplateConfig.GetBaseLocalNotif(l_Notification.TemplateId);
                Debug.Log("LocalNotificationManager :: scheduled " + l_Template.Title + " at " + l_Notification.AdjustedScheduledDate);
            }
            m_IsSentToDevice = l_ToSend.Count > 0;
        }
        else if (m_IsSentToDevice)
        {
            m_IsSentToDevice = false;
            Debug.Log("LocalNotificationManager :: scheduled notifications cancelled");
        }
    }

    public void OnGameStateLoaded(ref GameState aGameState)
    {
        m_Notifications = aGameState.m_LocalNotifs ?? new List<LocalNotificationData>();
        m_ScheduledByDay = aGameState.m_ScheduldedLocalNotifs ?? new Dictionary<int, List<string>>();
    }

    /// <summary>
    /// Days already past are dropped from the per-day record.
    /// </summary>
    public void OnGameStateSaved(ref GameState aGameState)
    {
        int l_Today = GetDateId(Manager.Time.ServerTime);
        foreach (int l_DateId in new List<int>(m_ScheduledByDay.Keys))
        {
            if (l_DateId < l_Today)
            {
                m_ScheduledByDay.Remove(l_DateId);
            }
        }
        aGameState.m_LocalNotifs = new List<LocalNotificationData>(m_Notifications);
        aGameState.m_ScheduldedLocalNotifs = new Dictionary<int, List<string>>(m_ScheduledByDay);
    }
}
