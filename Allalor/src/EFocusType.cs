/// <summary>
/// What the space map camera focuses on; each type has its FocusData distance in TGlobalConfig.
/// </summary>
public enum EFocusType
{
    Alpha,
    Mission,
    Shuttle,
    SubZone,
    SubZoneUnlock
}
