/// <summary>
/// The six sides of a hexagon tile, clockwise from the top.
/// </summary>
public enum ETileSideDirection
{
    N,
    NE,
    SE,
    S,
    SW,
    NW
}
