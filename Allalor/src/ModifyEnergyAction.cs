using System;
using Newtonsoft.Json;

/// <summary>
/// Energy given to (or taken from) a shuttle once the delay is over: a collected battery's energy
/// reaches the shuttle when its effect does.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class ModifyEnergyAction : BaseTimedAction
{
	[JsonProperty("energy")]
	private int m_Energy;

	[JsonProperty("shuttle")]
	private string m_ShuttleId;

	private Shuttle m_Shuttle;

	public ModifyEnergyAction()
	{
	}

	public ModifyEnergyAction(TTimedAction aTimedActionTemplate, int aEnergy, Shuttle aShuttle) : base(aTimedActionTemplate)
	{
		m_Energy = aEnergy;
		m_Shuttle = aShuttle;
		m_ShuttleId = aShuttle != null ? aShuttle.UniqueId : null;
	}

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
	}

	public override void OnComplete()
	{
		if (Shuttle != null)
		{
			Shuttle.ChangeEnergy(m_Energy);
		}
	}
}
