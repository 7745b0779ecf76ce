using System;
using Newtonsoft.Json;

/// <summary>
/// One level of a race's reputation: the reputation needed to reach the next level and the item
/// given then.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class ReputationReward
{
    [JsonProperty("ReputationNeeded")]
    public int ReputationNeeded;

    [JsonProperty("Reward")]
    public TemplateItemLot Reward = new TemplateItemLot();
}
