using System;
using Newtonsoft.Json;

/// <summary>
/// One power range of an agent tier, picked by weight when an agent's power is rolled.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class WeightedPowerRange
{
    [JsonProperty("Weight")]
    public float Weight;

    [JsonProperty("Value")]
    public Rfloat Value;
}
