/// <summary>
/// Opening info of the factory screen: the tab of the category is selected and the item focused.
/// </summary>
public class FactoryScreenConfig
{
    public BaseItem Item { get; set; }
    public EItemCategory ItemCategory { get; set; }
}
