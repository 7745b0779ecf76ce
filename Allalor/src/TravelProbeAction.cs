using System;
using Newtonsoft.Json;

/// <summary>
/// A probe flying from Alpha to a subzone. When it arrives it sends TRAVEL_PROBE_COMPLETE
/// [action]; SpaceMapManager then starts its ProbeExpireAction.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class TravelProbeAction : BaseTimedAction
{
	[JsonProperty("probe")]
	private string m_ProbeId;

	[JsonProperty("destination")]
	private string m_Destination;

	private Probe m_Probe;

	public TravelProbeAction()
	{
	}

	public TravelProbeAction(TTimedAction aTimedActionTemplate, Probe aProbe, string aDestination) : base(aTimedActionTemplate)
	{
		m_Probe = aProbe;
		m_ProbeId = aProbe.UniqueId;
		m_Destination = aDestination;
	}

	public Probe Probe
	{
		get { return FindItem(ref m_Probe, m_ProbeId); }
	}

	public string Destination
	{
		get { return m_Destination; }
	}

	public override void OnComplete()
	{
		Manager.CDCore.BroadcastCommand(CDDispatchId.TRAVEL_PROBE_COMPLETE, this);
	}
}
