using System;
using Allalor.Igloo.AssetBundleUtil;
using Newtonsoft.Json;
using UnityEngine;

/// Runtime data object used for waiting for a timed action in the tutorial.
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class DTutorialWaitForTimedAction : DTutorialStep
{
    #region Constructors

    /// Parameterless constructor used by Json.Net
    public DTutorialWaitForTimedAction()
    {
    }

    /// Default constructor
    public DTutorialWaitForTimedAction(TTutorialWaitForTimedAction aTemplate)
        : base(aTemplate)
    {
    }

    #endregion

    #region Properties

    public TemplateId TimedAction
    {
        // Read live from the template; the cast throws if this data wraps anything but a
        // TTutorialWaitForTimedAction.
        get { return ((TTutorialWaitForTimedAction)Template).TimedAction; }
    }

    #endregion
}
