using System;
using Allalor.Igloo.AssetBundleUtil;
using Allalor.Igloo.ExtensionMethods;
using Newtonsoft.Json;

/// Runtime data object used for placing a race on a grid in the tutorial.
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class DTutoriaPlaceRaceStep : DTutorialStep
{
    #region Constructors

    /// Parameterless constructor used by Json.Net
    public DTutoriaPlaceRaceStep()
    {
    }

    /// Default constructor
    public DTutoriaPlaceRaceStep(TTutorialPlaceRaceStep aTemplate)
        : base(aTemplate)
    {
    }

    #endregion

    #region Interface

    /// <summary>
    /// Race and Grid default to ids tagged with their template types, so an absent JSON key still
    /// gives a typed id, not null.
    /// </summary>
    public TemplateId Race
    {
        get { return ((TTutorialPlaceRaceStep)Template).Race; }
    }

    public TemplateId Grid
    {
        get { return ((TTutorialPlaceRaceStep)Template).Grid; }
    }

    /// <summary>
    /// X and Y come from "xpos" and "ypos" and stay zero when absent.
    /// </summary>
    public int X
    {
        get { return ((TTutorialPlaceRaceStep)Template).X; }
    }

    public int Y
    {
        get { return ((TTutorialPlaceRaceStep)Template).Y; }
    }

    #endregion
}
