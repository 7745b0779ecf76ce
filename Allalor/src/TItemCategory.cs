using System;
using Newtonsoft.Json;

/// <summary>
/// Display data of an item category: its icon is AssetDictKey.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TItemCategory : TBase
{
    [JsonProperty("EItemCategory")]
    public EItemCategory EItemCategory;

    public TItemCategory()
    {
    }
}
