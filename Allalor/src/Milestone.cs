using System;
using Newtonsoft.Json;

/// <summary>
/// A step of the timeline (DMilestone): its primary tasks, then its final task. Once done, its
/// unlocks and rewards are granted when the player confirms it (ObjectiveManager).
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class Milestone
{
	[JsonProperty("data")]
	private DMilestone m_Data;

	public Milestone()
	{
	}

	public Milestone(DMilestone aData)
	{
		m_Data = aData;
	}

	public DMilestone Data
	{
		get { return m_Data; }
	}

	/// <summary>
	/// The average completion of the primary tasks, 1 without any.
	/// </summary>
	public float Progress
	{
		get
		{
			if (m_Data.PrimaryTaskList.Count == 0)
			{
				return 1f;
			}

			float total = 0f;
			for (int i = 0; i < m_Data.PrimaryTaskList.Count; i++)
			{
				total += m_Data.PrimaryTaskList[i].Completion;
			}
			return total / m_Data.PrimaryTaskList.Count;
		}
	}

	/// <summary>
	/// Done when the primary tasks are, and the final task if the milestone has one.
	/// </summary>
	public bool IsCompleted
	{
		get
		{
			if (!m_Data.IsPrimaryTasksCompleted)
			{
				return false;
			}
			return string.IsNullOrEmpty(m_Data.FinalIdTask) || (m_Data.FinalTask != null && m_Data.FinalTask.IsCompleted);
		}
	}

	public BaseTask GetTaskById(string aTaskId)
	{
		BaseTask task = m_Data.PrimaryTaskList.Find(aX => aX.Data.Id == aTaskId);
		if (task == null && m_Data.FinalTask != null && m_Data.FinalTask.Data.Id == aTaskId)
		{
			task = m_Data.FinalTask;
		}
		return task;
	}
}
