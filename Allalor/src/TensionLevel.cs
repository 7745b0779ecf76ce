using System;
using Newtonsoft.Json;

/// <summary>
/// The tension between two races: set by milestones and kept in the save.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TensionLevel
{
    [JsonProperty("Race1")]
    public TemplateId Race1 = new TemplateId(ETemplateType.Race);

    [JsonProperty("Race2")]
    public TemplateId Race2 = new TemplateId(ETemplateType.Race);

    [JsonProperty("Level")]
    public float Level;
}
