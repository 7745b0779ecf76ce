/*
 * Pairs a consequence type with a float multiplier for JSON templates.
 */
using System.ComponentModel;
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class TemplateConsequenceMultiplier
{
    /// <summary>
    /// DefaultValue does not set the field; it only affects Json.NET when default-value handling is
    /// configured, so a default-constructed instance holds Multiplier 0, not 0.01.
    /// </summary>
    [JsonProperty("ConsequenceType"), DefaultValue(EConsequenceType.None)]
    public EConsequenceType ConsequenceType;

    [JsonProperty("Multiplier"), DefaultValue(0.01f)]
    public float Multiplier;

    public TemplateConsequenceMultiplier()
    {
    }

    public TemplateConsequenceMultiplier(EConsequenceType aConsequenceType, float aMultiplier = 0.01f)
    {
        ConsequenceType = aConsequenceType;
        Multiplier = aMultiplier;
    }
}
