using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// Loot added to a loot table while a live event of EventType runs.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class EventSpecialLoot
{
    [JsonProperty("EventType")]
    public ELiveEventType EventType;

    [JsonProperty("Items")]
    public List<TemplateItemLotChance> Items = new List<TemplateItemLotChance>();
}
