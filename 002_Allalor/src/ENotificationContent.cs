/// <summary>
/// What an in-game notification shows beside its text (TNotification).
/// </summary>
public enum ENotificationContent
{
    Text,
    Icon,
    Portrait
}
