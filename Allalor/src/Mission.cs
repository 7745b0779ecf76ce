using System;
using Newtonsoft.Json;

/// <summary>
/// A mission spawned in a subzone (DMission). It waits for a crew until its TimedMissionAction
/// runs out; once started it walks its situations with the shuttle that took it. The situations
/// are not saved: a mission loaded while running generates them again.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class Mission
{
	[JsonProperty("data")]
	private DMission m_MissionData;

	[JsonProperty("marker")]
	private int m_MarkerIndex = -1;

	[JsonProperty("shuttle")]
	private string m_ShuttleId;

	[JsonProperty("situation")]
	private int m_CurrentSituationIndex = -1;

	private Shuttle m_Shuttle;

	public Mission()
	{
	}

	public Mission(DMission aMissionData)
	{
		m_MissionData = aMissionData;
	}

	public DMission MissionData
	{
		get { return m_MissionData; }
	}

	/// <summary>
	/// The marker point used in the subzone, -1 while none is taken.
	/// </summary>
	public int MarkerIndex
	{
		get { return m_MarkerIndex; }
		set { m_MarkerIndex = value; }
	}

	/// <summary>
	/// The expiry of a mission not started yet; null once started or for an unlimited mission.
	/// </summary>
	public TimedMissionAction TimedAction
	{
		get { return (TimedMissionAction)Manager.TimedAction.Find(aX => aX is TimedMissionAction && ((TimedMissionAction)aX).MissionUniqueId == m_MissionData.UniqueId); }
	}

	public bool IsStarted
	{
		get { return m_CurrentSituationIndex >= 0; }
	}

	/// <summary>
	/// -1 before the start.
	/// </summary>
	public int CurrentSituationIndex
	{
		get { return m_CurrentSituationIndex; }
		set { m_CurrentSituationIndex = value; }
	}

	public DSituation CurrentSituation
	{
		get
		{
			return m_CurrentSituationIndex >= 0 && m_CurrentSituationIndex < m_MissionData.m_Situations.Count ? m_MissionData.m_Situations[m_CurrentSituationIndex] : null;
		}
	}

	/// <summary>
	/// The shuttle whose crew runs the mission.
	/// </summary>
	public Shuttle Shuttle
	{
		get
		{
			if (m_Shuttle == null && !string.IsNullOrEmpty(m_ShuttleId))
			{
				m_Shuttle = Manager.Inventory.GetItemByUniqueId(m_ShuttleId) as Shuttle;
			}
			return m_Shuttle;
		}
		set
		{
			m_Shuttle = value;
			m_ShuttleId = value != null ? value.UniqueId : null;
		}
	}
}
