using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// One rarity of a skill roll table: its weight against the other rarities and the weighted
/// levels a skill of that rarity can have.
/// </summary>
[JsonObjectAttribute(MemberSerialization.OptIn)]
public class TemplateSkillTier
{
    [JsonProperty("Rarity")]
    public ERarity m_Rarity;

    [JsonProperty("Weight")]
    public float m_Weight = 0f;

    [JsonProperty("TemplateSkillLevelList")]
    public List<TemplateSkillLevel> m_TemplateSkillLevelList = new List<TemplateSkillLevel>();

    public TemplateSkillTier()
    {
    }

    public TemplateSkillTier(ERarity aRarity)
    {
        m_Rarity = aRarity;
    }
}
