/// <summary>
/// Panels opened through the OPEN_PANEL command (SpaceMapController).
/// </summary>
public enum EPanel
{
    SpaceMapMission,
    SpaceMapShuttle
}
