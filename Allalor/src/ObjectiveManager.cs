using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The timeline of milestones (TGlobalConfig.MilestoneList; the save's "objectivedata"). The
/// current milestone's tasks are counted from the game's reports (TASK_UPDATE, TASK_COMPLETE).
/// Its primary tasks done (PRIMARY_TASK_COMPLETE), its final task starts; that done too, the
/// milestone is complete (MILESTONE_COMPLETE) and PopupNewMilestone shows it. Its confirmation
/// (OnMilestoneUnlockShow) grants the unlocks (Alpha grows through ALPHA_UPGRADE, a district,
/// zone or subzone opens) and moves to the next milestone. The year shown runs from the
/// milestone's start year to its end year with the progress of its primary tasks.
/// </summary>
public class ObjectiveManager : AbstractManager, ICDReportListener, ISave
{
	private ObjectiveData m_ObjectiveData = new ObjectiveData();

	/// <summary>
	/// Set while a report is counted: the reports sent meanwhile (TASK_UPDATE...) are not counted.
	/// </summary>
	private bool m_IsCounting;

	public override void Register()
	{
		Manager.Objective = this;
		Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, "ObjectiveManager");
	}

	public override IEnumerator Init()
	{
		Manager.CDCore.Register((ICDReportListener)this);
		Manager.Save.Register((ISave)this);

		yield return base.Init();

		Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, "ObjectiveManager");
	}

	private void OnDestroy()
	{
		if (Manager.CDCore != null)
		{
			Manager.CDCore.Unregister((ICDReportListener)this);
		}
	}

	/// <summary>
	/// Null once every milestone is done.
	/// </summary>
	public Milestone CurrentMilestone
	{
		get { return m_ObjectiveData.m_Current; }
	}

	public int GetCurrentYear()
	{
		Milestone milestone = m_ObjectiveData.m_Current;
		if (milestone == null)
		{
			List<TemplateId> milestones = TemplateConfig.GlobalConfig().MilestoneList;
			return milestones.Count > 0 ? TemplateConfig.GetMilestone(milestones[milestones.Count - 1].Id).YearEnd : 0;
		}

		DMilestone data = milestone.Data;
		return data.YearStart + Mathf.FloorToInt((data.YearEnd - data.YearStart) * milestone.Progress);
	}

	public void OnReport(CDDispatch aCDDispatch)
	{
		// A milestone left done but not confirmed is shown again when the game starts.
		if (aCDDispatch.m_DispatchID == CDDispatchId.GAME_STARTED && m_ObjectiveData.m_IsCompleted)
		{
			Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.PopupNewMilestone);
		}

		Milestone milestone = m_ObjectiveData.m_Current;
		if (milestone == null || m_ObjectiveData.m_IsCompleted || m_IsCounting)
		{
			return;
		}

		m_IsCounting = true;
		try
		{
			CountReport(milestone, aCDDispatch);
		}
		finally
		{
			m_IsCounting = false;
		}
	}

	private void CountReport(Milestone aMilestone, CDDispatch aCDDispatch)
	{
		bool primaryDone = aMilestone.Data.IsPrimaryTasksCompleted;
		for (int i = 0; i < aMilestone.Data.PrimaryTaskList.Count; i++)
		{
			CountTask(aMilestone.Data.PrimaryTaskList[i], aCDDispatch);
		}

		if (!primaryDone && aMilestone.Data.IsPrimaryTasksCompleted)
		{
			Manager.CDCore.BroadcastReport(CDDispatchId.PRIMARY_TASK_COMPLETE, aMilestone);
			if (!string.IsNullOrEmpty(aMilestone.Data.FinalIdTask))
			{
				aMilestone.Data.FinalTask = TemplateConfig.GetBaseTask(aMilestone.Data.FinalIdTask).CreateTask();
			}
		}
		else if (primaryDone && aMilestone.Data.FinalTask != null)
		{
			CountTask(aMilestone.Data.FinalTask, aCDDispatch);
		}

		if (aMilestone.IsCompleted)
		{
			CompleteMilestone(aMilestone);
		}
	}

	private void CountTask(BaseTask aTask, CDDispatch aCDDispatch)
	{
		bool wasCompleted = aTask.IsCompleted;
		if (!aTask.OnReport(aCDDispatch))
		{
			return;
		}

		Manager.CDCore.BroadcastReport(CDDispatchId.TASK_UPDATE, aTask);
		if (!wasCompleted && aTask.IsCompleted)
		{
			Manager.CDCore.BroadcastReport(CDDispatchId.TASK_COMPLETE, aTask);
		}
	}

	private void CompleteMilestone(Milestone aMilestone)
	{
		m_ObjectiveData.m_IsCompleted = true;
		Manager.CDCore.BroadcastReport(CDDispatchId.MILESTONE_COMPLETE, aMilestone);
		Manager.CDCore.BroadcastCommand(CDDispatchId.SAVE_GAME);
		Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.PopupNewMilestone);
	}

	/// <summary>
	/// The player confirmed the completed milestone: its unlocks are applied and the next
	/// milestone of the list starts (none after the last).
	/// </summary>
	public void OnMilestoneUnlockShow()
	{
		Milestone milestone = m_ObjectiveData.m_Current;
		if (milestone == null || !m_ObjectiveData.m_IsCompleted)
		{
			return;
		}

		foreach (MilestoneUnlockInfo unlock in milestone.Data.UnlockList)
		{
			switch (unlock.Type)
			{
				case EMilestoneUnlock.Alpha:
					Manager.CDCore.BroadcastCommand(CDDispatchId.ALPHA_UPGRADE);
					break;
				case EMilestoneUnlock.Grid:
					Manager.CDCore.BroadcastCommand(CDDispatchId.GRID_UNLOCK, unlock.Template.Id);
					break;
				case EMilestoneUnlock.Zone:
					Manager.CDCore.BroadcastCommand(CDDispatchId.SPACEMAP_UNLOCK_ZONE, unlock.Template.Id);
					break;
				case EMilestoneUnlock.SubZone:
					Manager.CDCore.BroadcastCommand(CDDispatchId.SPACEMAP_UNLOCK_SUBZONE, unlock.Template.Id);
					break;
			}
		}

		List<TemplateId> milestones = TemplateConfig.GlobalConfig().MilestoneList;
		m_ObjectiveData.m_Index++;
		m_ObjectiveData.m_IsCompleted = false;
		m_ObjectiveData.m_Current = m_ObjectiveData.m_Index < milestones.Count ? TemplateConfig.GetMilestone(milestones[m_ObjectiveData.m_Index].Id).CreateMilestone() : null;

		Manager.CDCore.BroadcastCommand(CDDispatchId.SAVE_GAME);
	}

	public void OnGameStateLoaded(ref GameState aGameState)
	{
		m_ObjectiveData = aGameState.m_ObjectiveData ?? new ObjectiveData();
	}

	public void OnGameStateSaved(ref GameState aGameState)
	{
		aGameState.m_ObjectiveData = m_ObjectiveData;
	}
}
