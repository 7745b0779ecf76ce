/*
 * Template for a local notification, mapped field by field to JSON keys: id, type, title, content
 * and time-of-day options.
 */
using System;
using Newtonsoft.Json;

[Serializable]
[JsonObject( MemberSerialization.OptIn )]
public class TBaseLocalNotif : TBase
{
	[JsonProperty( "NotifId" )]
	public int NotifId;
	
	[JsonProperty( "Type" )]
	public ELocalNotificationType Type;
	
	[JsonProperty( "Title" )]
	public string Title;
	
	[JsonProperty( "Content" )]
	public string Content;


    /// <summary>
    /// The JSON key is UserTimeOfDay, which differs from the field name, and data is matched by the
    /// key.
    /// </summary>
    [JsonProperty("UserTimeOfDay")]
    public bool UseTimeOfDay;

    [JsonProperty("MaxOnePerDay")]
    public bool MaxOnePerDay;

    [JsonProperty("TimeOfDay")]
	public TimeSpan TimeOfDay = new TimeSpan();
}
