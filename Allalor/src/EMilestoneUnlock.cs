/// <summary>
/// What a milestone unlocks when it completes (MilestoneUnlockInfo.Type).
/// </summary>
public enum EMilestoneUnlock
{
    Alpha,
    Grid,
    Zone,
    SubZone,
    Feature
}
