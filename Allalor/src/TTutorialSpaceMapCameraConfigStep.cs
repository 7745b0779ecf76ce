/*
 * Template for configuring the space map camera: a string target, a focus type, a marker flag and
 * a specific shuttle id. All four are read at runtime through DTutorialSpaceMapCameraConfigStep.
 */
using System;
using Allalor.Igloo.AssetBundleUtil;
using Allalor.Igloo.ExtensionMethods;
using Newtonsoft.Json;
using UnityEngine;

/// Tutorial step to configure the space map camera
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class TTutorialSpaceMapCameraConfigStep : TTutorialStep
{
    #region Fields

    /// <summary>
    /// The JSON key is lowercase "target", unlike the other keys in this class.
    /// </summary>
    [JsonProperty("target")]
    public string Target;

    [JsonProperty("FocusType")]
    public EFocusType FocusType;

    [JsonProperty("UseTutorialMarker")]
    public bool UseTutorialMarker;

    [JsonProperty("SpecificShuttle")]
    public TemplateId SpecificShuttle = new TemplateId();

    #endregion

    #region TTemplate implementation

    public override ITutorialStep CreateData()
    {
        return new TutorialSpaceMapCameraConfigStep(
            new DTutorialSpaceMapCameraConfigStep(this));
    }

    #endregion
}
