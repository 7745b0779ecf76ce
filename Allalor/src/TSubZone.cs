using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// A subzone of the space map: where it is, its race, the power range of its missions and the
/// skills they favour.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TSubZone : TBase
{
    [JsonProperty("IsLocked")]
    public bool IsLocked = true;

    /// <summary>
    /// Position of the subzone on the space map; shuttles fly between centers.
    /// </summary>
    [JsonProperty("Center")]
    public Vector3 Center;

    /// <summary>
    /// Marker points of the subzone in the scene where missions, probes and merchants appear.
    /// </summary>
    [JsonProperty("MarkerPointCount")]
    public int MarkerPointCount;

    [JsonProperty("PowerLevel")]
    public Rint PowerLevelRange = new Rint(1, 1);

    [JsonProperty("Race")]
    public TemplateId Race = new TemplateId(ETemplateType.Race);

    /// <summary>
    /// Races missions may be given for, by chance; without any, the subzone's race.
    /// </summary>
    [JsonProperty("MissionRaces")]
    public List<TemplateRollChance> MissionRaces = new List<TemplateRollChance>();

    [JsonProperty("RecommendedSkills")]
    public List<TemplateId> RecommendedSkills = new List<TemplateId>();

    public TSubZone()
    {
    }

    public DSubZone GenerateData()
    {
        return new DSubZone(this);
    }

    /// <summary>
    /// The zone template whose SubZoneList holds the id, or null.
    /// </summary>
    public static TZone GetZoneBySubZone(string aSubZoneId)
    {
        foreach (TZone lZone in TemplateConfig.TemplateZones.Values)
        {
            if (lZone.SubZoneList.Exists(aId => aId.Id == aSubZoneId))
            {
                return lZone;
            }
        }
        return null;
    }
}
