using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The daily login rewards. A pack (TDailyRewards) gives one reward per day for as many days as
/// it has rewards, counted from the day it started; one reward can be claimed per calendar day
/// of the game clock (Manager.Time.ServerTime), the next one in the pack. The pack ends on its
/// end date, or once every reward is claimed, and the next pack starts the following day. When
/// the game starts with a reward to claim, the daily login screen opens.
/// </summary>
public class DailyLoginManager : AbstractManager, ICDReportListener, ISave
{
	private DailyLoginSave m_Save;

	public override void Register()
	{
		Manager.DailyLogin = this;
		Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, "DailyLoginManager");
	}

	public override IEnumerator Init()
	{
		Manager.CDCore.Register((ICDReportListener)this);
		Manager.Save.Register((ISave)this);

		yield return base.Init();

		Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, "DailyLoginManager");
	}

	private DailyLoginSave Save
	{
		get
		{
			if (m_Save == null)
			{
				m_Save = new DailyLoginSave();
				StartPack(0);
			}
			CheckPackEnd();
			return m_Save;
		}
	}

	private static DateTime Today
	{
		get { return Manager.Time.ServerTime.Date; }
	}

	public int DaysClaimed
	{
		get { return Save.m_DaysClaimed; }
	}

	public bool IsTodaysRewardClaimed
	{
		get { return Save.m_DaysClaimed > 0 && Save.m_LastClaimDate.Date == Today; }
	}

	/// <summary>
	/// Next midnight of the game clock.
	/// </summary>
	public DateTime NextRewardDate
	{
		get { return Today.AddDays(1); }
	}

	public DateTime EndDateRewardPack
	{
		get { return Save.m_PackStartDate.Date.AddDays(CurrentRewardList.Count); }
	}

	public List<TemplateItemLot> CurrentRewardList
	{
		get
		{
			TDailyRewards pack = GetPack(m_Save != null ? m_Save.m_PackIndex : 0);
			return pack != null ? pack.Rewards : new List<TemplateItemLot>();
		}
	}

	/// <summary>
	/// The reward to claim next, null when the pack has none left.
	/// </summary>
	public TemplateItemLot CurrentReward
	{
		get
		{
			List<TemplateItemLot> rewards = CurrentRewardList;
			int day = Save.m_DaysClaimed;
			return day < rewards.Count ? rewards[day] : null;
		}
	}

	/// <summary>
	/// Records today's claim (the screen gives the reward). Refused when today's reward is already
	/// claimed or the pack has none left.
	/// </summary>
	public bool UpdateDaily()
	{
		if (IsTodaysRewardClaimed || CurrentReward == null)
		{
			Debug.LogWarning("DailyLoginManager :: no daily reward to claim today");
			return false;
		}

		// Save is read once: its pack-end check, run between the two writes, would end the pack
		// whose last reward is being claimed.
		DailyLoginSave save = Save;
		save.m_DaysClaimed++;
		save.m_LastClaimDate = Manager.Time.ServerTime;
		return true;
	}

	/// <summary>
	/// A pack past its end date, or fully claimed before today, gives way to the next one.
	/// </summary>
	private void CheckPackEnd()
	{
		int rewardCount = CurrentRewardList.Count;
		bool expired = Today >= m_Save.m_PackStartDate.Date.AddDays(rewardCount);
		bool exhausted = m_Save.m_DaysClaimed >= rewardCount && m_Save.m_LastClaimDate.Date < Today;
		if (expired || exhausted)
		{
			StartPack(m_Save.m_PackIndex + 1);
		}
	}

	private void StartPack(int aPackIndex)
	{
		int packCount = TemplateConfig.TemplateDailyRewards.Count;
		m_Save.m_PackIndex = packCount > 0 ? aPackIndex % packCount : 0;
		m_Save.m_PackStartDate = Today;
		m_Save.m_DaysClaimed = 0;
	}

	private static TDailyRewards GetPack(int aPackIndex)
	{
		List<TDailyRewards> packs = TemplateConfig.TemplateDailyRewards;
		return aPackIndex >= 0 && aPackIndex < packs.Count ? packs[aPackIndex] : null;
	}

	private void OnDestroy()
	{
		if (Manager.CDCore != null)
		{
			Manager.CDCore.Unregister((ICDReportListener)this);
		}
	}

	public void OnReport(CDDispatch aCDDispatch)
	{
		if (aCDDispatch.m_DispatchID == CDDispatchId.GAME_STARTED && !IsTodaysRewardClaimed && CurrentReward != null)
		{
			Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.DailyLogin);
		}
	}

	public void OnGameStateLoaded(ref GameState aGameState)
	{
		m_Save = aGameState.m_DailyLoginSave;
	}

	public void OnGameStateSaved(ref GameState aGameState)
	{
		aGameState.m_DailyLoginSave = Save;
	}
}
