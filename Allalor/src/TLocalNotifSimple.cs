using System;
using Newtonsoft.Json;

/// <summary>
/// A local notification sent when its event (Type) is due.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
public class TLocalNotifSimple : TBaseLocalNotif
{
    public TLocalNotifSimple()
    {
    }
}
