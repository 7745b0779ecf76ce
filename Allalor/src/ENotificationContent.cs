/// <summary>
/// What an in-game notification shows besides its title (TNotification.NotificationContent).
/// </summary>
public enum ENotificationContent
{
    Text,
    Icon,
    IconAndText
}
