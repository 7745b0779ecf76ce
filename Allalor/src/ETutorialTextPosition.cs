/// <summary>
/// Where the tutorial text panel sits. Cast to int for the text panel animator's "Position"
/// parameter.
/// </summary>
public enum ETutorialTextPosition
{
    Bottom,
    Middle,
    Top
}
