using System;
using Newtonsoft.Json;

/// <summary>
/// Text and icon shown for an objective task (its Name, Description and AssetDictKey).
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TTaskDetail : TBase
{
    public TTaskDetail()
    {
    }
}
