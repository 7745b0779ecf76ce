/*
 * Gives runtime read access to a space map camera step's settings. Every property is read live
 * from the TTutorialSpaceMapCameraConfigStep template, so changes to that template show up here.
 */
using System;
using Allalor.Igloo.AssetBundleUtil;
using Newtonsoft.Json;

/// Runtime data object used for configuring tutorial space map camera.
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class DTutorialSpaceMapCameraConfigStep : DTutorialStep
{
    #region Constructors

    /// Parameterless constructor used by Json.Net
    public DTutorialSpaceMapCameraConfigStep()
    {
    }

    /// Default constructor
    public DTutorialSpaceMapCameraConfigStep(TTutorialSpaceMapCameraConfigStep aTemplate)
        : base(aTemplate)
    {
    }

    #endregion

    #region Interface

    /// <summary>
    /// Target is a plain string, not a TemplateId, so it is passed through without any template
    /// lookup.
    /// </summary>
    public string Target
    {
        get { return ((TTutorialSpaceMapCameraConfigStep) Template).Target; }
    }

    public EFocusType FocusType
    {
        get { return ((TTutorialSpaceMapCameraConfigStep) Template).FocusType; }
    }

    public bool UseTutorialMarker
    {
        get { return ((TTutorialSpaceMapCameraConfigStep)Template).UseTutorialMarker; }
    }

    /// <summary>
    /// The template's field starts as a new TemplateId, so this is non-null unless the JSON sets it
    /// to null.
    /// </summary>
    public TemplateId SpecificShuttle
    {
        get { return ((TTutorialSpaceMapCameraConfigStep)Template).SpecificShuttle; }
    }

    #endregion
}
