/// <summary>
/// Order in which queued in-game notifications are shown (TNotification).
/// </summary>
public enum ENotificationPriority
{
    Low,
    Medium,
    High
}
