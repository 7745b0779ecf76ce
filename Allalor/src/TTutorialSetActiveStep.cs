/*
 * Template naming an element by string id and the active state to give it. CreateData builds the
 * runtime step.
 */
using System;
using Allalor.Igloo.ExtensionMethods;
using Newtonsoft.Json;
using UnityEngine;

/// Configuration for tutorial set active step
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class TTutorialSetActiveStep : TTutorialStep
{
    #region Fields

    [JsonProperty("IdToSetActive")]
    public string IdToSetActive;

    /// <summary>
    /// Defaults to false when "Value" is absent from the JSON.
    /// </summary>
    [JsonProperty("Value")]
    public bool Value;
    #endregion

    #region TTemplate implementation

    public override ITutorialStep CreateData()
    {
        return new TutorialSetActiveStep(
            new DTutorialSetActiveStep(this));
    }

    #endregion
}
