using System;
using Newtonsoft.Json;

/// <summary>
/// The life of a probe at its subzone. At its end it sends PROBE_EXPIRE_COMPLETE [action];
/// SpaceMapManager frees the probe's marker and discovery and removes the probe.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class ProbeExpireAction : BaseTimedAction
{
	[JsonProperty("probe")]
	private string m_ProbeId;

	private Probe m_Probe;

	public ProbeExpireAction()
	{
	}

	public ProbeExpireAction(TTimedAction aTimedActionTemplate, Probe aProbe) : base(aTimedActionTemplate)
	{
		m_Probe = aProbe;
		m_ProbeId = aProbe.UniqueId;
	}

	public Probe Probe
	{
		get { return FindItem(ref m_Probe, m_ProbeId); }
	}

	public override void OnComplete()
	{
		Manager.CDCore.BroadcastCommand(CDDispatchId.PROBE_EXPIRE_COMPLETE, this);
	}
}
