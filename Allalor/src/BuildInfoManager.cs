/*
 * Registers itself as Manager.BuildInfo, loads BuildInfoData from its config during Init, and
 * exposes the build fields through read-only properties and a one-line summary. The properties
 * read m_BuildInfoData directly, so Init or ForceReloadInfoData must run first. ToString checks
 * for missing data and logs an error instead of reading it.
 */
using System.Collections;
using UnityEngine;

public class BuildInfoManager : AbstractManager
{
	#region Fields

	[SerializeField]
	private BuildInfoConfig m_BuildInfoConfig;

	private BuildInfoData m_BuildInfoData;

    public enum EEnvironment
	{
		ENV_DEV,
		ENV_LIVE,
		ENV_LOCAL_CONFIG,
	}
	#endregion

	#region ...tors

	#endregion

	#region Main Methods

	#endregion

	#region Public Methods

	#endregion

	#region Event Handler

	public override void Register()
	{
		Manager.BuildInfo = this;
        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, "BuildInfoManager");
	}

	public override IEnumerator Init()
	{
		ForceReloadInfoData();
        yield return base.Init();
        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, "BuildInfoManager");
    }

	#endregion

	#region Helper

	/// <summary>
	/// Public so the data can be re-read; a missing config yields a default-constructed
	/// BuildInfoData.
	/// </summary>
	public void ForceReloadInfoData()
	{
		if (m_BuildInfoConfig == null)
		{
            m_BuildInfoData = new BuildInfoData();
		}
		else
		{
			m_BuildInfoData = m_BuildInfoConfig.GetBuildInfoData();
		}
	}

	public int BuildNumber
	{
		get
		{
			return m_BuildInfoData.m_BuildNumber;
		}
	}

	public string NextMilestone
	{
		get
		{
			return m_BuildInfoData.m_NextMilestone;
		}
	}

	public int SvnRevision
	{
		get
		{
			return m_BuildInfoData.m_SvnRevision;
		}
	}

    public System.DateTime Timestamp
	{
		get
		{
			return m_BuildInfoData.m_Timestamp;
		}
	}

	public string Version
	{
		get
		{
			return m_BuildInfoData.m_Version;
		}
	}

    /// <summary>
    /// Nothing in this class assigns it, so it stays ENV_DEV, the enum's zero value, until set from
    /// outside.
    /// </summary>
    public EEnvironment Environment
    {
        get;
        set;
    }

    public override string ToString()
	{
		if (m_BuildInfoData == null)
		{
			Debug.LogError("BuildInfoManager::ToString::Null m_BuildInfoData");
			return "BuildInfoManager::ToString::Null m_BuildInfoData";
		}
		// Example: build 12, milestone INTERNAL, version 1.0 and revision 345 give "Build
		// #12-INTERNAL, 1.0-rev345 at " followed by the timestamp.
		return "Build #" + BuildNumber + "-" + NextMilestone + ", " + Version + "-rev" + SvnRevision + " at " + Timestamp;
	}
	#endregion
}
