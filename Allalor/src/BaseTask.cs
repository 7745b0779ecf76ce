using System;
using Newtonsoft.Json;

/// <summary>
/// One objective of a milestone, counted from the game's reports according to its template's kind
/// (TTaskBuildHabitat, TTaskCollectItem, ...): DBaseTask.Amount moves toward GoalCount. The data is
/// saved with the milestone.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class BaseTask
{
	[JsonProperty("data")]
	private DBaseTask m_Data;

	public BaseTask()
	{
	}

	public BaseTask(DBaseTask aData)
	{
		m_Data = aData;
	}

	public DBaseTask Data
	{
		get { return m_Data; }
	}

	/// <summary>
	/// From 0 to 1; a task without goal is complete.
	/// </summary>
	public float Completion
	{
		get { return m_Data.GoalCount <= 0 ? 1f : Math.Min(1f, (float)m_Data.Amount / m_Data.GoalCount); }
	}

	public bool IsCompleted
	{
		get { return Completion >= 1f; }
	}

	/// <summary>
	/// Counts a report for this task. Returns true when the amount changed.
	/// </summary>
	public bool OnReport(CDDispatch aCDDispatch)
	{
		if (IsCompleted)
		{
			return false;
		}

		int previous = m_Data.Amount;
		TBase template = m_Data.Template;
		object[] p = aCDDispatch.m_Params;

		switch (aCDDispatch.m_DispatchID)
		{
			case CDDispatchId.GRID_NODE_RACE_CONSTRUCTION_END:
				if (template is TTaskBuildHabitat && p[0] is Node && MatchesId(((TTaskBuildHabitat)template).Race, ((Node)p[0]).Data.Race))
				{
					m_Data.Amount++;
				}
				break;

			case CDDispatchId.GRID_NODE_CLEANING_END:
				if (template is TTaskCleanSpaceWaste)
				{
					m_Data.Amount++;
				}
				break;

			case CDDispatchId.ITEM_ADD:
				DispatchAddItemContent content = p[0] as DispatchAddItemContent;
				if (content == null || content.m_Item == null)
				{
					break;
				}
				int quantity = Math.Max(1, (int)content.m_Quantity);
				if (template is TTaskCollectItem && MatchesId(((TTaskCollectItem)template).Item, content.m_Item.Id))
				{
					m_Data.Amount += quantity;
				}
				else if (template is TTaskCraftItem && content.m_IsCrafted && MatchesId(((TTaskCraftItem)template).Item, content.m_Item.Id))
				{
					m_Data.Amount += quantity;
				}
				break;

			case CDDispatchId.MISSION_END:
				Mission mission = (Mission)p[0];
				if (!mission.MissionData.Completed)
				{
					break;
				}
				if (template is TTaskCompleteStoryMission)
				{
					if (MatchesId(((TTaskCompleteStoryMission)template).StoryMission, mission.MissionData.Id))
					{
						m_Data.Amount++;
					}
				}
				else if (template is TTaskCompleteMission)
				{
					m_Data.Amount++;
				}
				break;

			case CDDispatchId.RACE_REPUTATION_LEVEL_UP:
				if (template is TTaskReachReputationLevel && MatchesId(((TTaskReachReputationLevel)template).Race, (string)p[0]) && p.Length > 1)
				{
					m_Data.Amount = Math.Max(m_Data.Amount, (int)p[1]);
				}
				break;

			case CDDispatchId.RACE_DISCOVER:
				if (template is TTaskUnlockRace && MatchesId(((TTaskUnlockRace)template).Race, (string)p[0]))
				{
					m_Data.Amount++;
				}
				break;

			case CDDispatchId.TIMED_ACTION_ADD:
				if (template is TTaskUseProbe && p[0] is TravelProbeAction)
				{
					m_Data.Amount++;
				}
				break;
		}

		m_Data.Amount = Math.Min(m_Data.Amount, Math.Max(m_Data.GoalCount, 0));
		return m_Data.Amount != previous;
	}

	/// <summary>
	/// A task without a target id counts any.
	/// </summary>
	private static bool MatchesId(TemplateId aTarget, string aId)
	{
		return aTarget == null || string.IsNullOrEmpty(aTarget.Id) || aTarget.Id == aId;
	}
}
