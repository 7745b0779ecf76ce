using System;
using Allalor.Igloo.AssetBundleUtil;
using Newtonsoft.Json;
using UnityEngine;



/// Runtime data object used for setting a timed action in the tutorial.
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class DTutorialSetTimedAction : DTutorialStep
{
    #region Constructors

    /// Parameterless constructor used by Json.Net
    public DTutorialSetTimedAction()
    {
    }

    /// Default constructor
    public DTutorialSetTimedAction(TTutorialSetTimedAction aTemplate)
        : base(aTemplate)
    {
    }

    #endregion

    #region Properties

    public TemplateId TimedAction
    {
        get { return ((TTutorialSetTimedAction) Template).TimedAction; }
    }


    /// <summary>
    /// Returns the template's own TTimedAction instance, so changes made through it persist for
    /// every later run of this step.
    /// </summary>
    public TTimedAction TimedActionValue
    {
        get { return ((TTutorialSetTimedAction) Template).TimedActionValue; }
    }

    #endregion
}
