using System;
using System.Collections;
using System.Collections.Generic;
using allalor.common.patterns;
using allalor.localization.driver;

/// <summary>
/// The races and their progress (the save's "races"). Handles the discovery of a race
/// (RACE_DISCOVER), reputation gains (RACE_REPUTATION_CHANGE [race id, amount], raised by the
/// race's lore bonus) and level claims (RACE_REPUTATION_LEVEL_UP [race id]: the level's reward is
/// given, often a piece of the race's lore), each reported back once applied.
/// </summary>
public class RaceManager : AbstractManager, ICDCommandListener, ISave
{
	/// <summary>
	/// Reputation bonus, in percent, given by each piece of a race's lore the player owns.
	/// </summary>
	public const float LORE_XP_BONUS_PERCENT = 5f;

	private Dictionary<string, Race> m_Races = new Dictionary<string, Race>();

	public override void Register()
	{
		Manager.Race = this;
		Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, "RaceManager");
	}

	public override IEnumerator Init()
	{
		Manager.CDCore.Register((ICDCommandListener)this);
		Manager.Save.Register((ISave)this);

		yield return base.Init();

		Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, "RaceManager");
	}

	private void OnDestroy()
	{
		if (Manager.CDCore != null)
		{
			Manager.CDCore.Unregister((ICDCommandListener)this);
		}
	}

	#region Queries

	public Race GetRace(string aRaceId)
	{
		Race race;
		if (aRaceId != null && m_Races.TryGetValue(aRaceId, out race))
		{
			return race;
		}

		Debug.LogWarning("RaceManager.GetRace :: no race " + aRaceId);
		return null;
	}

	public bool IsRaceDiscovered(string aRaceId)
	{
		Race race;
		return aRaceId != null && m_Races.TryGetValue(aRaceId, out race) && race.Data.IsDiscovered;
	}

	public List<Race> GetDiscoveredRaces()
	{
		List<Race> races = new List<Race>();
		foreach (Race race in m_Races.Values)
		{
			if (race.Data.IsDiscovered)
			{
				races.Add(race);
			}
		}
		return races;
	}

	/// <summary>
	/// The discovered races in the order they were met.
	/// </summary>
	public List<Race> GetRaceByDiscovery()
	{
		List<Race> races = GetDiscoveredRaces();
		races.Sort((aX, aY) =>
		{
			int byYear = aX.Data.YearOfDiscovery.CompareTo(aY.Data.YearOfDiscovery);
			return byYear != 0 ? byYear : string.CompareOrdinal(aX.Data.Id, aY.Data.Id);
		});
		return races;
	}

	public List<Race> GetRaceDiscoveredByEnergy(EEnergyTypeUI aEnergyType)
	{
		return GetRaceByDiscovery().FindAll(aX => aX.Energy != null && aX.Energy.EnergyType == aEnergyType);
	}

	/// <summary>
	/// The races whose grid productions make the item aItemId.
	/// </summary>
	public List<Race> GetRaceByProduction(string aItemId)
	{
		List<Race> races = new List<Race>();
		foreach (Race race in m_Races.Values)
		{
			List<TemplateId> productions = race.Template.Productions;
			for (int i = 0; i < productions.Count; i++)
			{
				TGridProduction production = TemplateConfig.GetGridProduction(productions[i].Id);
				if (production != null && production.GetRecipe().Out.TemplateId.Id == aItemId)
				{
					races.Add(race);
					break;
				}
			}
		}
		return races;
	}

	/// <summary>
	/// The reputation bonus in percent: LORE_XP_BONUS_PERCENT per piece of the race's lore owned.
	/// </summary>
	public float GetRaceXpBonus(string aRaceId)
	{
		int loreCount = 0;
		List<BaseItem> lores = Manager.Inventory.TryGetItems(EItemCategory.RaceLore);
		for (int i = 0; i < lores.Count; i++)
		{
			DLore lore = lores[i].GetData() as DLore;
			if (lore != null && lore.Race == aRaceId)
			{
				loreCount++;
			}
		}
		return loreCount * LORE_XP_BONUS_PERCENT;
	}

	public string GetEnergyLocText(EEnergyTypeUI aEnergyType)
	{
		foreach (TItem item in TemplateConfig.TemplateItems.Values)
		{
			TEnergy energy = item as TEnergy;
			if (energy != null && energy.EnergyType == aEnergyType)
			{
				return Singleton<LocalizationDriver>.Instance.GetString(ELocSections.content, energy.Name);
			}
		}
		return aEnergyType.ToString();
	}

	/// <summary>
	/// A random discovered race that has agents and has reached the level unlocking them; any
	/// discovered race with agents when none has. Null without any.
	/// </summary>
	public Race RollNewAgentRace()
	{
		List<Race> unlocked = new List<Race>();
		List<Race> withAgents = new List<Race>();
		foreach (Race race in GetRaceByDiscovery())
		{
			TRace template = race.Template;
			if (template.AgentTemplates.Count == 0)
			{
				continue;
			}

			withAgents.Add(race);
			if (race.Data.Level >= template.LevelUnlockAgent)
			{
				unlocked.Add(race);
			}
		}

		List<Race> pool = unlocked.Count > 0 ? unlocked : withAgents;
		return pool.Count > 0 ? pool[UnityEngine.Random.Range(0, pool.Count)] : null;
	}

	/// <summary>
	/// The progress of every race of the templates, for a new game.
	/// </summary>
	public Dictionary<string, Race> GenerateRaces()
	{
		m_Races = new Dictionary<string, Race>();
		foreach (KeyValuePair<string, TRace> kvp in TemplateConfig.TemplateRaces)
		{
			m_Races.Add(kvp.Key, new Race(kvp.Value.GenerateData()));
		}
		return m_Races;
	}

	#endregion

	#region Commands

	public void OnCommand(CDDispatch aCDDispatch)
	{
		switch (aCDDispatch.m_DispatchID)
		{
			case CDDispatchId.RACE_DISCOVER:
				DiscoverRace((string)aCDDispatch.m_Params[0]);
				break;

			case CDDispatchId.RACE_REPUTATION_CHANGE:
				ChangeReputation((string)aCDDispatch.m_Params[0], Convert.ToInt32(aCDDispatch.m_Params[1]));
				break;

			case CDDispatchId.RACE_REPUTATION_LEVEL_UP:
				LevelUp((string)aCDDispatch.m_Params[0]);
				break;
		}
	}

	/// <summary>
	/// A newly met race is raised to its first level, as the races known at the start are, so its
	/// habitats can be built.
	/// </summary>
	private void DiscoverRace(string aRaceId)
	{
		Race race = GetRace(aRaceId);
		if (race == null || race.Data.IsDiscovered)
		{
			return;
		}

		race.Data.IsDiscovered = true;
		race.Data.YearOfDiscovery = Manager.Objective.GetCurrentYear();
		if (race.Data.Level == 0)
		{
			race.Data.Reputation += race.ExperienceNeededToNextLevel;
			race.Data.Level++;
		}
		race.UpdateNextReward();
		race.TaggedProgression = race.LevelProgression;

		Manager.CDCore.BroadcastReport(CDDispatchId.RACE_DISCOVER, aRaceId);
		Manager.CDCore.BroadcastCommand(CDDispatchId.SAVE_GAME);
	}

	/// <summary>
	/// Adds aAmount raised by the race's lore bonus (rounded down). When the level becomes
	/// claimable, RACE_REPUTATION_CLAIM is sent for its notification.
	/// </summary>
	private void ChangeReputation(string aRaceId, int aAmount)
	{
		Race race = GetRace(aRaceId);
		if (race == null)
		{
			return;
		}

		bool wasClaimable = race.IsLeveUpAvailable();
		int amount = aAmount > 0 ? (int)Math.Floor(aAmount * (100m + (decimal)GetRaceXpBonus(aRaceId)) / 100m) : aAmount;
		race.Data.Reputation = Math.Max(0, race.Data.Reputation + amount);

		Manager.CDCore.BroadcastReport(CDDispatchId.RACE_REPUTATION_CHANGE, aRaceId, amount);

		if (!wasClaimable && race.IsLeveUpAvailable())
		{
			Manager.CDCore.BroadcastCommand(CDDispatchId.RACE_REPUTATION_CLAIM, aRaceId);
		}
	}

	/// <summary>
	/// Claims the level: its reward goes to the inventory and the race moves to the next level.
	/// Refused while the reputation does not reach the level.
	/// </summary>
	private void LevelUp(string aRaceId)
	{
		Race race = GetRace(aRaceId);
		if (race == null || !race.IsLeveUpAvailable())
		{
			Debug.LogWarning("RaceManager :: level up refused for " + aRaceId);
			return;
		}

		if (race.Data.NextReward != null && race.Data.QtyNextReward > 0)
		{
			Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_ADD, new DispatchAddItemContent(race.Data.NextReward, race.Data.QtyNextReward, EventReasons.BonusFeatures, "Reputation", "Reputation level reward of " + aRaceId));
		}

		race.Data.Level++;
		race.UpdateNextReward();

		Manager.CDCore.BroadcastReport(CDDispatchId.RACE_REPUTATION_LEVEL_UP, aRaceId, race.Data.Level);
		Manager.CDCore.BroadcastCommand(CDDispatchId.SAVE_GAME);
	}

	#endregion

	#region ISave

	public void OnGameStateLoaded(ref GameState aGameState)
	{
		m_Races = aGameState.m_RaceDict ?? new Dictionary<string, Race>();

		// The habitat counts are not saved: they are taken from the grids.
		GridManager.UpdateHabitatCount(aGameState);

		foreach (Race race in m_Races.Values)
		{
			race.TaggedProgression = race.LevelProgression;
		}
	}

	public void OnGameStateSaved(ref GameState aGameState)
	{
		aGameState.m_RaceDict = new Dictionary<string, Race>(m_Races);
	}

	#endregion
}
