using System;
using Allalor.Igloo.AssetBundleUtil;
using Allalor.Igloo.ExtensionMethods;
using Newtonsoft.Json;
using UnityEngine;

/// Recalls a sector map ship. Uses an instance of ShuttleTemplate to find
/// which spaceship to recall.
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class TTutorialRecallShipStep : TTutorialStep
{
    #region Properties

    /// <summary>
    /// Initialized so a step without this key still has a non-null id; the runtime data casts back
    /// to this class to read it.
    /// </summary>
    [JsonProperty("ShuttleTemplate")]
    public TemplateId ShuttleTemplate = new TemplateId();

    #endregion

    #region TTutorialStep implementation

    public override ITutorialStep CreateData()
    {
        return new TutorialRecallShipStep(
            new DTutorialRecallShipStep(this));
    }

    #endregion
}
