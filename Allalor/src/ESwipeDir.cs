/// <summary>
/// Direction of an INPUT_SWIPE, by the larger axis of the finger's travel on screen.
/// </summary>
public enum ESwipeDir
{
    Up,
    Down,
    Left,
    Right
}
