/*
 * Template holding the dialogue id for a play dialogue step. CreateData builds the runtime step,
 * which reads DialogueId back through DTutorialPlayDialogueStep.
 */
using System;
using Allalor.Igloo.ExtensionMethods;
using Newtonsoft.Json;
using UnityEngine;

/// Configuration for tutorial play dialogue step
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class TTutorialPlayDialogueStep : TTutorialStep
{
    #region Fields

    [JsonProperty("DialogueId")]
    public TemplateId DialogueId = new TemplateId();
    #endregion

    #region TTemplate implementation

    /// <summary>
    /// Each call makes new objects around this same template.
    /// </summary>
    public override ITutorialStep CreateData()
    {
        return new TutorialPlayDialogueStep(
            new DTutorialPlayDialogueStep(this));
    }

    #endregion
}
