/*
 * Plain configuration classes for the tutorial text and target controls, each of which also
 * carries a display delay.
 */
using Allalor.Igloo.ExtensionMethods;

/// Generic configuration for tutorial TextControl
public class TutorialTextConfig : ITutorialControlConfig, IDelayedDisplay
{
    #region Fields

    /// <summary>
    /// These classes have no JsonObject attribute, so when nested in TTutorialUiHelpStep, Json.Net
    /// serializes their public members under their own names. Renaming a member therefore changes
    /// the data format.
    /// </summary>
    public bool DisplayText;
    public string TextLoc;
    public ETutorialTextPosition TextPosition;
    public ETutorialTextButtonMode TextButtonMode;

    #endregion

    #region IDelayedDisplay Members

    public float DisplayDelay { get; set; }

    #endregion
}

/// Generic configuration for tutorial TargetControl
public class TutorialTargetConfig : ITutorialControlConfig, IElementIdHolder, IDelayedDisplay
{
    #region Fields

    public bool DisplayTarget;

    public bool ClickOnElement;

    public bool UseCustomPosition;

    public CustomPositionConfig CustomPosition;

    #endregion

    #region IDelayedDisplay Members

    public float DisplayDelay { get; set; }

    #endregion

    #region IElementIdHolder Members

    /// <summary>
    /// An auto-property with no default, so it is null until set.
    /// </summary>
    public string ElementId { get; set; }

    #endregion
}
