/// <summary>
/// Holds a local notification's id, type, title and content. The template constructor copies these
/// from a TBaseLocalNotif, and opt-in serialization writes and reads only the fields marked with
/// their JSON key.
/// </summary>
[System.Serializable]
[Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
public class DBaseLocalNotif : DBase
{
    [Newtonsoft.Json.JsonProperty("NotifId")]
    public int NotifId;

    [Newtonsoft.Json.JsonProperty("Type")]
    public ELocalNotificationType Type;

    [Newtonsoft.Json.JsonProperty("Title")]
    public string Title;

    [Newtonsoft.Json.JsonProperty("Content")]
    public string Content;

    /// <summary>
    /// Left empty so JSON deserialization can build the object and then fill the marked fields.
    /// </summary>
    public DBaseLocalNotif()
    {
    }

    public DBaseLocalNotif(TBaseLocalNotif aTemplate)
        : base(aTemplate)
    {
        this.NotifId = aTemplate.NotifId;
        this.Type = aTemplate.Type;
        this.Title = aTemplate.Title;
        this.Content = aTemplate.Content;
    }
}
