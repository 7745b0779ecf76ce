/// <summary>
/// Data-driven carousel bound to item panel views and item panel data.
/// </summary>
public class ItemCarousel : DataDrivenCarousel<PanelItemContent, PanelItemData>
{

}
