using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// An item that can be equipped on another container and can hold items in its own slots (a
/// shuttle holds agents and equipment, an agent holds gear). The slots live in the data
/// (DContainer.Slots), so they are saved with it; the item references are rebuilt on load.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class BaseContainerEquipable : BaseItem
{
	protected EquipableSlot[] m_EquippedItemArray;

	private BaseContainerEquipable m_EquippedOnItem;

	public BaseContainerEquipable()
	{
	}

	public BaseContainerEquipable(DItem aItemData) : base(aItemData)
	{
		BuildSlotArray();
	}

	public EquipableSlot[] EquippedItemArray
	{
		get
		{
			if (m_EquippedItemArray == null && m_ItemData != null)
			{
				BuildSlotArray();
			}
			return m_EquippedItemArray;
		}
	}

	public int SlotQty
	{
		get { return EquippedItemArray.Length; }
	}

	/// <summary>
	/// The container this item is equipped on, or null.
	/// </summary>
	public BaseContainerEquipable EquippedOnItem
	{
		get { return m_EquippedOnItem; }
		set { m_EquippedOnItem = value; }
	}

	public override BaseItem Create(DItem aItemData)
	{
		return new BaseContainerEquipable(aItemData);
	}

	/// <summary>
	/// Puts aEquipable in slot aIndex. An item already in that slot is taken off first, and
	/// aEquipable leaves any container it was equipped on.
	/// </summary>
	public virtual void Equip(BaseContainerEquipable aEquipable, int aIndex)
	{
		EquipableSlot slot = EquippedItemArray[aIndex];
		if (slot.Item != null)
		{
			Unequip(aIndex);
		}

		if (aEquipable.EquippedOnItem != null)
		{
			BaseContainerEquipable previousContainer = aEquipable.EquippedOnItem;
			for (int i = 0; i < previousContainer.SlotQty; i++)
			{
				if (previousContainer.EquippedItemArray[i].Item == aEquipable)
				{
					previousContainer.Unequip(i);
					break;
				}
			}
		}

		slot.Item = aEquipable;
		aEquipable.EquippedOnItem = this;
	}

	public virtual void Unequip(int aIndex)
	{
		EquipableSlot slot = EquippedItemArray[aIndex];
		if (slot.Item == null)
		{
			return;
		}

		slot.Item.EquippedOnItem = null;
		slot.Item = null;
	}

	/// <summary>
	/// The equipped items, in slot order, that match aCategory (any shared bit).
	/// </summary>
	public List<BaseContainerEquipable> GetItems(EItemCategory aCategory)
	{
		List<BaseContainerEquipable> items = new List<BaseContainerEquipable>();
		for (int i = 0; i < SlotQty; i++)
		{
			BaseContainerEquipable item = EquippedItemArray[i].Item;
			if (item != null && (item.Category & aCategory) != 0)
			{
				items.Add(item);
			}
		}
		return items;
	}

	public List<BaseContainerEquipable> GetItems()
	{
		List<BaseContainerEquipable> items = new List<BaseContainerEquipable>();
		for (int i = 0; i < SlotQty; i++)
		{
			if (EquippedItemArray[i].Item != null)
			{
				items.Add(EquippedItemArray[i].Item);
			}
		}
		return items;
	}

	/// <summary>
	/// Relinks the saved slot contents, by unique id, to the loaded inventory items.
	/// </summary>
	public override void OnSaveLoaded()
	{
		base.OnSaveLoaded();
		BuildSlotArray();

		for (int i = 0; i < m_EquippedItemArray.Length; i++)
		{
			EquipableSlot slot = m_EquippedItemArray[i];
			if (string.IsNullOrEmpty(slot.ItemUniqueId))
			{
				continue;
			}

			BaseContainerEquipable item = Manager.Inventory.GetItemByUniqueId(slot.ItemUniqueId) as BaseContainerEquipable;
			slot.Item = item;
			if (item != null)
			{
				item.EquippedOnItem = this;
			}
		}
	}

	/// <summary>
	/// Takes the item off every slot it fills and out of the container holding it.
	/// </summary>
	public override void OnInventoryRemove()
	{
		base.OnInventoryRemove();

		if (m_EquippedOnItem != null)
		{
			for (int i = 0; i < m_EquippedOnItem.SlotQty; i++)
			{
				if (m_EquippedOnItem.EquippedItemArray[i].Item == this)
				{
					m_EquippedOnItem.Unequip(i);
					break;
				}
			}
		}

		for (int i = 0; i < SlotQty; i++)
		{
			Unequip(i);
		}
	}

	private void BuildSlotArray()
	{
		DContainer data = m_ItemData as DContainer;
		m_EquippedItemArray = data != null && data.Slots != null ? data.Slots.ToArray() : new EquipableSlot[0];
	}
}
