using System;
using System.Collections.Generic;
using Allalor.Igloo.AssetBundleUtil;
using Newtonsoft.Json;

/// Runtime data object used for opening a screen in the tutorial.
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class DTutorialOpenScreenStep : DTutorialStep
{
    #region Constructors

    /// Parameterless constructor used by Json.Net
    public DTutorialOpenScreenStep()
    {
    }

    /// Default constructor
    public DTutorialOpenScreenStep(TTutorialOpenScreenStep aTemplate)
        : base(aTemplate)
    {
    }

    #endregion

    #region Properties

    public EScreen ScreenToOpen
    {
        get { return ((TTutorialOpenScreenStep)Template).ScreenToOpen; }
    }

    public List<int> Args
    {
        // Returns the template's own list, not a copy, so adding to or clearing it changes the
        // step for every later run too.
        get { return ((TTutorialOpenScreenStep) Template).Args; }
    }

    #endregion
}
