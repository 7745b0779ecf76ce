using System;
using Newtonsoft.Json;

/// <summary>
/// A local notification reminding the player to come back Days days after the last launch.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TLocalNotifLaunchReminder : TBaseLocalNotif
{
    [JsonProperty("Days")]
    public int Days;

    public TLocalNotifLaunchReminder()
    {
    }
}
