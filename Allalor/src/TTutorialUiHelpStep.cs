/*
 * Template grouping the text, drag, target and arrow settings of a UI help step. The runtime step
 * reads each of them through DTutorialUiHelpStep, which returns these same instances.
 */
using System;
using System.Collections.Generic;
using Allalor.Igloo.AssetBundleUtil;
using Allalor.Igloo.ExtensionMethods;
using Newtonsoft.Json;

/// A tutorial step that configures a UI help element, including a target, an arrow, and a text explanation.
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class TTutorialUiHelpStep : TTutorialStep
{
	#region Fields

    [JsonProperty("textConfig")]
    public TutorialTextConfig TutorialTextConfig = new TutorialTextConfig();

    [JsonProperty("dragConfig")]
	public TutorialDragConfig TutorialDragConfig = new TutorialDragConfig();

    /// <summary>
    /// All four members start as new objects or empty lists, so missing JSON keys leave usable
    /// defaults rather than null.
    /// </summary>
    [JsonProperty("targetConfigs")]
    public List<TutorialTargetConfig> TutorialTargetConfigs = new List<TutorialTargetConfig>();

    [JsonProperty("arrowConfigs")]
    public List<TutorialArrowConfig> TutorialArrowConfigs = new List<TutorialArrowConfig>();

    #endregion

	#region TTemplate implementation

    public override ITutorialStep CreateData()
    {
        return new TutorialUiHelpStep(new DTutorialUiHelpStep(this));
    }

	#endregion
}
