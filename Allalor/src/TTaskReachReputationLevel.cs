using System;
using Newtonsoft.Json;

/// <summary>
/// Objective task: Raise the reputation of Race to level GoalCount.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TTaskReachReputationLevel : TBaseTask
{
    [JsonProperty("race")]
    public TemplateId Race = new TemplateId(ETemplateType.Race);

    public TTaskReachReputationLevel()
    {
    }
}
