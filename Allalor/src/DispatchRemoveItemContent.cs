/// <summary>
/// Parameter of ITEM_REMOVE: the item instance to remove, or a template whose first unequipped
/// instance is removed, how many, and the tracking reason, location and details.
/// </summary>
public class DispatchRemoveItemContent
{
	public BaseItem m_Item;
	public TItem m_ItemTemplate;
	public int m_Quantity;
	public string m_Reason;
	public string m_Location;
	public string m_ReasonDetails;

	public DispatchRemoveItemContent(BaseItem aItem, int aQuantity, string aReason, string aLocation, string aReasonDetails)
		: this((TItem)null, aQuantity, aReason, aLocation, aReasonDetails)
	{
		m_Item = aItem;
	}

	public DispatchRemoveItemContent(TItem aItemTemplate, int aQuantity, string aReason, string aLocation, string aReasonDetails)
	{
		m_ItemTemplate = aItemTemplate;
		m_Quantity = aQuantity;
		m_Reason = aReason;
		m_Location = aLocation;
		m_ReasonDetails = aReasonDetails;
	}
}
