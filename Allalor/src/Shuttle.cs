using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// A shuttle: a characteristic container whose slots hold its equipment and its crew of agents,
/// with an energy gauge (DShuttle) spent by travels and missions and refilled over time in Alpha.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
[Beebyte.Obfuscator.Skip]
public class Shuttle : CharacteristicContainerEquipable
{
	/// <summary>
	/// Energy ratios under which the warning and the critical alerts are reported.
	/// </summary>
	public const float ENERGY_WARNING_RATIO = 0.3f;
	public const float ENERGY_CRITICAL_RATIO = 0.1f;

	/// <summary>
	/// Seconds between two energy regenerations.
	/// </summary>
	public const int REGEN_ENERGY_PERIOD = 60;

	public Shuttle()
	{
	}

	public Shuttle(DItem aItemData) : base(aItemData)
	{
	}

	public override BaseItem Create(DItem aItemData)
	{
		return new Shuttle(aItemData);
	}

	public DShuttle Data
	{
		get { return GetData<DShuttle>(); }
	}

	public float Energy
	{
		get { return Data.Energy; }
	}

	public float MaxEnergy
	{
		get { return Data.MaxEnergy; }
	}

	/// <summary>
	/// The energy as the shuttle's health, in whole points.
	/// </summary>
	public int Health
	{
		get { return (int)Data.Energy; }
	}

	public int MaxHealth
	{
		get { return (int)Data.MaxEnergy; }
	}

	public string ShuttleName
	{
		get { return Data.Name; }
	}

	public EShuttleType ShuttleType
	{
		get { return Data.ShuttleType; }
	}

	public bool IsOutOfEnergy
	{
		get { return Data.Energy <= 0f; }
	}

	/// <summary>
	/// Docked in Alpha and not travelling: its crew and equipment can be changed.
	/// </summary>
	public bool IsAvailable
	{
		get { return !Data.IsTravelling && Data.SubZoneId == SpaceMapManager.ALPHA_ID; }
	}

	/// <summary>
	/// Adds aDelta (negative to spend) to the energy, kept within 0 and MaxEnergy, and reports the
	/// change, plus the warning, critical and out-of-energy alerts when a threshold is crossed.
	/// </summary>
	public void ChangeEnergy(float aDelta)
	{
		DShuttle data = Data;
		float previous = data.Energy;
		float next = Mathf.Clamp(previous + aDelta, 0f, data.MaxEnergy);
		if (next == previous)
		{
			return;
		}
		data.Energy = next;

		Manager.CDCore.BroadcastReport(CDDispatchId.SHUTTLE_ENERGY_CHANGE, this, next);

		if (next <= 0f)
		{
			Manager.CDCore.BroadcastReport(CDDispatchId.SHUTTLE_OUT_OF_ENERGY, this);
		}
		else if (next <= data.MaxEnergy * ENERGY_CRITICAL_RATIO && previous > data.MaxEnergy * ENERGY_CRITICAL_RATIO)
		{
			Manager.CDCore.BroadcastReport(CDDispatchId.SHUTTLE_ENERGY_CRITICAL, this);
		}
		else if (next <= data.MaxEnergy * ENERGY_WARNING_RATIO && previous > data.MaxEnergy * ENERGY_WARNING_RATIO)
		{
			Manager.CDCore.BroadcastReport(CDDispatchId.SHUTTLE_ENERGY_WARNING, this);
		}
	}

	/// <summary>
	/// Energy regained per regeneration period, from the EnergyRegenerate stat of the shuttle and
	/// of its crew and equipment.
	/// </summary>
	public float GetEnergyRegeneration()
	{
		return GetTotalStat(ECharacteristic.EnergyRegenerate).Total;
	}

