using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using allalor.common.patterns;
using allalor.localization.driver;

/// <summary>
/// A race's progress (DRace). Reputation accumulates; the reputation table gives, for each level,
/// the total reputation it needs and the reward claimed on reaching it. A level is claimable once
/// the reputation reaches the current level's need; claiming (RaceManager) gives the reward and
/// moves to the next level. Levels also open more habitats of the race.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class Race
{
	[JsonProperty("data")]
	private DRace m_Data;

	private List<DSkill> m_Skills;

	public Race()
	{
	}

	public Race(DRace aData)
	{
		m_Data = aData;
	}

	public DRace Data
	{
		get { return m_Data; }
	}

	public TRace Template
	{
		get { return TemplateConfig.GetRace(m_Data.Id); }
	}

	public TEnergy Energy
	{
		get { return Template.GetEnergy(); }
	}

	/// <summary>
	/// The skills the race's agents can learn (TRace.Skills), built once.
	/// </summary>
	public List<DSkill> Skills
	{
		get
		{
			if (m_Skills == null)
			{
				m_Skills = new List<DSkill>();
				foreach (TemplateId skillId in Template.Skills)
				{
					m_Skills.Add((DSkill)TemplateConfig.GetSkill(skillId.Id).GenerateData());
				}
			}
			return m_Skills;
		}
	}

	/// <summary>
	/// The progression last shown by a reputation bar, so the next display animates from it. Not
	/// saved.
	/// </summary>
	public float TaggedProgression { get; set; }

	public List<ReputationReward> LevelRewards
	{
		get
		{
			TReputationRewardTable table = Template.GetReputationRewardTable();
			if (table == null || table.LevelRewards.Count == 0)
			{
				table = TemplateConfig.GetReputationRewardTable(TemplateConfig.GlobalConfig().DefaultReputationRewardTable.Id);
			}
			return table != null ? table.LevelRewards : new List<ReputationReward>();
		}
	}

	public bool IsMaxLevelReach
	{
		get { return m_Data.Level >= LevelRewards.Count; }
	}

	/// <summary>
	/// Reputation still missing to reach the current level's need; 0 at the top.
	/// </summary>
	public int ExperienceNeededToNextLevel
	{
		get { return IsMaxLevelReach ? 0 : Math.Max(0, GetCurrentReputLevelReward().ReputationNeeded - m_Data.Reputation); }
	}

	/// <summary>
	/// Progress through the current level, from the previous level's need (0) to this level's
	/// (1). It can pass 1 while the level waits to be claimed. 1 at the top.
	/// </summary>
	public float LevelProgression
	{
		get
		{
			if (IsMaxLevelReach)
			{
				return 1f;
			}

			float previous = m_Data.Level > 0 ? GetReputationRewardByLevel(m_Data.Level - 1).ReputationNeeded : 0f;
			float next = GetCurrentReputLevelReward().ReputationNeeded;
			if (next <= previous)
			{
				return 1f;
			}
			return Math.Max(0f, (m_Data.Reputation - previous) / (next - previous));
		}
	}

	/// <summary>
	/// The reward of the current level; the last one at the top.
	/// </summary>
	public ReputationReward GetCurrentReputLevelReward()
	{
		return GetReputationRewardByLevel(m_Data.Level);
	}

	public ReputationReward GetReputationRewardByLevel(int aLevel)
	{
		List<ReputationReward> rewards = LevelRewards;
		if (rewards.Count == 0)
		{
			return null;
		}
		return rewards[Math.Max(0, Math.Min(aLevel, rewards.Count - 1))];
	}

	public bool IsLeveUpAvailable()
	{
		return m_Data.IsDiscovered && !IsMaxLevelReach && LevelProgression >= 1f;
	}

	/// <summary>
	/// Sets the next reward shown and claimed: the item and quantity of the current level's
	/// reward, none at the top.
	/// </summary>
	public void UpdateNextReward()
	{
		ReputationReward reward = IsMaxLevelReach ? null : GetCurrentReputLevelReward();
		if (reward == null || reward.Reward == null || string.IsNullOrEmpty(reward.Reward.TemplateId.Id))
		{
			m_Data.NextReward = null;
			m_Data.QtyNextReward = 0;
			return;
		}

		m_Data.NextReward = Manager.Inventory.Create(reward.Reward.TemplateId.Id);
		m_Data.QtyNextReward = (int)reward.Reward.Quantity;
	}

	/// <summary>
	/// How many habitats of this race the player may hold: one per reputation level reached, plus
	/// one per additional habitat level reached (TRace.AdditionalHabitatLevels).
	/// </summary>
	public int GetMaxHabitatInCluster()
	{
		int count = m_Data.Level;
		List<int> levels = Template.AdditionalHabitatLevels;
		for (int i = 0; i < levels.Count; i++)
		{
			if (levels[i] <= m_Data.Level)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// The next level that opens one more habitat: the next level while there is one, then the
	/// next additional habitat level; int.MaxValue when none is left.
	/// </summary>
	public int GetNextHabitatLevel()
	{
		if (!IsMaxLevelReach)
		{
			return m_Data.Level + 1;
		}

		int next = int.MaxValue;
		List<int> levels = Template.AdditionalHabitatLevels;
		for (int i = 0; i < levels.Count; i++)
		{
			if (levels[i] > m_Data.Level && levels[i] < next)
			{
				next = levels[i];
			}
		}
		return next;
	}

	public string GetLocalizedName()
	{
		return Singleton<LocalizationDriver>.Instance.GetString(ELocSections.content, m_Data.Name);
	}
}
