/// <summary>
/// Side of the element the tutorial arrow points from. Cast to int for the arrow animator's
/// "Position" parameter, so the order must match the animator.
/// </summary>
public enum ETutorialArrowPosition
{
    Top,
    Bottom,
    Left,
    Right
}
