using UnityEngine;
using System;

public enum ELocalNotificationType
{
	/// <summary>
	/// Invalid comes first, so a default-initialized value reads as Invalid.
	/// </summary>
	Invalid, Factory01, Hangar01, TravelShuttle, Subzone, Skill, StoryMission
}

/// <summary>
/// Data container used to hold information to issue/receive local notifications.
/// </summary>
public class LocalNotificationData {
	
	public ELocalNotificationType Type;
	
	public DateTime OriginalScheduledDate;
    public DateTime AdjustedScheduledDate;
    public string   TemplateId;
    public int      DateId;
	public string 	UniqueId; //Only used by some of our notfications to identify them
	
	public LocalNotificationData ()
	{	
	}

    public int GetUTNotifId()
    {
		// Throws if UniqueId is null. Distinct ids can collide on the same hash.
		return UniqueId.GetHashCode();
    }

	//Used for puting reminders into the future
    public int GetReminderUTNotifId()
    {
		// The suffix gives the reminder an id distinct from the main notification with the same
		// UniqueId.
		return (UniqueId+"_+24").GetHashCode();
	}
	
}
