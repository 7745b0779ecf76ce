/// <summary>
/// Adds no fields of its own. Its template constructor only lets the base copy the shared
/// notification fields.
/// </summary>
[System.Serializable]
[Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
public class DLocalNotifSimple : DBaseLocalNotif
{
    public DLocalNotifSimple()
    {
    }

    public DLocalNotifSimple(TLocalNotifSimple aTemplate)
        : base(aTemplate)
    {
    }
}
