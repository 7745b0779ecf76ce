/// <summary>
/// Notification part showing an item's card.
/// </summary>
public class NotifTypeItemIcon : INotifType
{
    private readonly TItem m_Item;

    public NotifTypeItemIcon(TItem aItem)
    {
        m_Item = aItem;
    }

    public void Configure(NotificationToaster aToaster)
    {
        aToaster.AddIcon(AssetDictionaryUtil.GetCardSprite(m_Item.AssetDictKey));
    }
}
