/// <summary>
/// Adds a day count that is copied from its template after the base constructor has copied the
/// shared notification fields.
/// </summary>
[System.Serializable]
[Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
public class DLocalNotifLaunchReminder : DBaseLocalNotif
{
    [Newtonsoft.Json.JsonProperty("Days")]
    public int Days;

    public DLocalNotifLaunchReminder()
    {
    }

    public DLocalNotifLaunchReminder(TLocalNotifLaunchReminder aTemplate)
        : base(aTemplate)
    {
        this.Days = aTemplate.Days;
    }
}
