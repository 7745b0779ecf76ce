using System;
using Newtonsoft.Json;

/// <summary>
/// A mission of the story: given in a set subzone, for a set race, with no time limit; its
/// situations roll on TGlobalConfig.StoryMissionsRiskTable.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TStoryMission : TMission
{
    [JsonProperty("SubZone")]
    public TemplateId SubZone = new TemplateId(ETemplateType.SubZone);

    [JsonProperty("Race")]
    public TemplateId Race = new TemplateId(ETemplateType.Race);

    public TStoryMission()
    {
        IllimitedTime = true;
    }
}
