/*
 * Milestone template data: a year range, primary task ids, a final task id, unlocks, tension
 * levels, a reward id and battery spawns, each spawn naming a battery, a quantity and a sub-zone.
 * CreateMilestone builds fresh DMilestone progress, which instantiates one task per primary task
 * id, and wraps it in a Milestone.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class BatterySpawn
{
	/// <summary>
	/// Defaults to one battery when the data omits a quantity.
	/// </summary>
	[JsonProperty("Quantity")]
	public int Quantity = 1;

	[JsonProperty("Battery")]
	public TemplateId Battery = new TemplateId();

	[JsonProperty("Subzone")]
	public TemplateId Subzone = new TemplateId();
}

[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class TMilestone : TBase
{
	[JsonProperty("yearStart")]
	public int YearStart;

	[JsonProperty("yearEnd")]
	public int YearEnd;

	[JsonProperty("primaryTaskList")]
	public List<TemplateId> PrimaryTaskIdList = new List<TemplateId>();

	[JsonProperty("finalTask")]
	public TemplateId FinalTask = new TemplateId();

	[JsonProperty("unlockList")]
#pragma warning disable 0649
	public List<MilestoneUnlockInfo> UnlockList = new List<MilestoneUnlockInfo>();
#pragma warning restore 0649

	[JsonProperty("tensionLevelList")]
	public List<TensionLevel> TensionLevelList = new List<TensionLevel>();

	[JsonProperty("Reward")]
	public TemplateId Reward = new TemplateId();

	[JsonProperty("BatterySpawn")]
	public List<BatterySpawn> BatterySpawns = new List<BatterySpawn>();

	public Milestone CreateMilestone()
	{
		return new Milestone(new DMilestone(this));
	}
}
