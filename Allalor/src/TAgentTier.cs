using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// One rarity of agents: how its power and skills are rolled, and its weight when an agent's
/// rarity is rolled by each method.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TAgentTier : TBase
{
    [JsonProperty("Rarity")]
    public ERarity Rarity;

    [JsonProperty("SkillRollTable")]
    public TemplateId SkillRollTable = new TemplateId(ETemplateType.SkillRollTable);

    [JsonProperty("WeightedPowersList")]
    public List<WeightedPowerRange> WeightedPowersList = new List<WeightedPowerRange>();

    [JsonProperty("NormalWeight")]
    public float NormalWeight;

    [JsonProperty("RerollWeight")]
    public float RerollWeight;

    [JsonProperty("BlackMarketWeight")]
    public float BlackMarketWeight;

    public TAgentTier()
    {
    }

    public float GetRollWeight(ERollRarityMethod aMethod)
    {
        switch (aMethod)
        {
            case ERollRarityMethod.Reroll: return RerollWeight;
            case ERollRarityMethod.BlackMarket: return BlackMarketWeight;
            default: return NormalWeight;
        }
    }

    /// <summary>
    /// Weighted pick among the loaded tiers: with weights 6, 3 and 1, a roll of 7.5 passes the
    /// first and lands in the second. Basic when no tier has weight for the method.
    /// </summary>
    public static ERarity RollAgentRarity(ERollRarityMethod aMethod)
    {
        float lTotal = 0f;
        foreach (TAgentTier lTier in TemplateConfig.TemplateAgentTiers.Values)
        {
            lTotal += lTier.GetRollWeight(aMethod);
        }

        if (lTotal <= 0f)
        {
            return ERarity.Basic;
        }

        float lRoll = UnityEngine.Random.Range(0f, lTotal);
        float lSum = 0f;
        ERarity lRarity = ERarity.Basic;
        foreach (TAgentTier lTier in TemplateConfig.TemplateAgentTiers.Values)
        {
            float lWeight = lTier.GetRollWeight(aMethod);
            if (lWeight <= 0f)
            {
                continue;
            }
            lSum += lWeight;
            lRarity = lTier.Rarity;
            if (lRoll <= lSum)
            {
                break;
            }
        }
        return lRarity;
    }

    // used by Agent
    public TSkillRollTable GetSkillRollTable()
    {
        return TemplateConfig.GetSkillRollTable(SkillRollTable.Id);
    }
}
