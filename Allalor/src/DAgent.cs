using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// Data of an agent: its race, its skills and how many skill slots it has.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class DAgent : DCharacteristic
{
    [JsonProperty("race")]
    public string RaceId;

    [JsonProperty("skills")]
    public List<DSkill> Skills = new List<DSkill>();

    [JsonProperty("skillSlotCount")]
    public int SkillSlotCount;

    public DAgent()
    {
    }

    public DAgent(TAgent aTemplate) : base(aTemplate)
    {
        RaceId = aTemplate.Race.Id;
        SkillSlotCount = aTemplate.SkillSlotCount;
        for (int i = 0; i < aTemplate.Skills.Count; i++)
        {
            Skills.Add((DSkill)TemplateConfig.GetSkill(aTemplate.Skills[i].Id).GenerateData());
        }
    }
}
