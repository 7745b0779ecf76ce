/*
 * Serializable template for a step that opens a panel, turned into a runtime step by CreateData.
 */
using System;
using Allalor.Igloo.ExtensionMethods;
using Newtonsoft.Json;

/// Configuration for tutorial open panel step
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class TTutorialOpenPanelStep : TTutorialStep
{
    #region Fields

    /// <summary>
    /// Stored under the JSON key "Panel". Changing that key breaks existing data; renaming the
    /// field does not.
    /// </summary>
    [JsonProperty("Panel")]
    public EPanel PanelToOpen;

    [JsonProperty("PanelData")]
    public TemplateId PanelData = new TemplateId();

    #endregion

    #region TTemplate implementation

    public override ITutorialStep CreateData()
    {
        return new TutorialOpenPanelStep(
            new DTutorialOpenPanelStep(this));
    }

    #endregion
}
