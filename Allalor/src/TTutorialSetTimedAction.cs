/*
 * Template pairing a timed action id with a TTimedAction value. CreateData exposes both at runtime
 * through DTutorialSetTimedAction.
 */
using System;
using Allalor.Igloo.ExtensionMethods;
using Newtonsoft.Json;
using UnityEngine;

/// Configuration for tutorial set timedaction step
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class TTutorialSetTimedAction : TTutorialStep
{
    #region Fields

    [JsonProperty("timedaction_toset")]
    public TemplateId TimedAction = new TemplateId();

    /// <summary>
    /// Starts as a new TTimedAction, so it is not null even when "timedaction_value" is absent.
    /// </summary>
    [JsonProperty("timedaction_value")]
    public TTimedAction TimedActionValue = new TTimedAction();
    #endregion

    #region TTemplate implementation

    public override ITutorialStep CreateData()
    {
        return new TutorialSetTimedAction(
            new DTutorialSetTimedAction(this));
    }

    #endregion
}
