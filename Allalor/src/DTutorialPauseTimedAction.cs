using System;
using Allalor.Igloo.AssetBundleUtil;
using Newtonsoft.Json;
using UnityEngine;



/// Runtime data object used for pausing a timed action in the tutorial.
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class DTutorialPauseTimedAction : DTutorialStep
{
    #region Constructors

    /// Parameterless constructor used by Json.Net
    public DTutorialPauseTimedAction()
    {
    }

    /// Default constructor
    public DTutorialPauseTimedAction(TTutorialPauseTimedAction aTemplate)
        : base(aTemplate)
    {
    }

    #endregion

    #region Properties

    /// <summary>
    /// Both values come straight from the template; a missing "pause" key leaves Pause false and a
    /// missing "timedaction" key leaves a default TemplateId.
    /// </summary>
    public TemplateId TimedAction
    {
        get { return ((TTutorialPauseTimedAction)Template).TimedAction; }
    }


    public bool Pause
    {
        get { return ((TTutorialPauseTimedAction)Template).Pause; }
    }

    #endregion
}
