using System;
using Newtonsoft.Json;

/// <summary>
/// The race progress of the first save version, kept as an inventory item. SaveConverterV1 turns
/// each one into a Race of GameState.m_RaceDict and drops it.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class RaceInfoSave : BaseItem
{
	[JsonProperty("reputation")]
	public float m_Reputation;

	[JsonProperty("yearOfDiscovery")]
	public int m_YearOfDiscory;

	[JsonProperty("level")]
	public int m_RaceLevel;

	[JsonProperty("nextReward")]
	public BaseItem m_NextReward;

	[JsonProperty("qtyNextReward")]
	public int m_QtyNextReward;

	public RaceInfoSave()
	{
	}

	public RaceInfoSave(DItem aItemData) : base(aItemData)
	{
	}

	public DItem Data
	{
		get { return GetData(); }
	}

	public override BaseItem Create(DItem aItemData)
	{
		return new RaceInfoSave(aItemData);
	}
}
