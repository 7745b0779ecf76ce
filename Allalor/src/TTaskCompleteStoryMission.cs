using System;
using Newtonsoft.Json;

/// <summary>
/// Objective task: Complete the story mission StoryMission.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TTaskCompleteStoryMission : TBaseTask
{
    [JsonProperty("storyMission")]
    public TemplateId StoryMission = new TemplateId(ETemplateType.StoryMission);

    public TTaskCompleteStoryMission()
    {
    }
}
