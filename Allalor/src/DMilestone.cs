/*
 * Holds the saved progress of one milestone: the last year and progress value the player saw, plus
 * live task instances. Year range, unlocks, tension levels, battery spawns and reward are read
 * from the TMilestone template on each access. The template constructor builds one task per
 * primary task id, while the parameterless one is for deserialization, which fills only the fields
 * marked with JSON names.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class DMilestone : DBase
{
	public DMilestone()
		: base()
	{
	}

	public DMilestone(TMilestone aTemplate)
		: base(aTemplate)
	{
		// Starts as if the objective screen was last seen in the milestone's first year, with no
		// progress seen yet.
		LastYearObjectiveScreenSeen = aTemplate.YearStart;
		LastProgressSeen = 0.0f;

		List<TemplateId> primaryTaskListIds = aTemplate.PrimaryTaskIdList;
		for (int i = 0, iCount = primaryTaskListIds.Count; i < iCount; i++)
		{
			var taskTemplate = TemplateConfig.GetBaseTask(primaryTaskListIds[i].Id);
			PrimaryTaskList.Add(taskTemplate.CreateTask());
		}
	}

	public int YearStart
	{
		get { return ((TMilestone)Template).YearStart; }
	}

	public int YearEnd
	{
		get { return ((TMilestone)Template).YearEnd; }
	}

	public string FinalIdTask
	{
		get { return ((TMilestone)Template).FinalTask.Id; }
	}

	public List<MilestoneUnlockInfo> UnlockList
	{
		get { return ((TMilestone)Template).UnlockList; }
	}

	public List<TensionLevel> TensionLevelList
	{
		get { return ((TMilestone)Template).TensionLevelList; }
	}

	public TLootBox LootboxReward
	{
		get { return TemplateConfig.GetLootBox(((TMilestone)Template).Reward.Id); }
	}

	public List<BatterySpawn> BatterySpawns
	{
		get { return ((TMilestone)Template).BatterySpawns; }
	}

	[JsonProperty("lastyear")]
	public int LastYearObjectiveScreenSeen;

	[JsonProperty("lastSeen")]
	public float LastProgressSeen;

	[JsonProperty("primaryTaskList")]
	public List<BaseTask> PrimaryTaskList = new List<BaseTask>();

	[JsonProperty("finalTask")]
	[DefaultValue(null)]
	public BaseTask FinalTask = null;

	public bool IsPrimaryTasksCompleted
	{
		// LINQ All returns true for an empty list, so a milestone without primary tasks counts as
		// done.
		get { return PrimaryTaskList.All(aT => aT.Completion >= 1f); }
	}
}
