using System;
using Newtonsoft.Json;

/// <summary>
/// One construction slot of the factory and the state a new game gives it.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class FactoryLevelData
{
    [JsonProperty("State")]
    public EConstructionSlotState State;
}
