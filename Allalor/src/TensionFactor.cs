using System;
using Newtonsoft.Json;

/// <summary>
/// How strongly a race reacts to living beside another race (DRace.TensionFactors).
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TensionFactor
{
    [JsonProperty("Race")]
    public string RaceId;

    [JsonProperty("Factor")]
    public float Factor;
}
