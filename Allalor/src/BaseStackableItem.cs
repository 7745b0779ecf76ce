using System;
using Newtonsoft.Json;

/// <summary>
/// A stackable item (currencies, resources, blueprints): one inventory entry whose quantity is
/// saved with it and capped by its data's Max.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class BaseStackableItem : BaseItem, IStackable
{
	[JsonProperty("qty")]
	private int m_Quantity;

	public BaseStackableItem()
	{
	}

	public BaseStackableItem(DItem aItemData) : base(aItemData)
	{
	}

	public int Quantity
	{
		get { return m_Quantity; }
		set { m_Quantity = value; }
	}

	public int Max
	{
		get { return GetData<DStackable>().Max; }
	}

	public override BaseItem Create(DItem aItemData)
	{
		return new BaseStackableItem(aItemData);
	}
}
