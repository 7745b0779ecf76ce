using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// Saved state of a zone: locked or not, and the batteries spawned since the last daily reset.
/// The unlock order fields are rebuilt from the milestones by SpaceMapManager and not saved.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class DZone : DBase
{
    [JsonProperty("isLocked")]
    public bool IsLocked;

    [JsonProperty("batteriesSpawnedSinceReset")]
    public int BatteriesSpawnedSinceReset;

    public int UnlockOrder;
    public TMilestone UnlockMilestone;
    public int TeaseUnlockMilestoneIndex;

    public DZone()
    {
    }

    public DZone(TZone aTemplate) : base(aTemplate)
    {
        IsLocked = aTemplate.IsLocked;
    }

    private TZone ZoneTemplate
    {
        get { return (TZone)Template; }
    }

    public int ZoneNumber
    {
        get { return ZoneTemplate.ZoneNumber; }
    }

    public int MissionMaxQty
    {
        get { return ZoneTemplate.MissionMaxQty; }
    }

    public int MissionSpawnTime
    {
        get { return ZoneTemplate.MissionSpawnTime; }
    }

    /// <summary>
    /// Ids of the zone's subzones, in template order.
    /// </summary>
    public List<string> SubZoneList
    {
        get { return TemplateConfig.TemplateIdListToStringList(ZoneTemplate.SubZoneList); }
    }

    /// <summary>
    /// Daily reset: the battery count starts over.
    /// </summary>
    public void Reset()
    {
        BatteriesSpawnedSinceReset = 0;
    }
}
