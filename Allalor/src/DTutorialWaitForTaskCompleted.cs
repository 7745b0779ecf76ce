using System;
using Allalor.Igloo.AssetBundleUtil;
using Newtonsoft.Json;
using UnityEngine;

/// Runtime data object used for waiting for a task to complete in the tutorial.
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class DTutorialWaitForTaskCompleted : DTutorialStep
{
    #region Constructors

    /// Parameterless constructor used by Json.Net
    public DTutorialWaitForTaskCompleted()
    {
    }

    /// Default constructor
    public DTutorialWaitForTaskCompleted(TTutorialWaitForTaskCompleted aTemplate)
        : base(aTemplate)
    {
    }

    #endregion

    #region Properties

    public TemplateId Task
    {
        // Read live from the template; the cast throws if this data wraps anything but a
        // TTutorialWaitForTaskCompleted.
        get { return ((TTutorialWaitForTaskCompleted)Template).Task; }
    }

    #endregion
}
