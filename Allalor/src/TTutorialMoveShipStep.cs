using System;
using Newtonsoft.Json;

/// <summary>
/// Moves a sector map ship either to a target or to a given point on the 
/// map. Uses an instance of ShuttleTemplate to find which spaceship to move.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class TTutorialMoveShipStep : TTutorialStep
{
    #region Properties

    /// <summary>
    /// The key contains a space and must match the data files exactly; the C# field name can change
    /// freely, the key string cannot.
    /// </summary>
    [JsonProperty("Destination Type")]
    public TutorialDestinationType DestinationType;

    [JsonProperty("ShuttleTemplate")]
    public TemplateId ShuttleTemplate = new TemplateId();

    #endregion

    #region TTutorialStep implementation

    public override ITutorialStep CreateData()
    {
        return new TutorialMoveShipStep(
            new DTutorialMoveShipStep(this));
    }

    #endregion
}
