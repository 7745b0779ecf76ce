/// <summary>
/// Notification part showing a race's icon.
/// </summary>
public class NotifTypeRace : INotifType
{
    private readonly Race m_Race;

    public NotifTypeRace(Race aRace)
    {
        m_Race = aRace;
    }

    public void Configure(NotificationToaster aToaster)
    {
        aToaster.AddIcon(AssetDictionaryUtil.GetSprite(m_Race.Data.AssetDictKey));
    }
}
