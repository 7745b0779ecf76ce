using System;
using Newtonsoft.Json;

/// <summary>
/// Objective task: Craft GoalCount of Item in the factory.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TTaskCraftItem : TBaseTask
{
    [JsonProperty("item")]
    public TemplateId Item = new TemplateId(ETemplateType.Stackable);

    public TTaskCraftItem()
    {
    }
}
