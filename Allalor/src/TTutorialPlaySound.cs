/*
 * Template for a play sound step that names a sound item by string. CreateData wraps it for
 * runtime use.
 */
using System;
using Allalor.Igloo.ExtensionMethods;
using Newtonsoft.Json;
using UnityEngine;

/// Configuration for tutorial play sound step
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class TTutorialPlaySound : TTutorialStep
{
    #region Fields

    /// <summary>
    /// Null when the JSON has no "SoundItemName" key.
    /// </summary>
    [JsonProperty("SoundItemName")]
    public string SoundItemName;

    #endregion

    #region TTemplate implementation

    public override ITutorialStep CreateData()
    {
        return new TutorialPlaySound(
            new DTutorialPlaySound(this));
    }

    #endregion
}
