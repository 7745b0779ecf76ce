using Newtonsoft.Json;

/// <summary>
/// A skill level and its relative weight in a TemplateSkillTier.
/// </summary>
[JsonObjectAttribute(MemberSerialization.OptIn)]
public class TemplateSkillLevel
{
    [JsonProperty("SkillLevel")]
    public int m_SkillLevel = 0;

    [JsonProperty("Weight")]
    public float m_Weight = 0f;
}
