using System;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// One stat of a characteristic template, with the same keys as its data, DBaseCharacteristic.
/// For AugmentSkill and GiveSkill, Value is the level of the skill rolled at Rarity.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TBaseCharacteristic
{
    [JsonProperty("type")]
    public ECharacteristic Type;

    [JsonProperty("value")]
    public float Value;

    [JsonProperty("ispercent")]
    public bool IsPercent;

    [JsonProperty("rarity")]
    public ERarity Rarity;

    public DBaseCharacteristic GenerateData()
    {
        return new DBaseCharacteristic(this);
    }

    /// <summary>
    /// Value kept within the global caps of its stat type.
    /// </summary>
    public float GetValue()
    {
        return Mathf.Clamp(Value, TemplateConfig.GlobalConfig().GetStatMinCap(Type), TemplateConfig.GlobalConfig().GetStatMaxCap(Type));
    }
}
