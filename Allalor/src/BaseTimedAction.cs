using System;
using Newtonsoft.Json;

/// <summary>
/// An action that completes once its template's duration has passed on the game clock
/// (Manager.Time.ServerTime). TimedActionManager holds the running actions, saves them under
/// "timedactions" (polymorphic, TypeNameHandling.Auto), completes them when due and runs their
/// completion logic (OnComplete), which sends the action's own reports. Repeating actions start
/// again from their previous end; the others leave the manager unless they wait to be claimed.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public abstract class BaseTimedAction
{
	[JsonProperty("uid")]
	private string m_UniqueId;

	[JsonProperty("template")]
	private TTimedAction m_TimedActionTemplate;

	[JsonProperty("start")]
	private DateTime m_StartDateTime;

	[JsonProperty("paused")]
	private bool m_IsPaused;

	[JsonProperty("pausedAt")]
	private DateTime m_PauseDateTime;

	[JsonProperty("finished")]
	private bool m_IsFinished;

	/// <summary>
	/// For deserialization.
	/// </summary>
	protected BaseTimedAction()
	{
	}

	protected BaseTimedAction(TTimedAction aTimedActionTemplate)
	{
		m_UniqueId = Guid.NewGuid().ToString("N");
		m_TimedActionTemplate = aTimedActionTemplate;
		m_StartDateTime = Now;
	}

	#region Properties

	public string UniqueId
	{
		get { return m_UniqueId; }
	}

	public TTimedAction TimedActionTemplate
	{
		get { return m_TimedActionTemplate; }
	}

	/// <summary>
	/// The full duration of one run.
	/// </summary>
	public TimeSpan TimeSpanCompletion
	{
		get { return m_TimedActionTemplate != null ? m_TimedActionTemplate.TimeSpanCompletion : TimeSpan.Zero; }
	}

	public DateTime StartDateTime
	{
		get { return m_StartDateTime; }
	}

	/// <summary>
	/// While paused, the end moves forward with the clock.
	/// </summary>
	public DateTime EndDateTime
	{
		get
		{
			DateTime end = m_StartDateTime + TimeSpanCompletion;
			if (m_IsPaused)
			{
				end += Now - m_PauseDateTime;
			}
			return end;
		}
	}

	public bool IsFinished
	{
		get { return m_IsFinished; }
	}

	public bool IsPaused
	{
		get { return m_IsPaused; }
	}

	/// <summary>
	/// True when the action starts a new run after each completion (the template's flag).
	/// </summary>
	public virtual bool IsRepeating
	{
		get { return m_TimedActionTemplate != null && m_TimedActionTemplate.IsRepeating; }
	}

	/// <summary>
	/// True when a finished action leaves the manager at once. An action waiting for the player to
	/// claim its result keeps it false and is removed by the claim.
	/// </summary>
	public virtual bool RemoveOnComplete
	{
		get { return true; }
	}

	protected static DateTime Now
	{
		get { return Manager.Time.ServerTime; }
	}

	/// <summary>
	/// The inventory item an action works on: looked up by the unique id it saves, the first time
	/// it is asked for, and kept in aItem.
	/// </summary>
	protected static T FindItem<T>(ref T aItem, string aUniqueId) where T : BaseItem
	{
		if (aItem == null)
		{
			aItem = Manager.Inventory.GetItemByUniqueId(aUniqueId) as T;
		}
		return aItem;
	}

	#endregion

	#region Time

	public TimeSpan GetTimeRemaining()
	{
		if (m_IsFinished)
		{
			return TimeSpan.Zero;
		}

		TimeSpan remaining = EndDateTime - Now;
		return remaining > TimeSpan.Zero ? remaining : TimeSpan.Zero;
	}

	public string GetTimeRemainingInText()
	{
		return FormatUtil.DisplayTimeFormat(GetTimeRemaining());
	}

	/// <summary>
	/// From 0 at the start to 1 at the end; 1 for an action without duration.
	/// </summary>
	public float GetPercentageCompletion()
	{
		double total = TimeSpanCompletion.TotalSeconds;
		if (m_IsFinished || total <= 0)
		{
			return 1f;
		}

		double done = 1.0 - GetTimeRemaining().TotalSeconds / total;
		return (float)Math.Max(0.0, Math.Min(1.0, done));
	}

	public void SetStartTime(DateTime aStartDateTime)
	{
		m_StartDateTime = aStartDateTime;
		if (m_IsPaused)
		{
			m_PauseDateTime = Now;
		}
	}

	/// <summary>
	/// Moves the start so that aRemaining is left before the end.
	/// </summary>
	public void SetTimeRemaining(TimeSpan aRemaining)
	{
		m_StartDateTime = Now + aRemaining - TimeSpanCompletion;
		if (m_IsPaused)
		{
			m_PauseDateTime = Now;
		}
	}

	/// <summary>
	/// An action whose template is not pausable keeps running.
	/// </summary>
	public void Pause()
	{
		if (!m_IsPaused && (m_TimedActionTemplate == null || m_TimedActionTemplate.IsPausable))
		{
			m_IsPaused = true;
			m_PauseDateTime = Now;
		}
	}

	/// <summary>
	/// The paused time is added to the start, so the remaining time is what it was at Pause.
	/// </summary>
	public void Resume()
	{
		if (m_IsPaused)
		{
			m_StartDateTime += Now - m_PauseDateTime;
			m_IsPaused = false;
		}
	}

	/// <summary>
	/// Completes the action now (speed-up, cheats) through the manager.
	/// </summary>
	public void ExecuteNow()
	{
		Manager.TimedAction.CompleteAction(this, true);
	}

	/// <summary>
	/// Due when not paused, not finished and its end is reached.
	/// </summary>
	public bool IsDue(DateTime aNow)
	{
		return !m_IsPaused && !m_IsFinished && aNow >= EndDateTime;
	}

	#endregion

	#region Manager hooks

	/// <summary>
	/// Called by the manager once the action has been completed.
	/// </summary>
	internal void MarkFinished()
	{
		m_IsFinished = true;
	}

	/// <summary>
	/// Starts a new run of a repeating action: from its previous end, so a late action catches up
	/// one run per tick, or from now when it was completed early.
	/// </summary>
	internal void Restart(bool aFromNow)
	{
		DateTime previousEnd = m_StartDateTime + TimeSpanCompletion;
		m_StartDateTime = aFromNow || TimeSpanCompletion <= TimeSpan.Zero ? Now : previousEnd;
		m_IsFinished = false;
	}

	/// <summary>
	/// The action's own completion logic: the reports it sends and the state it changes.
	/// </summary>
	public virtual void OnComplete()
	{
	}

	/// <summary>
	/// Called when the manager takes the action (TIMED_ACTION_ADD) or loads it from the save.
	/// </summary>
	public virtual void OnAdded()
	{
	}

	/// <summary>
	/// Called when the action leaves the manager (TIMED_ACTION_REMOVE or completion).
	/// </summary>
	public virtual void OnRemoved()
	{
	}

	#endregion

	public override string ToString()
	{
		return GetType().Name + " " + m_UniqueId;
	}
}
