/// <summary>
/// Notification part showing the two races in conflict, side by side.
/// </summary>
public class NotifTypeConflict : INotifType
{
    private readonly Race m_FirstRace;
    private readonly Race m_SecondRace;

    public NotifTypeConflict(Race aFirstRace, Race aSecondRace)
    {
        m_FirstRace = aFirstRace;
        m_SecondRace = aSecondRace;
    }

    public void Configure(NotificationToaster aToaster)
    {
        aToaster.AddIcon(AssetDictionaryUtil.GetSprite(m_FirstRace.Data.AssetDictKey));
        aToaster.AddIcon(AssetDictionaryUtil.GetSprite(m_SecondRace.Data.AssetDictKey));
    }
}
