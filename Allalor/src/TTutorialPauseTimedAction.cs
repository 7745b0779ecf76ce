/*
 * Template naming a timed action and a Pause flag. Only the two JsonProperty fields are read from
 * or written to JSON.
 */
using System;
using Allalor.Igloo.ExtensionMethods;
using Newtonsoft.Json;
using UnityEngine;

/// Configuration for tutorial pause timedaction step
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class TTutorialPauseTimedAction : TTutorialStep
{
    #region Fields

    /// <summary>
    /// Defaults to false when the JSON omits "pause".
    /// </summary>
    [JsonProperty("pause")]
    public bool Pause;

    [JsonProperty("timedaction")]
    public TemplateId TimedAction = new TemplateId();

    #endregion

    #region TTemplate implementation

    public override ITutorialStep CreateData()
    {
        return new TutorialPauseTimedAction(
            new DTutorialPauseTimedAction(this));
    }

    #endregion
}
