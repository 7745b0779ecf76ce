using System;
using Newtonsoft.Json;

/// <summary>
/// Runtime item of the inventory. It wraps its generated data (DItem), which holds the template
/// link, and a unique id of the form "Type|TemplateId|Guid": InventoryManager.GetItemByUniqueId
/// reads the template id back from the second field.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class BaseItem : IItem
{
	[JsonProperty("data")]
	protected DItem m_ItemData;

	[JsonProperty("uid")]
	private string m_UniqueId;

	public BaseItem()
	{
	}

	public BaseItem(DItem aItemData)
	{
		m_ItemData = aItemData;
		m_UniqueId = GetType().Name + "|" + aItemData.Id + "|" + Guid.NewGuid().ToString("N");
	}

	public string Id
	{
		get { return m_ItemData.Id; }
	}

	public string UniqueId
	{
		get { return m_UniqueId; }
	}

	public EItemCategory Category
	{
		get { return m_ItemData.Category; }
	}

	public DItem GetData()
	{
		return m_ItemData;
	}

	public T GetData<T>() where T : DItem
	{
		return (T)m_ItemData;
	}

	public virtual BaseItem Create(DItem aItemData)
	{
		return new BaseItem(aItemData);
	}

	/// <summary>
	/// Called by InventoryManager once the item is in its lists.
	/// </summary>
	public virtual void OnInventoryAdd()
	{
	}

	/// <summary>
	/// Called by InventoryManager before the item leaves its lists.
	/// </summary>
	public virtual void OnInventoryRemove()
	{
	}

	/// <summary>
	/// Called by InventoryManager after a save is loaded, once every item can be found by its
	/// unique id.
	/// </summary>
	public virtual void OnSaveLoaded()
	{
	}

	public override string ToString()
	{
		return m_UniqueId;
	}
}
