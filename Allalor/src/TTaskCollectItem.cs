using System;
using Newtonsoft.Json;

/// <summary>
/// Objective task: Collect GoalCount of Item.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TTaskCollectItem : TBaseTask
{
    [JsonProperty("item")]
    public TemplateId Item = new TemplateId(ETemplateType.Stackable);

    public TTaskCollectItem()
    {
    }
}
