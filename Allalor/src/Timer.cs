using System;
using UnityEngine;

/// <summary>
/// One-shot timer on the UpdateManager: after aDuration seconds of game time it calls its action
/// once and stops. Unregister stops it before then.
/// </summary>
public class Timer
{
    private float m_TimeLeft;
    private Action m_OnComplete;
    private bool m_IsRunning;

    public Timer(float aDuration, Action aOnComplete)
    {
        m_TimeLeft = aDuration;
        m_OnComplete = aOnComplete;
        m_IsRunning = true;
        Manager.Update.Register(EUpdateType.Normal, OnUpdate);
    }

    public bool IsRunning { get { return m_IsRunning; } }

    private void OnUpdate()
    {
        m_TimeLeft -= Time.deltaTime;
        if (m_TimeLeft <= 0f)
        {
            // Stopped before the call, so the action may start a new timer.
            Unregister();
            if (m_OnComplete != null)
            {
                m_OnComplete();
            }
        }
    }

    public void Unregister()
    {
        if (!m_IsRunning)
        {
            return;
        }
        m_IsRunning = false;
        Manager.Update.Unregister(EUpdateType.Normal, OnUpdate);
    }
}
