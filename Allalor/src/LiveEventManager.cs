using System;
using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SpilGames.Unity;
using UnityEngine;

/// <summary>
/// Runs the current live event. The event is announced by the publisher's game config (key
/// "liveEvent": its "type" and its fields) or started with StartLiveEvent; it becomes current
/// while the server time is within its dates, reporting LIVE_EVENT_START [event], and ends at its
/// EndDate with LIVE_EVENT_END [event], which also drops the player's progress in it. The progress
/// is saved with the game.
/// </summary>
public class LiveEventManager : AbstractManager, ISave
{
    const string CONFIG_KEY = "liveEvent";

    BaseLiveEvent m_ScheduledEvent;
    BaseLiveEvent m_CurrentLiveEvent;
    LiveEventProgress m_LiveEventProgress;

    public BaseLiveEvent CurrentLiveEvent
    {
        get { return m_CurrentLiveEvent; }
    }

    public bool EventAvailable
    {
        get { return m_CurrentLiveEvent != null; }
    }

    public LiveEventProgress LiveEventProgress
    {
        get { return m_LiveEventProgress; }
        set { m_LiveEventProgress = value; }
    }

    public bool HasCurrentEvent(ELiveEventType aType)
    {
        return m_CurrentLiveEvent != null && m_CurrentLiveEvent.Type == aType;
    }

    public override void Register()
    {
        Manager.LiveEvent = this;
        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, gameObject.name);
    }

    public override IEnumerator Init()
    {
        Manager.Save.Register(this);
        Manager.Update.Register(EUpdateType.Normal, OnUpdate);

        m_ScheduledEvent = ReadLiveEvent(Spil.Instance.GetConfigAll());

        yield return base.Init();

        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, "LiveEventManager");
    }

    void OnDestroy()
    {
        if (Manager.Update != null)
        {
            Manager.Update.Unregister(EUpdateType.Normal, OnUpdate);
        }
    }

    /// <summary>
    /// Schedules an event; it starts at once if its dates include now. A current event of another
    /// kind ends first.
    /// </summary>
    public void StartLiveEvent(BaseLiveEvent aLiveEvent)
    {
        if (m_CurrentLiveEvent != null && m_CurrentLiveEvent != aLiveEvent)
        {
            EndLiveEvent();
        }
        m_ScheduledEvent = aLiveEvent;
        OnUpdate();
    }

    void OnUpdate()
    {
        DateTime now = Manager.Time.ServerTime;

        if (m_CurrentLiveEvent != null && now >= m_CurrentLiveEvent.EndDate)
        {
            EndLiveEvent();
        }

        if (m_CurrentLiveEvent == null && m_ScheduledEvent != null && m_ScheduledEvent.IsRunning(now))
        {
            m_CurrentLiveEvent = m_ScheduledEvent;
            Manager.CDCore.BroadcastReport(CDDispatchId.LIVE_EVENT_START, m_CurrentLiveEvent);
        }
    }

    void EndLiveEvent()
    {
        BaseLiveEvent endedEvent = m_CurrentLiveEvent;
        m_CurrentLiveEvent = null;
        if (m_ScheduledEvent == endedEvent)
        {
            m_ScheduledEvent = null;
        }
        m_LiveEventProgress = null;
        Manager.CDCore.BroadcastReport(CDDispatchId.LIVE_EVENT_END, endedEvent);
    }

    /// <summary>
    /// The event in the config's "liveEvent" entry, or null when the config has none (or none of a
    /// known type).
    /// </summary>
    BaseLiveEvent ReadLiveEvent(string aConfigJson)
    {
        if (string.IsNullOrEmpty(aConfigJson))
        {
            return null;
        }

        try
        {
            JToken entry = JObject.Parse(aConfigJson)[CONFIG_KEY];
            if (entry == null || entry.Type != JTokenType.Object)
            {
                return null;
            }

            ELiveEventType type;
            if (!Enum.TryParse((string)entry["type"], out type))
            {
                return null;
            }

            switch (type)
            {
                case ELiveEventType.LootboxHacking:
                    return entry.ToObject<LootboxHackingLiveEvent>();
            }
        }
        catch (JsonException e)
        {
            Debug.LogWarning("LiveEventManager :: unreadable live event config: " + e.Message);
        }
        return null;
    }

    public void OnGameStateLoaded(ref GameState aGameState)
    {
        m_LiveEventProgress = aGameState.m_LiveEventProgress;
    }

    public void OnGameStateSaved(ref GameState aGameState)
    {
        aGameState.m_LiveEventProgress = m_LiveEventProgress;
    }
}