	/// <summary>
	/// The energy cost after the EnergySaving stat: the flat part is taken off, then the percent
	/// part. A cost of 20 with 2 flat and 0.5 saving gives 9. Never below 0.
	/// </summary>
	public int GetNetEnergyCost(int aCost)
	{
		StatValue saving = GetTotalStat(ECharacteristic.EnergySaving);
		float net = (aCost - saving.m_Value) * (1f - saving.m_Percent);
		return Mathf.Max(0, Mathf.CeilToInt(net));
	}

	public List<Agent> GetAgents()
	{
		List<Agent> agents = new List<Agent>();
		for (int i = 0; i < SlotQty; i++)
		{
			Agent agent = EquippedItemArray[i].Item as Agent;
			if (agent != null)
			{
				agents.Add(agent);
			}
		}
		return agents;
	}

	/// <summary>
	/// The crew's level in every skill, 0 in those no agent holds (their own or given by
	/// equipment): the sum over the agents of each agent's level including equipment bonuses.
	/// </summary>
	public void GetCrewSkillLevel(out Dictionary<string, int> aSkillLevels)
	{
		aSkillLevels = new Dictionary<string, int>();
		foreach (TSkill skill in TemplateConfig.GetAllSkill())
		{
			aSkillLevels[skill.Id] = 0;
		}
		List<Agent> agents = GetAgents();
		for (int i = 0; i < agents.Count; i++)
		{
			List<string> skillIds = new List<string>();
			foreach (DSkill skill in agents[i].GetNotEquipmentSkills())
			{
				skillIds.Add(skill.Id);
			}
			foreach (DSkill skill in agents[i].GetEquipmentSkills())
			{
				if (!skillIds.Contains(skill.Id))
				{
					skillIds.Add(skill.Id);
				}
			}

			foreach (string skillId in skillIds)
			{
				int level;
				aSkillLevels.TryGetValue(skillId, out level);
				aSkillLevels[skillId] = level + GetAgentSkillLevel(agents[i], skillId);
			}
		}
	}

	/// <summary>
	/// The crew's level in each of aSkillIds, in that order; 0 for a skill nobody holds.
	/// </summary>
	public void GetCrewSkillLevelsBySelection(List<string> aSkillIds, out Dictionary<string, int> aSkillLevels)
	{
		Dictionary<string, int> crewLevels;
		GetCrewSkillLevel(out crewLevels);

		aSkillLevels = new Dictionary<string, int>();
		for (int i = 0; i < aSkillIds.Count; i++)
		{
			int level;
			crewLevels.TryGetValue(aSkillIds[i], out level);
			aSkillLevels[aSkillIds[i]] = level;
		}
	}

	public int GetCrewSkillLevel(string aSkillId)
	{
		Dictionary<string, int> crewLevels;
		GetCrewSkillLevel(out crewLevels);
		int level;
		crewLevels.TryGetValue(aSkillId, out level);
		return level;
	}

	/// <summary>
	/// Starts the repeating regeneration of this shuttle's energy. Callers destroy any previous one
	/// first.
	/// </summary>
	public void CreateRegenEnergyAction()
	{
		TTimedAction template = new TTimedAction(0, 0, 0, REGEN_ENERGY_PERIOD, 0, true, true);
		Manager.CDCore.BroadcastCommand(CDDispatchId.TIMED_ACTION_ADD, new RegenEnergyAction(template, this));
	}

	public void DestroyRegenEnergyAction()
	{
		List<BaseTimedAction> actions = Manager.TimedAction.FindAll(aX => aX is RegenEnergyAction && ((RegenEnergyAction)aX).ShuttleId == UniqueId);
		for (int i = 0; i < actions.Count; i++)
		{
			Manager.CDCore.BroadcastCommand(CDDispatchId.TIMED_ACTION_REMOVE, actions[i]);
		}
	}

	private static int GetAgentSkillLevel(Agent aAgent, string aSkillId)
	{
		DSkill skill = aAgent.GetSkill(aSkillId, true);
		return skill != null ? skill.Level : 0;
	}
}
