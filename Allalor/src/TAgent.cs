using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// Template of an agent of a race, with the skills it starts with. Its rarity, power and rolled
/// skills come from the agent tiers when it is hired.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TAgent : TCharacteristic
{
    [JsonProperty("Race")]
    public TemplateId Race = new TemplateId(ETemplateType.Race);

    [JsonProperty("Skills")]
    public List<TemplateId> Skills = new List<TemplateId>();

    [JsonProperty("SkillSlotCount")]
    public int SkillSlotCount;

    public TAgent()
    {
        Category = EItemCategory.Agent;
        ClassTypeReference = typeof(Agent);
    }

    public override DItem GenerateData()
    {
        return new DAgent(this);
    }
}
