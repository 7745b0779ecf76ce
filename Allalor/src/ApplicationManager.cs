/*
 * Holds game updates when the app comes back from the background and releases them after the
 * server answers a ping. Pause events are ignored until GAME_STARTED arrives. On return it pauses
 * updates, flags a forced ping, opens the loading overlay and sends APPLICATION_ON_PAUSE as a
 * command; going to the background only sends the report. A later PING_SERVER_SUCCESS with the
 * flag set resumes updates, closes the overlay and reports the app as unpaused.
 */
using System.Collections;
using UnityEngine;

public class ApplicationManager : AbstractManager, ICDReportListener
{
    // Instance attributes

    // Pause/Resume
    private bool m_Enable = false;
    /// <summary>
    /// Set on return from background so that only the next ping success resumes updates; other ping
    /// successes are ignored.
    /// </summary>
    private bool m_ForcedPing = false;

    // Register
    public override void Register()
    {
        Manager.Application = this;
        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, name);
    }

    // Init
    public override IEnumerator Init()
    {
        Manager.CDCore.Register(this);

        yield return base.Init();

        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, "ApplicationManager");
    }

    // On Destroy function
    void OnDestroy()
    {
        if (Manager.CDCore != null)
        {
            Manager.CDCore.Unregister(this);
        }
    }

    /// <summary>
    /// Called when [report].
    /// </summary>
    /// <param name="aCDDispatch">The a CD dispatch.</param>
    public void OnReport(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.GAME_STARTED:
                m_Enable = true;
                break;
            case CDDispatchId.PING_SERVER_SUCCESS:
                OnPingServerSuccess();
                break;
        }
    }

	#region InjectionPoints
    /// <summary>
    /// Called when [application paused].
    /// </summary>
    /// <param name="aPaused">if set to <c>true</c> [a paused].</param>
    private void OnApplicationPause(bool aPaused)
    {
        // Before GAME_STARTED there is nothing to hold, so pause events are ignored.
        if (!m_Enable)
            return;

        // aPaused is false when the app returns to the foreground; updates then stay paused until
        // a ping succeeds.
        if (!aPaused)
        {
            Manager.Update.Pause();
            m_ForcedPing = true;

            Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.LoadingOverlay);
            Manager.CDCore.BroadcastCommand(CDDispatchId.APPLICATION_ON_PAUSE, aPaused);
        }
        else Manager.CDCore.BroadcastReport(CDDispatchId.APPLICATION_ON_PAUSE, aPaused);
    }

    /// <summary>
    /// Called when ping server success.
    /// </summary>
    private void OnPingServerSuccess()
    {
        // Clearing the flag first means a repeated ping success does not resume or report again.
        if (m_ForcedPing)
        {
            Manager.Update.Resume();

            m_ForcedPing = false;

            // The overlay is closed only if still open, since another handler may already have
            // closed it.
            if (Manager.Screen.IsScreenOpen(EScreen.LoadingOverlay))
            {
                Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CLOSE, EScreen.LoadingOverlay);
            }
            Manager.CDCore.BroadcastReport(CDDispatchId.APPLICATION_ON_PAUSE, false);
        }
    }
	#endregion
}
