/*
 * Template for the time line step: a speed, a year and two flags, each under a JSON key equal to
 * its field name.
 */
using System;
using Allalor.Igloo.ExtensionMethods;
using Newtonsoft.Json;

/// Configuration for tutorial time line step
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class TTutorialSetTimeLineStep : TTutorialStep
{
    #region Fields

    /// <summary>
    /// Float fields default to 0 and bool fields to false when their keys are missing from the
    /// JSON.
    /// </summary>
    [JsonProperty("Speed")]
    public float Speed;

    [JsonProperty("Year")]
    public float Year;

    [JsonProperty("ResetDefaultData")]
    public bool ResetDefaultData;

    [JsonProperty("OverrideUpToDateState")]
    public bool OverrideUpToDateState;

    #endregion

    #region TTemplate implementation

    public override ITutorialStep CreateData()
    {
        return new TutorialSetTimeLineStep(
            new DTutorialSetTimeLineStep(this));
    }

    #endregion
}
