/*
 * Runs registered callbacks from Unity's FixedUpdate, Update and LateUpdate, keeping one
 * UpdateType list per EUpdateType. Register(EUpdateType, Action) and Unregister route to the
 * matching list. Pause sets a flag that makes all three Unity callbacks return early until Resume
 * clears it. Register() publishes the instance as Manager.Update, and Init reports readiness once
 * the base initialisation has finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UpdateManager : AbstractManager
{
    // Members
    Dictionary<EUpdateType, UpdateType> m_UpdateDict;

    bool m_IsPaused;

    // Public Methods

    public UpdateManager()
    {
        // Only these three types are keys; any other EUpdateType value makes Register, Unregister
        // or a Unity update throw KeyNotFoundException.
        Dictionary<EUpdateType, UpdateType> dict = new Dictionary<EUpdateType, UpdateType>();
        dict.Add(EUpdateType.Fixed, new UpdateType());
        dict.Add(EUpdateType.Normal, new UpdateType());
        dict.Add(EUpdateType.Late, new UpdateType());

        m_UpdateDict = dict;
    }
    public override void Register()
    {
        Manager.Update = this;

        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, gameObject.name);
    }

	public override IEnumerator Init()
	{
        yield return base.Init();

        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, "UpdateManager");
    }

    private void FixedUpdate()
    {
        // Pausing skips the callbacks but keeps them registered, and removals queued meanwhile are
        // applied on the first update after Resume.
        if (m_IsPaused == true)
        {
            return;
        }
        m_UpdateDict[EUpdateType.Fixed].RunUpdate();
    }

    private void Update()
    {
        if (m_IsPaused == true)
        {
            return;
        }

        m_UpdateDict[EUpdateType.Normal].RunUpdate();
    }

    private void LateUpdate()
    {
        if (m_IsPaused == true)
        {
            return;
        }
        m_UpdateDict[EUpdateType.Late].RunUpdate();
    }

	public void Register(EUpdateType aUpdateType, Action aFunction)
	{
        m_UpdateDict[aUpdateType].Register(aFunction);
    }

    public void Unregister(EUpdateType aUpdateType, Action aFunction)
    {
        m_UpdateDict[aUpdateType].Unregister(aFunction);
    }

    public void Pause()
    {
        Debug.Log("UpdateManager::Pause");
        this.m_IsPaused = true;
    }

    public void Resume()
    {
        Debug.Log("UpdateManager::Resume");
        this.m_IsPaused = false;
    }
}
