using System;
using Newtonsoft.Json;
using TypeReferences;

/// <summary>
/// Template of an item held as one stack with a quantity (resources; currencies and blueprints
/// derive from it).
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TStackable : TItem
{
    /// <summary>
    /// Most a stack can hold; InventoryManager caps additions to it.
    /// </summary>
    [JsonProperty("Max")]
    public int Max = int.MaxValue;

    public TStackable()
    {
        ClassTypeReference = typeof(BaseStackableItem);
    }

    public override DItem GenerateData()
    {
        return new DStackable(this);
    }
}
