/// <summary>
/// Data of an item card in a carousel (PanelItemContent): the item, how many of it the card
/// stands for, and the card's display states.
/// </summary>
public class PanelItemData : CarouselElementData
{
    public BaseItem Item { get; set; }
    public int Amount { get; set; }
    public PanelItemContent.EState State { get; set; }
    public PanelItemContent.ECardType CardType { get; set; }
    public PanelItemContent.EItemType ItemType { get; set; }
    public PanelItemContent.ENew New { get; set; }
    public ERarity Rarity { get; set; }
    public bool DisplayFactoryButton { get; set; }

    /// <summary>
    /// The item's template id (DataDrivenCarousel.FindDataById).
    /// </summary>
    public override string GetDataId()
    {
        return Item != null ? Item.Id : string.Empty;
    }

    /// <summary>
    /// Recounts the inventory quantity of the item's template.
    /// </summary>
    public void UpdateAmount()
    {
        Amount = Item != null ? Manager.Inventory.GetItemQuantityById(Item.Id, true) : 0;
    }
}
