/*
 * Runtime view of a ship spawn step. Each property casts Template to TTutorialSpawnShipStep and
 * returns its field, so this object holds no values of its own.
 */
using System;
using Allalor.Igloo.AssetBundleUtil;
using Allalor.Igloo.ExtensionMethods;
using Newtonsoft.Json;

/// Runtime data object used for spawning spaceship in the tutorial.
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class DTutorialSpawnShipStep : DTutorialStep
{
    #region Constructors

    /// Parameterless constructor used by Json.Net
    public DTutorialSpawnShipStep()
    {
    }

    /// Default constructor
    public DTutorialSpawnShipStep(TTutorialSpawnShipStep aTemplate): base(aTemplate)
    {
    }

    #endregion

    #region Properties
   public TemplateId ShuttleTemplate
    {
        get { return ((TTutorialSpawnShipStep)Template).ShuttleTemplate; }
    }

    /// <summary>
    /// The template describes spawning either by zone or at a point. This class returns both the
    /// subzone and the coordinates, and leaves the choice, keyed on SpawnByZone, to its reader.
    /// </summary>
    public TemplateId SubZoneTemplate
    {
        get { return ((TTutorialSpawnShipStep)Template).SubZoneTemplate; }
    }


    public float PositionX
    {
        get { return ((TTutorialSpawnShipStep) Template).PositionX; }
    }

    public float PositionY
    {
        get { return ((TTutorialSpawnShipStep) Template).PositionY; }
    }
    public bool SpawnByZone
     {
         get { return ((TTutorialSpawnShipStep)Template).SpawnByZone; }
     }
    #endregion
}
