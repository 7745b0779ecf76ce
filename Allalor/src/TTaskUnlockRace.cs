/*
 * Serializable task template whose only own data is one race id; only [JsonProperty] members are
 * read, under MemberSerialization.OptIn.
 */
using System;
using Newtonsoft.Json;

/// <summary>
/// Objective task: Discover Race.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TTaskUnlockRace : TBaseTask
{
    /// <summary>
    /// Without this attribute, OptIn serialization would skip the field and the race would never
    /// load from data.
    /// </summary>
    [JsonProperty("race")]
    public TemplateId Race = new TemplateId(ETemplateType.Race);

    public TTaskUnlockRace()
    {
    }
}
