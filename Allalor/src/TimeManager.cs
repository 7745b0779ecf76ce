using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The game clock every timer reads. ServerTime is the time taken at the last sync plus the time
/// the engine's monotonic clock has run since, so it moves with the player loop and ignores later
/// changes of the device clock. No time server answers here: the sync takes the device time when
/// the module starts.
/// </summary>
public class TimeManager : AbstractManager
{
    private DateTime m_SyncTime;
    private float m_SyncRealtime;

    public DateTime ServerTime
    {
        get { return m_SyncTime.AddSeconds(Time.realtimeSinceStartup - m_SyncRealtime); }
    }

    private void Awake()
    {
        Sync(DateTime.Now);
    }

    /// <summary>
    /// Takes aServerTime as the time of now.
    /// </summary>
    public void Sync(DateTime aServerTime)
    {
        m_SyncTime = aServerTime;
        m_SyncRealtime = Time.realtimeSinceStartup;
    }

    public override void Register()
    {
        Manager.Time = this;
        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, gameObject.name);
    }

    public override IEnumerator Init()
    {
        yield return base.Init();

        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, "TimeManager");
    }
}
