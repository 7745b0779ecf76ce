/// <summary>
/// Notification part showing a shuttle's (or a probe's) picture, from an owned shuttle or from a
/// template.
/// </summary>
public class NotifTypeShuttleIcon : INotifType
{
    private readonly string m_AssetDictKey;

    public NotifTypeShuttleIcon(Shuttle aShuttle)
    {
        m_AssetDictKey = aShuttle.Data.AssetDictKey;
    }

    public NotifTypeShuttleIcon(TItem aItem)
    {
        m_AssetDictKey = aItem.AssetDictKey;
    }

    public void Configure(NotificationToaster aToaster)
    {
        aToaster.AddIcon(AssetDictionaryUtil.GetRewardSprite(m_AssetDictKey));
    }
}
