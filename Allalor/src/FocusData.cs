using System;
using Newtonsoft.Json;

/// <summary>
/// Camera distance of the space map when it focuses on a kind of target.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class FocusData
{
    [JsonProperty("Type")]
    public EFocusType Type;

    [JsonProperty("Distance")]
    public float Distance;
}
