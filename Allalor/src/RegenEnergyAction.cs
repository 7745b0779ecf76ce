using System;
using Newtonsoft.Json;

/// <summary>
/// A shuttle's energy regeneration: every run adds its EnergyRegenerate total, plus the Alpha
/// bonus while it is docked in Alpha, up to its maximum.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class RegenEnergyAction : BaseTimedAction
{
	[JsonProperty("shuttle")]
	private string m_ShuttleId;

	private Shuttle m_Shuttle;

	public RegenEnergyAction()
	{
	}

	public RegenEnergyAction(TTimedAction aTimedActionTemplate, Shuttle aShuttle) : base(aTimedActionTemplate)
	{
		m_Shuttle = aShuttle;
		m_ShuttleId = aShuttle.UniqueId;
	}

	public string ShuttleId
	{
		get { return m_ShuttleId; }
	}

	public Shuttle Shuttle
	{
		get { return FindItem(ref m_Shuttle, m_ShuttleId); }
	}

	public override void OnComplete()
	{
		Shuttle shuttle = Shuttle;
		if (shuttle == null)
		{
			// The shuttle is gone (dismantled): its regeneration goes with it.
			Manager.CDCore.BroadcastCommand(CDDispatchId.TIMED_ACTION_REMOVE, this);
			return;
		}

		if (shuttle.Energy >= shuttle.MaxEnergy)
		{
			return;
		}

		float regen = shuttle.GetEnergyRegeneration();
		if (shuttle.IsAvailable)
		{
			regen += TemplateConfig.GlobalConfig().RegenBonusInAlpha;
		}
		shuttle.ChangeEnergy(regen);
	}
}
