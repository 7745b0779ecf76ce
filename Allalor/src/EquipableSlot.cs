using System;
using Newtonsoft.Json;

/// <summary>
/// One equipment slot of a container. Only the allowed category and the unique id of the equipped
/// item are saved; the container resolves the item again in OnSaveLoaded.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class EquipableSlot
{
	[JsonProperty("category")]
	private EItemCategory m_AllowedCategory;

	[JsonProperty("item")]
	private string m_ItemUniqueId;

	private BaseContainerEquipable m_Item;

	public EquipableSlot()
	{
	}

	public EquipableSlot(EItemCategory aAllowedCategory)
	{
		m_AllowedCategory = aAllowedCategory;
	}

	/// <summary>
	/// A slot for a given item template accepts that template's category.
	/// </summary>
	public EquipableSlot(TItem aTemplate)
	{
		m_AllowedCategory = aTemplate.Category;
	}

	public EItemCategory AllowedCategory
	{
		get { return m_AllowedCategory; }
	}

	public string ItemUniqueId
	{
		get { return m_ItemUniqueId; }
	}

	public BaseContainerEquipable Item
	{
		get { return m_Item; }
		set
		{
			m_Item = value;
			m_ItemUniqueId = value != null ? value.UniqueId : null;
		}
	}
}
