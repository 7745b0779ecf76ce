/*
 * Race template read from JSON. It refers to other templates through TemplateIds and resolves them
 * on demand through TemplateConfig. GenerateData produces the DRace save state. The helpers pick a
 * random agent template, gather the race's energies and filter the race's skills by rarity.
 * TSkillRollTable uses that last helper for race-specific skill pools.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[JsonObjectAttribute(MemberSerialization.OptIn)]
public class TRace : TBase
{
    #region Variables

    [JsonProperty("isDiscovered")]
    public bool IsDiscovered;
    [JsonProperty("Price")]
    public Quadratic Price;
    [JsonProperty("SellPrice")]
    public Quadratic SellPrice;
    /// <summary>
    /// Each reference starts as a TemplateId of the proper template type, so a key missing from the
    /// JSON still leaves a non-null reference.
    /// </summary>
    [JsonProperty("Energy")]
    public TemplateId Energy = new TemplateId(ETemplateType.Energy, string.Empty);
    [JsonProperty("RacialEnergy")]
    public TemplateId RacialEnergy = new TemplateId(ETemplateType.RaceEnergy, string.Empty);
    [JsonProperty("ConstructionTime")]
    public TemplateId ConstructionTime = new TemplateId(ETemplateType.TimedAction, string.Empty);
    [JsonProperty("ReputationRewardsTable")]
    public TemplateId ReputationRewardsTable = new TemplateId(ETemplateType.ReputationRewardTable, string.Empty);
    [JsonProperty("AdditionalHabitatLevels")]
    public List<int> AdditionalHabitatLevels = new List<int>();
    [JsonProperty("Productions")]
    public List<TemplateId> Productions = new List<TemplateId>();
    [JsonProperty("LoresPreview")]
    public string LoresPreview;
    [JsonProperty("Color")]
    public string Color;
    [JsonProperty("PopulationBySector")]
    public int PopulationBySector;
    [JsonProperty("skills")]
    public List<TemplateId> Skills = new List<TemplateId>();
    [JsonProperty("LevelUnlockAgent")]
    public int LevelUnlockAgent;
    [JsonProperty("AgentTemplates")]
    public List<TemplateId> AgentTemplates = new List<TemplateId>();

    #endregion

    #region Functions

    public DRace GenerateData()
    {
        return new DRace(this);
    }

    public TAgentRandom GetRandomAgentTemplate()
    {
        // With no agent templates it returns a new TAgentRandom rather than null, so callers
        // always receive an object.
        if (AgentTemplates.Count > 0)
        {
            return AgentTemplates[UnityEngine.Random.Range(0, AgentTemplates.Count)].GetTemplate<TAgentRandom>();
        }
        return new TAgentRandom();
    }

    public TEnergy GetEnergy()
    {
        return TemplateConfig.GetEnergy(Energy.Id);
    }

    public TReputationRewardTable GetReputationRewardTable()
    {
        return TemplateConfig.GetReputationRewardTable(ReputationRewardsTable.Id);
    }

    /// <summary>
    /// The list always has two entries, general energy first and race energy second, whatever the
    /// lookups return.
    /// </summary>
    public List<TItem> GetAllEnergies()
    {
        List<TItem> energies = new List<TItem>();
        energies.Add(TemplateConfig.GetEnergy(Energy.Id));
        energies.Add(TemplateConfig.GetRaceEnergy(RacialEnergy.Id));
        return energies;
    }

    /// <summary>
    /// Each listed skill Id is resolved through TemplateConfig and kept if its rarity matches, in
    /// the order of Skills.
    /// </summary>
    public List<TSkill> GetSkillByRarity(ERarity aRarity)
    {
        List<TSkill> skills = new List<TSkill>();
        for (int i = 0; i < Skills.Count; ++i)
        {
            TSkill skill = TemplateConfig.GetSkill(Skills[i].Id);
            if (skill.Rarity == aRarity)
            {
                skills.Add(skill);
            }
        }

        return skills;
    }

    #endregion
}
