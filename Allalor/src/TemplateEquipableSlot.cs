/*
 * Pairs an item category with a float chance.
 */
using System;
using Newtonsoft.Json;

[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TemplateEquipableSlot
{
    [JsonProperty("category")]
    public EItemCategory Category;

    [JsonProperty("chance")]
    public float Chance;
}
