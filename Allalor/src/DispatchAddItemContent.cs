/// <summary>
/// Parameter of ITEM_ADD: the item to add, how many, and the tracking reason, location and
/// details. A quantity of 0 or less adds the given instance alone (InventoryManager).
/// </summary>
public class DispatchAddItemContent
{
	public BaseItem m_Item;
	public float m_Quantity;
	public string m_Reason;
	public string m_Location;
	public string m_ReasonDetails;
	public bool m_IsCrafted;

	public DispatchAddItemContent(BaseItem aItem, string aReason, string aLocation, string aReasonDetails)
		: this(aItem, 0f, aReason, aLocation, aReasonDetails)
	{
	}

	public DispatchAddItemContent(BaseItem aItem, float aQuantity, string aReason, string aLocation, string aReasonDetails, bool aIsCrafted = false)
	{
		m_Item = aItem;
		m_Quantity = aQuantity;
		m_Reason = aReason;
		m_Location = aLocation;
		m_ReasonDetails = aReasonDetails;
		m_IsCrafted = aIsCrafted;
	}
}
