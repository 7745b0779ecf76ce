/*
 * Serializable template for a step that opens a screen, turned into a runtime step by CreateData.
 */
using System;
using System.Collections.Generic;
using Allalor.Igloo.ExtensionMethods;
using Newtonsoft.Json;

/// Configuration for tutorial open screen step
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class TTutorialOpenScreenStep : TTutorialStep
{
    #region Fields

    [JsonProperty("NewScreen")]
    public EScreen ScreenToOpen;

    /// <summary>
    /// Starts empty rather than null, so a step with no "Args" in its JSON still yields a usable
    /// list.
    /// </summary>
    [JsonProperty("Args")]
    public List<int> Args = new List<int>();

    #endregion

    #region TTemplate implementation

    public override ITutorialStep CreateData()
    {
        return new TutorialOpenScreenStep(
            new DTutorialOpenScreenStep(this));
    }

    #endregion
}
