using System;
using Newtonsoft.Json;

/// <summary>
/// Objective task: Build GoalCount habitats, of Race when it is set.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TTaskBuildHabitat : TBaseTask
{
    [JsonProperty("race")]
    public TemplateId Race = new TemplateId(ETemplateType.Race);

    public TTaskBuildHabitat()
    {
    }
}
