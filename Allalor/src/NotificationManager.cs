using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows in-game notifications one at a time. NOTIFICATION_ADD [NotificationData] queues one
/// (higher priority first, then in order of arrival); the next is started with the command
/// NOTIFICATION_START [data] and ended after its duration with NOTIFICATION_END. The notification
/// screen answers NOTIFICATION_REMOVE once its toaster is gone, and the next one starts.
/// </summary>
public class NotificationManager : AbstractManager, ICDCommandListener
{
    /// <summary>
    /// Seconds a notification stays when its template gives no duration.
    /// </summary>
    [SerializeField]
    private float m_DefaultDuration = 3f;

    private readonly List<NotificationData> m_Waiting = new List<NotificationData>();
    private NotificationData m_Current;

    public override void Register()
    {
        Manager.Notification = this;
        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, gameObject.name);
    }

    public override IEnumerator Init()
    {
        Manager.CDCore.Register(this);

        yield return base.Init();

        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, "NotificationManager");
    }

    private void OnDestroy()
    {
        if (Manager.CDCore != null)
        {
            Manager.CDCore.Unregister(this);
        }
    }

    public void OnCommand(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.NOTIFICATION_ADD:
                {
                    NotificationData l_Data = (NotificationData)aCDDispatch.m_Params[0];
                    int l_Index = m_Waiting.FindIndex(aWaiting => aWaiting.Priority < l_Data.Priority);
                    m_Waiting.Insert(l_Index < 0 ? m_Waiting.Count : l_Index, l_Data);
                    StartNext();
                }
                break;

            case CDDispatchId.NOTIFICATION_REMOVE:
                // A toaster tapped ends before its time: its pending end must not end the next one.
                StopAllCoroutines();
                m_Current = null;
                StartNext();
                break;
        }
    }

    private void StartNext()
    {
        if (m_Current != null || m_Waiting.Count == 0)
        {
            return;
        }

        m_Current = m_Waiting[0];
        m_Waiting.RemoveAt(0);
        Manager.CDCore.BroadcastCommand(CDDispatchId.NOTIFICATION_START, m_Current);
        StartCoroutine(EndAfter(m_Current.Duration > 0f ? m_Current.Duration : m_DefaultDuration));
    }

    private IEnumerator EndAfter(float aDuration)
    {
        yield return new WaitForSeconds(aDuration);

        Manager.CDCore.BroadcastCommand(CDDispatchId.NOTIFICATION_END);
    }
}
