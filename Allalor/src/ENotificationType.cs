/// <summary>
/// The look of an in-game notification (TNotification.NotificationType).
/// </summary>
public enum ENotificationType
{
    Default,
    Warning
}
