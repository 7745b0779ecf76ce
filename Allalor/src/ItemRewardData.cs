/// <summary>
/// One reward opened from a bundle: the lot it came from and what it created (an Agent, a
/// BaseItem, or a loot box's list of TLootBox.LootResult).
/// </summary>
public struct ItemRewardData
{
    public TemplateItemLot m_ItemLot;
    public object m_Reward;
}
