/// <summary>
/// Kinds of live events the LiveEventManager runs.
/// </summary>
public enum ELiveEventType
{
    None,
    LootboxHacking
}
