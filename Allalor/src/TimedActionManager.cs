using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Holds the running timed actions. TIMED_ACTION_ADD and TIMED_ACTION_REMOVE commands add and
/// remove them and come back as reports with the same action; every frame (UpdateManager) the due
/// actions are completed: their completion logic runs, then TIMED_ACTION_COMPLETE is reported.
/// The list is the save's "timedactions".
/// </summary>
public class TimedActionManager : AbstractManager, ICDCommandListener, ISave
{
	private List<BaseTimedAction> m_TimedActionList = new List<BaseTimedAction>();

	public override void Register()
	{
		Manager.TimedAction = this;
		Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, "TimedActionManager");
	}

	public override IEnumerator Init()
	{
		Manager.CDCore.Register((ICDCommandListener)this);
		Manager.Save.Register((ISave)this);
		Manager.Update.Register(EUpdateType.Normal, Tick);

		yield return base.Init();

		Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, "TimedActionManager");
	}

	private void OnDestroy()
	{
		if (Manager.CDCore != null)
		{
			Manager.CDCore.Unregister((ICDCommandListener)this);
		}
	}

	public BaseTimedAction Find(Predicate<BaseTimedAction> aMatch)
	{
		return m_TimedActionList.Find(aMatch);
	}

	public List<BaseTimedAction> FindAll(Predicate<BaseTimedAction> aMatch)
	{
		return m_TimedActionList.FindAll(aMatch);
	}

	public void OnCommand(CDDispatch aCDDispatch)
	{
		switch (aCDDispatch.m_DispatchID)
		{
			case CDDispatchId.TIMED_ACTION_ADD:
				AddAction((BaseTimedAction)aCDDispatch.m_Params[0]);
				break;

			case CDDispatchId.TIMED_ACTION_REMOVE:
				RemoveAction((BaseTimedAction)aCDDispatch.m_Params[0]);
				break;
		}
	}

	/// <summary>
	/// An action already held is not added twice, but is reported again.
	/// </summary>
	private void AddAction(BaseTimedAction aAction)
	{
		if (aAction == null)
		{
			Debug.LogError("TimedActionManager :: TIMED_ACTION_ADD without an action");
			return;
		}

		if (!m_TimedActionList.Contains(aAction))
		{
			m_TimedActionList.Add(aAction);
			aAction.OnAdded();
		}

		Manager.CDCore.BroadcastReport(CDDispatchId.TIMED_ACTION_ADD, aAction);
	}

	private void RemoveAction(BaseTimedAction aAction)
	{
		if (aAction == null || !m_TimedActionList.Contains(aAction))
		{
			return;
		}

		// OnRemoved runs while the action is still held, so it can still be found.
		aAction.OnRemoved();
		m_TimedActionList.Remove(aAction);
		Manager.CDCore.BroadcastReport(CDDispatchId.TIMED_ACTION_REMOVE, aAction);
	}

	/// <summary>
	/// Completes aAction: it is marked finished and, unless it waits to be claimed or repeats,
	/// leaves the list; its completion logic runs and TIMED_ACTION_COMPLETE is reported; a
	/// repeating action still held then starts its next run. aNow completes it ahead of time
	/// (speed-up): a repeating action then restarts from now.
	/// </summary>
	public void CompleteAction(BaseTimedAction aAction, bool aNow = false)
	{
		if (aAction == null || aAction.IsFinished || !m_TimedActionList.Contains(aAction))
		{
			return;
		}

		aAction.MarkFinished();

		if (!aAction.IsRepeating && aAction.RemoveOnComplete)
		{
			m_TimedActionList.Remove(aAction);
			aAction.OnRemoved();
		}

		aAction.OnComplete();
		Manager.CDCore.BroadcastReport(CDDispatchId.TIMED_ACTION_COMPLETE, aAction);

		if (aAction.IsRepeating && m_TimedActionList.Contains(aAction))
		{
			aAction.Restart(aNow);
		}
	}

	/// <summary>
	/// Completes every due action, on a copy of the list since completions add and remove actions.
	/// </summary>
	private void Tick()
	{
		if (m_TimedActionList.Count == 0)
		{
			return;
		}

		DateTime now = Manager.Time.ServerTime;
		List<BaseTimedAction> actions = new List<BaseTimedAction>(m_TimedActionList);
		for (int i = 0; i < actions.Count; i++)
		{
			if (actions[i].IsDue(now))
			{
				CompleteAction(actions[i]);
			}
		}
	}

	#region ISave

	public void OnGameStateLoaded(ref GameState aGameState)
	{
		for (int i = 0; i < m_TimedActionList.Count; i++)
		{
			m_TimedActionList[i].OnRemoved();
		}

		m_TimedActionList = aGameState.m_TimedActionList ?? new List<BaseTimedAction>();
		m_TimedActionList.RemoveAll(aX => aX == null);

		for (int i = 0; i < m_TimedActionList.Count; i++)
		{
			m_TimedActionList[i].OnAdded();
		}
	}

	public void OnGameStateSaved(ref GameState aGameState)
	{
		aGameState.m_TimedActionList = new List<BaseTimedAction>(m_TimedActionList);
	}

	#endregion
}
