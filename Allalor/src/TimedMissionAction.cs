using System;
using Newtonsoft.Json;

/// <summary>
/// The time a spawned mission waits for a crew. If it runs out before the mission starts,
/// MissionManager expires the mission (MISSION_EXPIRED).
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class TimedMissionAction : BaseTimedAction
{
	[JsonProperty("mission")]
	private string m_MissionUniqueId;

	public TimedMissionAction()
	{
	}

	public TimedMissionAction(TTimedAction aTimedActionTemplate, Mission aMission) : base(aTimedActionTemplate)
	{
		m_MissionUniqueId = aMission.MissionData.UniqueId;
	}

	public string MissionUniqueId
	{
		get { return m_MissionUniqueId; }
	}

	public override void OnComplete()
	{
		Manager.Mission.ExpireMission(m_MissionUniqueId);
	}
}
