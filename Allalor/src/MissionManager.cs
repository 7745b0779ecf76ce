using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The missions of the space map (the save's "missions"). A mission spawned in a subzone waits
/// for a crew until its TimedMissionAction expires it (MISSION_EXPIRED). MISSION_START [DMission,
/// Shuttle] starts it with the shuttle's crew (reported as [Mission, Shuttle]) and presents its
/// first situation. MISSION_SELECT_CHOICE [option] (or [Mission, option]) resolves the chosen
/// option of the current situation by a roll, applies its loot or its consequence, reports
/// [Mission, success, option, Shuttle] and moves on; after the last situation, or an option that
/// ends the mission, MISSION_END [Mission] gives the loot of the won situations.
///
/// The roll: an option's danger starts at its risk-table entry (RiskReward.DangerLevel), goes
/// down one step per level of the crew in the option's required skill and up one step when the
/// crew's power is below the mission's power plus the option's modifier. The danger's success
/// chance (TGlobalConfig.DangerLevels, a range rolled each time) is then rolled against; an
/// automatic success needs no roll.
/// </summary>
public class MissionManager : AbstractManager, ICDCommandListener, ISave
{
	/// <summary>
	/// The danger steps from the safest; the crew's skill moves an option down this list.
	/// </summary>
	private static readonly EDangerLevel[] DANGER_STEPS = { EDangerLevel.Cakewalk, EDangerLevel.Safe, EDangerLevel.Risky, EDangerLevel.Dangerous, EDangerLevel.Impossible };

	/// <summary>
	/// Least number of agents in a crew.
	/// </summary>
	public const int MIN_CREW_SIZE = 1;

	private List<Mission> m_ActiveMissions = new List<Mission>();
	private Mission m_CurrentMission;

	#region AbstractManager

	public override void Register()
	{
		Manager.Mission = this;
		Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, "MissionManager");
	}

	public override IEnumerator Init()
	{
		Manager.CDCore.Register((ICDCommandListener)this);
		Manager.Save.Register((ISave)this);

		yield return base.Init();

		Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, "MissionManager");
	}

	private void OnDestroy()
	{
		if (Manager.CDCore != null)
		{
			Manager.CDCore.Unregister((ICDCommandListener)this);
		}
	}

	#endregion

	#region Queries

	public List<Mission> ActiveMissions
	{
		get { return m_ActiveMissions; }
	}

	/// <summary>
	/// The data of the mission being run, null when none is.
	/// </summary>
	public DMission CurrentMissionData
	{
		get { return m_CurrentMission != null ? m_CurrentMission.MissionData : null; }
	}

	public Mission CurrentMission
	{
		get { return m_CurrentMission; }
	}

	public int CurrentSituationIndex
	{
		get { return m_CurrentMission != null ? m_CurrentMission.CurrentSituationIndex : -1; }
	}

	public Mission GetMission(DMission aMissionData)
	{
		return aMissionData == null ? null : m_ActiveMissions.Find(aX => aX.MissionData == aMissionData || aX.MissionData.UniqueId == aMissionData.UniqueId);
	}

	public int GetMissionQtyBySubZone(string aSubZoneId)
	{
		return m_ActiveMissions.FindAll(aX => aX.MissionData.SubZoneId == aSubZoneId).Count;
	}

	#endregion

	#region Mission life

	/// <summary>
	/// Spawns a mission in aSubZone: aMissionData, or one generated for the subzone. Unless it has
	/// unlimited time, its expiry starts now. Reports MISSION_ADD [Mission].
	/// </summary>
	public Mission CreateMission(DSubZone aSubZone, DMission aMissionData)
	{
		DMission data = aMissionData ?? TMission.GenerateMission(aSubZone);
		Mission mission = new Mission(data);
		m_ActiveMissions.Add(mission);

		if (!data.IllimitedTime)
		{
			TTimedAction expiration = new TTimedAction(0, 0, 0, Mathf.Max(1, data.ExpirationTime), 0, false, true);
			Manager.CDCore.BroadcastCommand(CDDispatchId.TIMED_ACTION_ADD, new TimedMissionAction(expiration, mission));
		}

		Manager.CDCore.BroadcastReport(CDDispatchId.MISSION_ADD, mission);
		return mission;
	}

	/// <summary>
	/// A mission still waiting for a crew leaves the map (MISSION_EXPIRED [Mission]).
	/// </summary>
	public void ExpireMission(string aMissionUniqueId)
	{
		Mission mission = m_ActiveMissions.Find(aX => aX.MissionData.UniqueId == aMissionUniqueId);
		if (mission == null || mission.IsStarted)
		{
			return;
		}

		m_ActiveMissions.Remove(mission);
		Manager.CDCore.BroadcastReport(CDDispatchId.MISSION_EXPIRED, mission);
		Manager.CDCore.BroadcastCommand(CDDispatchId.SAVE_GAME);
	}

	public void OnCommand(CDDispatch aCDDispatch)
	{
		object[] p = aCDDispatch.m_Params;
		switch (aCDDispatch.m_DispatchID)
		{
			case CDDispatchId.MISSION_START:
				StartMission(GetMission((DMission)p[0]), (Shuttle)p[1]);
				break;

			case CDDispatchId.MISSION_SELECT_CHOICE:
				if (p.Length > 1)
				{
					SelectChoice((Mission)p[0], (int)p[1]);
				}
				else
				{
					SelectChoice(m_CurrentMission, (int)p[0]);
				}
				break;
		}
	}

	/// <summary>
	/// Refused for a mission not waiting, without a shuttle in the mission's subzone, with a
	/// shuttle still travelling, or with a crew smaller than MIN_CREW_SIZE.
	/// </summary>
	public bool StartMission(Mission aMission, Shuttle aShuttle)
	{
		if (aMission == null || aMission.IsStarted)
		{
			Debug.LogWarning("MissionManager :: no mission waiting to start");
			return false;
		}

		if (aShuttle == null || aShuttle.Data.SubZoneId != aMission.MissionData.SubZoneId || aShuttle.Data.IsTravelling)
		{
			Debug.LogWarning("MissionManager :: no shuttle in " + aMission.MissionData.SubZoneId + " for " + aMission.MissionData.Id);
			return false;
		}

		if (aShuttle.GetAgents().Count < MIN_CREW_SIZE)
		{
			Debug.LogWarning("MissionManager :: the crew of " + aShuttle.ShuttleName + " is too small");
			return false;
		}

		TimedMissionAction expiration = aMission.TimedAction;
		if (expiration != null)
		{
			Manager.CDCore.BroadcastCommand(CDDispatchId.TIMED_ACTION_REMOVE, expiration);
		}

		aMission.Shuttle = aShuttle;
		aMission.MissionData.m_Situations.Clear();
		aMission.MissionData.GenerateSituations();
		aMission.CurrentSituationIndex = 0;
		m_CurrentMission = aMission;
		PrepareSituation(aMission);

		Manager.CDCore.BroadcastReport(CDDispatchId.MISSION_START, aMission, aShuttle);

		if (aMission.MissionData.m_Situations.Count == 0)
		{
			EndMission(aMission);
		}
		return true;
	}

	/// <summary>
	/// Rolls the chosen option of the current situation; see the class summary.
	/// </summary>
	public bool SelectChoice(Mission aMission, int aOption)
	{
		DSituation situation = aMission != null ? aMission.CurrentSituation : null;
		if (situation == null || situation.ChoiceSelected != -1 || aOption < 0 || aOption >= situation.Choices.Count)
		{
			Debug.LogWarning("MissionManager :: no option " + aOption + " to choose");
			return false;
		}

		DChoice choice = situation.Choices[aOption];
		situation.ChoiceSelected = aOption;
		situation.Succeeded = RollSuccess(choice, GetSuccessChance(choice));

		if (situation.Succeeded)
		{
			SetChoiceLoot(aMission, choice);
		}
		else
		{
			ApplyConsequence(aMission, choice);
		}

		Manager.CDCore.BroadcastReport(CDDispatchId.MISSION_SELECT_CHOICE, aMission, situation.Succeeded, aOption, aMission.Shuttle);

		if (choice.EndsMission || aMission.CurrentSituationIndex >= aMission.MissionData.m_Situations.Count - 1)
		{
			EndMission(aMission);
		}
		else
		{
			aMission.CurrentSituationIndex++;
			PrepareSituation(aMission);
		}
		return situation.Succeeded;
	}

	/// <summary>
	/// Gives the loot of every won situation (reputation items raise their race instead), marks
	/// the mission completed when every situation was won and reports MISSION_END [Mission].
	/// </summary>
	private void EndMission(Mission aMission)
	{
		DMission data = aMission.MissionData;
		bool completed = true;

		for (int i = 0; i < data.m_Situations.Count; i++)
		{
			DSituation situation = data.m_Situations[i];
			if (situation.ChoiceSelected == -1)
			{
				continue;
			}
			if (!situation.Succeeded)
			{
				completed = false;
				continue;
			}

			foreach (TemplateItemLot lot in situation.Choices[situation.ChoiceSelected].LootList)
			{
				GiveLoot(data, lot);
			}
		}

		data.Completed = completed;
		// A failed epic mission keeps its marker on the map (SpaceMapController) to be tried again.
		if (!completed && data.Epic)
		{
			aMission.CurrentSituationIndex = -1;
		}
		else
		{
			m_ActiveMissions.Remove(aMission);
		}
		if (m_CurrentMission == aMission)
		{
			m_CurrentMission = null;
		}

		Manager.CDCore.BroadcastReport(CDDispatchId.MISSION_END, aMission);
		Manager.CDCore.BroadcastCommand(CDDispatchId.SAVE_GAME);
	}

	#endregion

	#region Rules

	/// <summary>
	/// Sets the danger of every option of the current situation for the mission's crew.
	/// </summary>
	private void PrepareSituation(Mission aMission)
	{
		DSituation situation = aMission.CurrentSituation;
		if (situation == null)
		{
			return;
		}

		for (int i = 0; i < situation.Choices.Count; i++)
		{
			situation.Choices[i].DangerLevel = GetChoiceDangerLevel(aMission, situation.Choices[i], aMission.Shuttle);
		}
	}

	public EDangerLevel GetChoiceDangerLevel(Mission aMission, DChoice aChoice, Shuttle aShuttle)
	{
		if (aChoice.IsAutoSuccess)
		{
			return EDangerLevel.Cakewalk;
		}

		int step = Array.IndexOf(DANGER_STEPS, aChoice.RiskReward != null ? aChoice.RiskReward.DangerLevel : EDangerLevel.Risky);
		if (step < 0)
		{
			step = Array.IndexOf(DANGER_STEPS, EDangerLevel.Risky);
		}

		if (aShuttle != null)
		{
			if (!string.IsNullOrEmpty(aChoice.RequiredSkill))
			{
				step -= aShuttle.GetCrewSkillLevel(aChoice.RequiredSkill);
			}

			if (aShuttle.GetTotalStat(ECharacteristic.Power).Total < aMission.MissionData.PowerLevel + aChoice.PowerLevelModifier)
			{
				step++;
			}
		}

		return DANGER_STEPS[Mathf.Clamp(step, 0, DANGER_STEPS.Length - 1)];
	}

	/// <summary>
	/// The option's chance of success, within [0, 1]: 1 for an automatic success, else a value
	/// rolled in the success range of its danger (0 when the config has none for it).
	/// </summary>
	public float GetSuccessChance(DChoice aChoice)
	{
		if (aChoice.IsAutoSuccess)
		{
			return 1f;
		}

		TemplateDangerLevel danger = TemplateConfig.GlobalConfig().DangerLevels.Find(aX => aX.DangerLevel == aChoice.DangerLevel);
		if (danger == null)
		{
			Debug.LogWarning("MissionManager :: no success chance for " + aChoice.DangerLevel);
			return 0f;
		}
		return Mathf.Clamp01(danger.SuccessChance.GetRandomValue());
	}

	/// <summary>
	/// A chance of 1 always wins and 0 always loses.
	/// </summary>
	public static bool RollSuccess(DChoice aChoice, float aChance)
	{
		return aChoice.IsAutoSuccess || aChance >= 1f || UnityEngine.Random.Range(0f, 1f) < aChance;
	}

	/// <summary>
	/// The option's forced loot, else a loot of the mission's power plus the option's modifier,
	/// its quantity raised by the option's risk reward multiplier.
	/// </summary>
	private void SetChoiceLoot(Mission aMission, DChoice aChoice)
	{
		TChoice template = (TChoice)aChoice.Template;
		List<TemplateItemLot> loot = new List<TemplateItemLot>();
		if (template.ForcedLoot != null && !string.IsNullOrEmpty(template.ForcedLoot.TemplateId.Id))
		{
			loot.Add(template.ForcedLoot);
		}
		else
		{
			loot.AddRange(TLoot.GetLootList(aMission.MissionData.PowerLevel + aChoice.PowerLevelModifier));
		}

		float multiplier = aChoice.RiskReward != null ? aChoice.RiskReward.RewardMultiplier : 1f;
		List<TemplateItemLot> scaled = new List<TemplateItemLot>();
		for (int i = 0; i < loot.Count; i++)
		{
			scaled.Add(new TemplateItemLot(loot[i].TemplateId, Mathf.Max(1, Mathf.RoundToInt(loot[i].Quantity * multiplier))));
		}
		aChoice.SetLoot(scaled.ToArray());
	}

	/// <summary>
	/// A lost option draws its consequence (the forced one, or one of its danger) and applies it:
	/// the shuttle loses energy, or the mission's race loses reputation. The amount is the
	/// consequence's power times its multiplier, raised by the mission's power times the type's
	/// multiplier (TGlobalConfig.ConsequenceMultipliers).
	/// </summary>
	private void ApplyConsequence(Mission aMission, DChoice aChoice)
	{
		TChoice template = (TChoice)aChoice.Template;
		aChoice.ConsequenceList.Clear();
		if (template.ForcedConsequence != null && !string.IsNullOrEmpty(template.ForcedConsequence.Id) && TemplateConfig.TemplateConsequences.ContainsKey(template.ForcedConsequence.Id))
		{
			aChoice.ConsequenceList.Add(TemplateConfig.TemplateConsequences[template.ForcedConsequence.Id].GenerateData());
		}
		else
		{
			aChoice.ConsequenceList.AddRange(TConsequence.GetConsequenceList(aChoice.DangerLevel));
		}

		DConsequence consequence = aChoice.Consequence;
		if (consequence == null)
		{
			return;
		}

		TemplateConsequenceMultiplier typeMultiplier = TemplateConfig.GlobalConfig().ConsequenceMultipliers.Find(aX => aX.ConsequenceType == consequence.ConsequenceType);
		float powerFactor = 1f + aMission.MissionData.PowerLevel * (typeMultiplier != null ? typeMultiplier.Multiplier : 0f);
		consequence.ConsequenceResult = Mathf.CeilToInt(consequence.ConsequencePower * consequence.ConsequenceMultiplier * powerFactor);

		switch (consequence.ConsequenceType)
		{
			case EConsequenceType.Energy:
				if (aMission.Shuttle != null)
				{
					aMission.Shuttle.ChangeEnergy(-consequence.ConsequenceResult);
				}
				break;

			case EConsequenceType.Reputation:
				if (!string.IsNullOrEmpty(aMission.MissionData.RaceId))
				{
					Manager.CDCore.BroadcastCommand(CDDispatchId.RACE_REPUTATION_CHANGE, aMission.MissionData.RaceId, -consequence.ConsequenceResult);
				}
				break;
		}
	}

	private static void GiveLoot(DMission aMissionData, TemplateItemLot aLot)
	{
		TItem item = aLot.GetItem();
		if (item == null)
		{
			return;
		}

		TReputation reputation = item as TReputation;
		if (reputation != null)
		{
			Manager.CDCore.BroadcastCommand(CDDispatchId.RACE_REPUTATION_CHANGE, reputation.RaceId.Id, (int)aLot.Quantity);
			return;
		}

		// An agent-tier reward stands for a new random agent of that tier, as in loot boxes.
		BaseItem reward;
		TAgentTierReward agentReward = item as TAgentTierReward;
		if (agentReward != null)
		{
			TAgentTier agentTier;
			TemplateConfig.GetAgentTier(agentReward.AgentTier.Id, out agentTier);
			reward = Agent.CreateRandomAgent(agentTier.Rarity);
		}
		else
		{
			reward = Manager.Inventory.Create(item);
		}

		Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_ADD, new DispatchAddItemContent(reward, aLot.Quantity, EventReasons.BonusFeatures, aMissionData.SubZoneId, "Mission reward " + aMissionData.Id));
	}

	#endregion

	#region ISave

	/// <summary>
	/// A mission loaded while running gets its situations again, from the one it was at.
	/// </summary>
	public void OnGameStateLoaded(ref GameState aGameState)
	{
		m_ActiveMissions = aGameState.m_MissionList ?? new List<Mission>();
		m_CurrentMission = null;

		for (int i = 0; i < m_ActiveMissions.Count; i++)
		{
			Mission mission = m_ActiveMissions[i];
			if (!mission.IsStarted)
			{
				continue;
			}

			mission.MissionData.m_Situations.Clear();
			mission.MissionData.GenerateSituations();
			mission.CurrentSituationIndex = Mathf.Min(mission.CurrentSituationIndex, Mathf.Max(0, mission.MissionData.m_Situations.Count - 1));
			m_CurrentMission = mission;
			PrepareSituation(mission);
		}
	}

	public void OnGameStateSaved(ref GameState aGameState)
	{
		aGameState.m_MissionList = new List<Mission>(m_ActiveMissions);
	}

	#endregion
}
