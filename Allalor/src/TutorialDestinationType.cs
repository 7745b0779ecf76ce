/// <summary>
/// Where TutorialMoveShipStep sends its shuttle: to a target (a subzone) or to a point of the map.
/// </summary>
public enum TutorialDestinationType
{
    Target,
    Point
}
