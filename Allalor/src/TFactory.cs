using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// Factory settings: one entry per construction slot, in slot order.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TFactory : TBase
{
    [JsonProperty("LevelData")]
    public List<FactoryLevelData> LevelData = new List<FactoryLevelData>();

    public TFactory()
    {
    }
}
