using System;
using Newtonsoft.Json;

/// <summary>
/// One thing a milestone unlocks: a zone, subzone or grid (Template), Alpha's growth, or a game
/// feature (Feature).
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class MilestoneUnlockInfo
{
    [JsonProperty("Type")]
    public EMilestoneUnlock Type;

    [JsonProperty("Template")]
    public TemplateId Template = new TemplateId();

    [JsonProperty("Feature")]
    public EGameFeature Feature;
}
