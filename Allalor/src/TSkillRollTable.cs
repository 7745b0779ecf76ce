/*
 * Rolls a new agent's skills from weighted tables. RollSkills draws a slot count, then draws a
 * trained count from that row's own table, then calls RollOneSkill that many times. Each call
 * draws a rarity and a level from that rarity's tier. GenerateOneRandomSkill then picks a skill
 * the agent lacks, stepping the rarity down whenever a pool is empty. Every draw is cumulative: a
 * roll in [0, total weight] selects the first entry whose running sum reaches it.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

[JsonObjectAttribute(MemberSerialization.OptIn)]
public class TSkillRollTable : TBase
{
    #region Variables

    [JsonProperty("TemplateNbSkillList")]
    public List<TemplateNbSkill> m_TemplateNbSkillList = new List<TemplateNbSkill>();
    [JsonProperty("TemplateSkillTierList")]
    public List<TemplateSkillTier> m_TemplateSkillTierList = new List<TemplateSkillTier>();

    #endregion

    #region Functions

    public static void RollSkills(Agent aAgent, string aRaceId, TSkillRollTable aSkillRollTable)
    {
        // Roll number of skill
        int numberOfSkill = 0;
        int numberOfTrainedSkill = 0;

        float lRollNbSkillWeightIndex = 0;
        // Example: weights 1, 3, 1 sum to 5. A roll of 2.5 passes the sum 1 and stops at 4,
        // picking the second entry. The float Range includes its maximum and the test is <=, so a
        // roll equal to the total still matches.
        float lRollNbSkillWeightMax = aSkillRollTable.m_TemplateNbSkillList.Sum(item => item.m_Weight);
        float lRoll = UnityEngine.Random.Range(0f, lRollNbSkillWeightMax);

        // If no row matches, for instance with an empty table, numberOfSkill stays 0 and the
        // trained table stays empty, so no skill is rolled.
        List<TemplateNbTrainedSkill> lTemplateNbTrainedSkillList = new List<TemplateNbTrainedSkill>();
        foreach (TemplateNbSkill lNbSkillWeight in aSkillRollTable.m_TemplateNbSkillList)
        {
            lRollNbSkillWeightIndex += lNbSkillWeight.m_Weight;
            if (lRoll <= lRollNbSkillWeightIndex)
            {
                numberOfSkill = lNbSkillWeight.m_NbSkill;
                lTemplateNbTrainedSkillList = lNbSkillWeight.m_TemplateNbTrainedSkillList;
                break;
            }
        }

        aAgent.GetData<DAgent>().SkillSlotCount = numberOfSkill + 1;

        // Roll number of trained skill
        lRollNbSkillWeightIndex = 0;
        // The trained table belongs to the chosen slot-count row, so the trained count depends on
        // the slot count drawn.
        lRollNbSkillWeightMax = lTemplateNbTrainedSkillList.Sum(item => item.m_Weight);

        lRoll = UnityEngine.Random.Range(0f, lRollNbSkillWeightMax);

        foreach (TemplateNbTrainedSkill lNbTrainedSkillWeight in lTemplateNbTrainedSkillList)
        {
            lRollNbSkillWeightIndex += lNbTrainedSkillWeight.m_Weight;
            if (lRoll <= lRollNbSkillWeightIndex)
            {
                numberOfTrainedSkill = lNbTrainedSkillWeight.m_NbTrainedSkill;
                break;
            }
        }

        // Roll skills
        for (int i = 0; i < numberOfTrainedSkill; ++i)
        {
            // A null means no rarity down to Basic had a skill left. It is skipped, so the agent
            // can end with fewer trained skills than were rolled.
            DSkill lRollAgentSkill = RollOneSkill(aAgent, aRaceId, aSkillRollTable);
            if (lRollAgentSkill != null)
            {
                aAgent.AddSkill(lRollAgentSkill);
            }
        }
    }

    public static DSkill RollOneSkill(Agent aAgent, string aRaceId, TSkillRollTable aSkillRollTable, string aLastSkillIdRolled = "")
    {
        // Roll rarity
        ERarity lSkillRarity = RollSkillRarity(aSkillRollTable);

        // Roll level according to rarity
        List<TemplateSkillLevel> lTemplateSkillLevelList = aSkillRollTable.m_TemplateSkillTierList.Find(x => x.m_Rarity == lSkillRarity).m_TemplateSkillLevelList;
        int lRollSkillLevel = RollSkillLevel(lTemplateSkillLevelList);

        // Roll skill
        DSkill agentSkill = GenerateOneRandomSkill(aRaceId, lSkillRarity, lRollSkillLevel, aAgent, aLastSkillIdRolled);

        return agentSkill;
    }

    public static ERarity RollSkillRarity(TSkillRollTable aSkillRollTable)
    {
        // Common is returned when no tier matches, as with an empty tier list.
        ERarity lSkillRarity = ERarity.Common;

        float lRollRarityWeightIndex = 0;
        float lRollRarityWeightMax = aSkillRollTable.m_TemplateSkillTierList.Sum(item => item.m_Weight);
        float lRoll = UnityEngine.Random.Range(0f, lRollRarityWeightMax);

        foreach (TemplateSkillTier lSkillRarityWeight in aSkillRollTable.m_TemplateSkillTierList)
        {
            lRollRarityWeightIndex += lSkillRarityWeight.m_Weight;
            if (lRoll <= lRollRarityWeightIndex)
            {
                lSkillRarity = lSkillRarityWeight.m_Rarity;
                break;
            }
        }

        return lSkillRarity;
    }

    public static int RollSkillLevel(List<TemplateSkillLevel> aTemplateSkillLevelList)
    {
        // Returns 0 when the list is empty or no entry matches.
        int lSkillLevel = 0;
        float lRollLevelWeightIndex = 0;
        float lRollLevelWeightMax = aTemplateSkillLevelList.Sum(item => item.m_Weight);
        float lRoll = UnityEngine.Random.Range(0f, lRollLevelWeightMax);

        foreach (TemplateSkillLevel lSkillLevelWeight in aTemplateSkillLevelList)
        {
            lRollLevelWeightIndex += lSkillLevelWeight.m_Weight;
            if (lRoll <= lRollLevelWeightIndex)
            {
                lSkillLevel = lSkillLevelWeight.m_SkillLevel;
                break;
            }
        }
        return lSkillLevel;
    }

    public static DSkill GenerateOneRandomSkill(string aRaceId, ERarity aRarity, int aLevel, Agent aAgent = null, string aLastSkillIdRolled = "")
    {
        List<TSkill> lSkills = new List<TSkill>();

        while (true)
        {
            lSkills = new List<TSkill>();
            // Common draws from the global pool. Higher rarities use the race's own list when a
            // race Id is given.
            if (aRarity == ERarity.Common)
            {
                lSkills = TemplateConfig.GetSkillByRarity(aRarity);
            }
            else
            {
                if (string.IsNullOrEmpty(aRaceId))
                {
                    lSkills = TemplateConfig.GetSkillByRarity(aRarity);
                }
                else
                {
                    lSkills = TemplateConfig.GetRace(aRaceId).GetSkillByRarity(aRarity);
                }
            }

            // Verify if the agent already has the skills
            if (aAgent != null)
            {
                // Skills the agent already holds outside equipment are removed by Id. Stepping j
                // back makes the element shifted into slot j get checked too.
                List<DSkill> lAgentSkillList = aAgent.GetNotEquipmentSkills();
                for (int j = 0; j < lSkills.Count && j >= 0; ++j)
                {
                    foreach (DSkill lAgentSkill in lAgentSkillList)
                    {
                        if (lSkills[j].Id == lAgentSkill.Id)
                        {
                            lSkills.RemoveAt(j);
                            j--;
                            break;
                        }
                    }
                }
            }

            if (lSkills.Count == 0)
            {
                // Order of fallback: Mythical, Legendary, Epic, Rare, Common, Basic; an empty
                // Basic pool returns null. The level stays the one rolled for the original rarity.
                // After Rare, the retry at Common uses the global pool even when a race is given.
                if (aRarity == ERarity.Mythical) { aRarity = ERarity.Legendary; continue; }
                else if (aRarity == ERarity.Legendary) { aRarity = ERarity.Epic; continue; }
                else if (aRarity == ERarity.Epic) { aRarity = ERarity.Rare; continue; }
                else if (aRarity == ERarity.Rare) { aRarity = ERarity.Common; continue; }
                else if (aRarity == ERarity.Common) { aRarity = ERarity.Basic; continue; }
                else if (aRarity == ERarity.Basic) { return null; }
            }

            // The exclusion is applied after the empty check. If the excluded skill was the only
            // candidate, the exclusion is cleared and the same rarity is retried, so that skill is
            // returned. Example: pool {A} with last A empties, then the retry yields A.
            if (!string.IsNullOrEmpty(aLastSkillIdRolled))
            {
                for (int j = 0; j < lSkills.Count && j >= 0; ++j)
                {
                    if (lSkills[j].Id == aLastSkillIdRolled)
                    {
                        lSkills.RemoveAt(j);
                        j--;
                        break;
                    }
                }
            }

            if (lSkills.Count != 0) { break; }
            aLastSkillIdRolled = string.Empty;
        }

        // Select one skill
        TSkill aTemplateSkill = lSkills[UnityEngine.Random.Range(0, lSkills.Count)];
        DSkill aDataSkill = aTemplateSkill.GenerateData() as DSkill;
        aDataSkill.Level = aLevel;
        aDataSkill.IsFromEquipment = false;

        return aDataSkill;
    }

    #endregion
}

/// <summary>
/// One row of the slot-count table: a count, its weight and a nested trained-count table. The int
/// constructor adds rows for 0 to aNbSkill trained skills, all with weight 0. Rolled with all
/// weights at 0, it picks the first row, 0 trained.
/// </summary>
[JsonObjectAttribute(MemberSerialization.OptIn)]
public class TemplateNbSkill
{
    #region Variables

    [JsonProperty("NbSkill")]
    public int m_NbSkill = 0;
    [JsonProperty("Weight")]
    public float m_Weight = 0f;
    [JsonProperty("TemplateNbTrainedSkillList")]
    public List<TemplateNbTrainedSkill> m_TemplateNbTrainedSkillList = new List<TemplateNbTrainedSkill>();

    #endregion

    #region Functions

    public TemplateNbSkill() {}

    public TemplateNbSkill(int aNbSkill)
    {
        m_NbSkill = aNbSkill;
        for (int i = 0; i < m_NbSkill + 1; ++i)
        {
            m_TemplateNbTrainedSkillList.Add(new TemplateNbTrainedSkill(i));
        }
    }

    #endregion
}

/// <summary>
/// Row pairing a trained-skill count with its weight, which defaults to 0.
/// </summary>
[JsonObjectAttribute(MemberSerialization.OptIn)]
public class TemplateNbTrainedSkill
{
    #region Variables

    [JsonProperty("NbTrainedSkill")]
    public int m_NbTrainedSkill = 0;
    [JsonProperty("Weight")]
    public float m_Weight = 0f;

    #endregion

    #region Functions

    public TemplateNbTrainedSkill() {}

    public TemplateNbTrainedSkill(int aNbSkill)
    {
        m_NbTrainedSkill = aNbSkill;
    }

    #endregion
}
