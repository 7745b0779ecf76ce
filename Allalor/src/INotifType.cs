/// <summary>
/// One part of an in-game notification (an icon, a text, a gauge...): it fills its part of the
/// toaster that shows the notification.
/// </summary>
public interface INotifType
{
    void Configure(NotificationToaster aToaster);
}
