/// <summary>
/// Look of an in-game notification (TNotification).
/// </summary>
public enum ENotificationType
{
    Default,
    Warning,
    Reward
}
