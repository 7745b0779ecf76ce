using System;
using Allalor.Igloo.AssetBundleUtil;
using Newtonsoft.Json;

/// Runtime data object used for setting active the tutorial.
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class DTutorialSetActiveStep : DTutorialStep
{
    #region Constructors

    /// Parameterless constructor used by Json.Net
    public DTutorialSetActiveStep()
    {
    }

    /// Default constructor
    public DTutorialSetActiveStep(TTutorialSetActiveStep aTemplate)
        : base(aTemplate)
    {
    }

    #endregion

    #region Properties

    /// <summary>
    /// IdToSetActive is null when its key is absent; Value defaults to false when its key is
    /// absent.
    /// </summary>
    public string IdToSetActive
    {
        get { return ((TTutorialSetActiveStep)Template).IdToSetActive; }
    }
    public bool Value
    {
        get { return ((TTutorialSetActiveStep)Template).Value; }
    }

    #endregion
}
