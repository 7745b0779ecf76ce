using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Saved state of a subzone: locked or new, its power level rolled once from the template's
/// range, and the marker points still free. Shuttle is the shuttle stationed there, set by the
/// space map as shuttles arrive and leave.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class DSubZone : DBase
{
    [JsonProperty("isLocked")]
    public bool IsLocked;

    [JsonProperty("isNew")]
    public bool IsNew;

    [JsonProperty("powerLevel")]
    public int PowerLevel;

    /// <summary>
    /// Free marker point indices; a marker takes one with GetRandomMarkerPoint and gives it back
    /// when it goes.
    /// </summary>
    [JsonProperty("markerSpawnIndexList")]
    public List<int> MarkerSpawnIndexList = new List<int>();

    /// <summary>
    /// Saved by unique id, found again in the inventory when first read after a load.
    /// </summary>
    [JsonProperty("shuttle")]
    private string m_ShuttleId;

    private Shuttle m_Shuttle;

    public Shuttle Shuttle
    {
        get
        {
            if (m_Shuttle == null && !string.IsNullOrEmpty(m_ShuttleId))
            {
                m_Shuttle = Manager.Inventory.GetItemByUniqueId(m_ShuttleId) as Shuttle;
            }
            return m_Shuttle;
        }
        set
        {
            m_Shuttle = value;
            m_ShuttleId = value != null ? value.UniqueId : null;
        }
    }

    public DSubZone()
    {
    }

    public DSubZone(TSubZone aTemplate) : base(aTemplate)
    {
        IsLocked = aTemplate.IsLocked;
        PowerLevel = aTemplate.PowerLevelRange.GetRandomValue();
        for (int i = 0; i < aTemplate.MarkerPointCount; i++)
        {
            MarkerSpawnIndexList.Add(i);
        }
    }

    private TSubZone SubZoneTemplate
    {
        get { return (TSubZone)Template; }
    }

    public Vector3 Center
    {
        get { return SubZoneTemplate.Center; }
    }

    public Rint PowerLevelRange
    {
        get { return SubZoneTemplate.PowerLevelRange; }
    }

    /// <summary>
    /// Id of the subzone's race.
    /// </summary>
    public string Race
    {
        get { return SubZoneTemplate.Race.Id; }
    }

    public List<string> RecommendedSkills
    {
        get { return TemplateConfig.TemplateIdListToStringList(SubZoneTemplate.RecommendedSkills); }
    }

    public string GetRandomMissionRace()
    {
        if (SubZoneTemplate.MissionRaces.Count == 0)
        {
            return Race;
        }
        return TemplateRollChance.GetRandomItem(SubZoneTemplate.MissionRaces).Id;
    }

    /// <summary>
    /// Takes a free marker point at random, or -1 when all are taken.
    /// </summary>
    public int GetRandomMarkerPoint()
    {
        if (MarkerSpawnIndexList.Count == 0)
        {
            return -1;
        }

        int lIndex = UnityEngine.Random.Range(0, MarkerSpawnIndexList.Count);
        int lMarkerPoint = MarkerSpawnIndexList[lIndex];
        MarkerSpawnIndexList.RemoveAt(lIndex);
        return lMarkerPoint;
    }
}
