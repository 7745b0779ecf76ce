using System;
using Newtonsoft.Json;

/// <summary>
/// A reward that stands for a random agent of a tier: loot boxes create the agent instead of an
/// item.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TAgentTierReward : TItem
{
    [JsonProperty("AgentTier")]
    public TemplateId AgentTier = new TemplateId(ETemplateType.AgentTier);

    public TAgentTierReward()
    {
        Category = EItemCategory.Agent;
    }
}
