/*
 * Notification template data: display duration, priority, type, content kind and the screen it
 * leads to, all read from JSON.
 */
using Newtonsoft.Json;
using System;

[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class TNotification : TBase
{
	[JsonProperty("Duration")]
	public float Duration;

	[JsonProperty("NotificationPriority")]
	public ENotificationPriority NotificationPriority;

	[JsonProperty("NotificationType")]
	public ENotificationType NotificationType;

	[JsonProperty("NotificationContent")]
	public ENotificationContent NotificationContent;

	[JsonProperty("DestinationScreen")]
	public EScreen DestinationScreen;
}
