/// <summary>
/// State of the tutorial text panel's button. Cast to int for the text panel animator's "Button"
/// parameter. With Disable, the step ends on the back button (TutorialScreen) or another report.
/// </summary>
public enum ETutorialTextButtonMode
{
    Enable,
    Disable,
    Hidden
}
