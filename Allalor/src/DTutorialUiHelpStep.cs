/*
 * Runtime view of a UI help step that hands out the template's text, drag, target and arrow
 * configurations.
 */
using System;
using System.Collections.Generic;
using Allalor.Igloo.ExtensionMethods;
using Newtonsoft.Json;

/// Runtime data object
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class DTutorialUiHelpStep : DTutorialStep
{
    #region Constructors

	/// Parameterless constructor used by Json.Net
    public DTutorialUiHelpStep()
    {
    }

	/// Default constructor
    public DTutorialUiHelpStep(TTutorialUiHelpStep aTemplate)
		: base(aTemplate)
    {
    }

	#endregion

    #region Properties

    /// <summary>
    /// The template initializes this to a new instance, so it is non-null unless deserialized data
    /// sets it to null.
    /// </summary>
    public TutorialTextConfig TutorialTextConfig
    {
        get { return ((TTutorialUiHelpStep) Template).TutorialTextConfig; }
    }

    public TutorialDragConfig TutorialDragConfig
    {
        get { return ((TTutorialUiHelpStep) Template).TutorialDragConfig; }
    }

    /// <summary>
    /// Returns the template's own list, not a copy, so adding or removing items changes the
    /// template for every step built from it.
    /// </summary>
    public List<TutorialTargetConfig> TutorialTargetConfigs
    {
        get { return ((TTutorialUiHelpStep) Template).TutorialTargetConfigs; }
    }

    public List<TutorialArrowConfig> TutorialArrowConfigs
    {
        get { return ((TTutorialUiHelpStep) Template).TutorialArrowConfigs; }
    }

    #endregion
}
