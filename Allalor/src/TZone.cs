using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// A zone of the space map and its subzones. Zone numbers count out from Alpha's zone, 0; they
/// set travel distances and mission costs (TGlobalConfig).
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TZone : TBase
{
    [JsonProperty("ZoneNumber")]
    public int ZoneNumber;

    /// <summary>
    /// Locked in a new game until a milestone unlocks it.
    /// </summary>
    [JsonProperty("IsLocked")]
    public bool IsLocked = true;

    [JsonProperty("SubZoneList")]
    public List<TemplateId> SubZoneList = new List<TemplateId>();

    /// <summary>
    /// Distance flown between two subzones of this zone.
    /// </summary>
    [JsonProperty("DistanceBtwSubzone")]
    public float DistanceBtwSubzone;

    /// <summary>
    /// Most missions open at once in a subzone of this zone.
    /// </summary>
    [JsonProperty("MissionMaxQty")]
    public int MissionMaxQty;

    /// <summary>
    /// Seconds between two mission spawns in a subzone of this zone.
    /// </summary>
    [JsonProperty("MissionSpawnTime")]
    public int MissionSpawnTime;

    public TZone()
    {
    }

    public DZone GenerateData()
    {
        return new DZone(this);
    }
}
