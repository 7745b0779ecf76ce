/// <summary>
/// The three update lists of UpdateManager: FixedUpdate, Update and LateUpdate.
/// </summary>
public enum EUpdateType
{
    Fixed,
    Normal,
    Late,
}
