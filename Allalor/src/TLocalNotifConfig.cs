using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// The local notifications the game schedules (TLocalNotifSimple and TLocalNotifLaunchReminder
/// templates).
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TLocalNotifConfig : TBase
{
    [JsonProperty("Notifications")]
    public List<TemplateId> Notifications = new List<TemplateId>();

    public TLocalNotifConfig()
    {
    }
}
