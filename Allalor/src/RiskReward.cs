using System;
using Newtonsoft.Json;

/// <summary>
/// The risk of a mission choice and what it pays: its danger level sets the success odds and the
/// consequences, and the multiplier scales the loot won.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class RiskReward
{
    [JsonProperty("DangerLevel")]
    public EDangerLevel DangerLevel = EDangerLevel.Safe;

    [JsonProperty("RewardMultiplier")]
    public float RewardMultiplier = 1f;
}
