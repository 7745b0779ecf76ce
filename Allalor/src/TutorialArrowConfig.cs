/*
 * Arrow settings for a tutorial element: a placement, an optional custom position, a display delay
 * and the element id. Each is serialized under a key equal to its name.
 */
using System;
using Allalor.Igloo.ExtensionMethods;
using Newtonsoft.Json;

/// Configuration for tutorial arrows
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class TutorialArrowConfig : ITutorialControlConfig, IElementIdHolder, IDelayedDisplay
{
    #region Fields

    [JsonProperty("ArrowPosition")]
    public ETutorialArrowPosition ArrowPosition;

    [JsonProperty("UseCustomPosition")]
    public bool UseCustomPosition;

    /// <summary>
    /// Has no initializer, so it holds its type's default until set.
    /// </summary>
    [JsonProperty("CustomPosition")]
    public CustomPositionConfig CustomPosition;

    #endregion

    #region IDelayedDisplay Members

    [JsonProperty("DisplayDelay")]
    public float DisplayDelay { get; set; }

    #endregion

    #region IElementIdHolder Members

    [JsonProperty("ElementId")]
    public string ElementId { get; set; }

    #endregion
}
