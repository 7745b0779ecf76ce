using System;
using Allalor.Igloo.AssetBundleUtil;
using Allalor.Igloo.ExtensionMethods;
using Newtonsoft.Json;
using UnityEngine;

/// Spawns a sector map ship either by zone or at a given point on the 
/// map. Uses an instance of ShuttleTemplate to find which spaceship to spawn.
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class TTutorialSpawnShipStep : TTutorialStep
{
    #region Properties

    /// <summary>
    /// Keys are "PosX" and "PosY", not the field names. Position, zone flag and subzone are all
    /// loaded together; this template does not choose between them.
    /// </summary>
    [JsonProperty("PosX")]
    public float PositionX;

    [JsonProperty("PosY")]
    public float PositionY;

    [JsonProperty("SpawnByZone")]
    public bool SpawnByZone;

    [JsonProperty("ShuttleTemplate")]
    public TemplateId ShuttleTemplate = new TemplateId();

    [JsonProperty("SubZoneTemplate")]
    public TemplateId SubZoneTemplate = new TemplateId();
    #endregion

    #region TTutorialStep implementation

    public override ITutorialStep CreateData()
    {
        return new TutorialSpawnShipStep(
            new DTutorialSpawnShipStep(this));
    }

    #endregion
}
