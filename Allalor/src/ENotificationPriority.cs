/// <summary>
/// Order in which waiting in-game notifications are shown: higher first.
/// </summary>
public enum ENotificationPriority
{
    Low,
    Medium,
    High
}
