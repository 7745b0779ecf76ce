using System;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// A shuttle flying from OriginId (at OriginPos, which is not a subzone centre when it turned back
/// mid-flight) to DestinationId. When it lands it sends TRAVEL_SHUTTLE_COMPLETE [action] to
/// SpaceMapManager.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class TravelShuttleAction : BaseTimedAction
{
	[JsonProperty("shuttle")]
	private string m_ShuttleId;

	[JsonProperty("origin")]
	private string m_OriginId;

	[JsonProperty("destination")]
	private string m_DestinationId;

	[JsonProperty("originX")]
	private float m_OriginX;

	[JsonProperty("originY")]
	private float m_OriginY;

	[JsonProperty("originZ")]
	private float m_OriginZ;

	private Shuttle m_Shuttle;

	public TravelShuttleAction()
	{
	}

	/// <summary>
	/// The origin is the subzone the shuttle is in, or heading to when it turns back.
	/// </summary>
	public TravelShuttleAction(TTimedAction aTimedActionTemplate, Shuttle aShuttle, string aDestinationId, Vector3 aOriginPos) : base(aTimedActionTemplate)
	{
		m_Shuttle = aShuttle;
		m_ShuttleId = aShuttle.UniqueId;
		m_OriginId = aShuttle.Data.SubZoneId;
		m_DestinationId = aDestinationId;
		m_OriginX = aOriginPos.x;
		m_OriginY = aOriginPos.y;
		m_OriginZ = aOriginPos.z;
	}

	public string ShuttleId
	{
		get { return m_ShuttleId; }
	}

	public Shuttle Shuttle
	{
		get { return FindItem(ref m_Shuttle, m_ShuttleId); }
	}

	public string OriginId
	{
		get { return m_OriginId; }
	}

	public string DestinationId
	{
		get { return m_DestinationId; }
	}

	public Vector3 OriginPos
	{
		get { return new Vector3(m_OriginX, m_OriginY, m_OriginZ); }
	}

	public override void OnComplete()
	{
		Manager.CDCore.BroadcastCommand(CDDispatchId.TRAVEL_SHUTTLE_COMPLETE, this);
	}
}
