/// <summary>
/// The kinds of objects PoolManager keeps: each has its prefab in the pool settings.
/// </summary>
public enum PoolObjectId
{
    None,
    ButtonSkill,
    Hexagone,
    HexagoneRaceInfo,
    HexagoneSelectedFX,
    HexagoneWaste,
    InventoryIcon,
    NotificationToaster,
    PanelContructionSlot,
    TensionIcon
}
