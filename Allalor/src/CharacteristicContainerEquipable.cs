using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// A container with stats (DCharacteristic base and bonus lists). Its total for a stat adds the
/// totals of the characteristic items equipped in its slots: a shuttle's power counts its crew and
/// its equipment.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class CharacteristicContainerEquipable : BaseContainerEquipable
{
	public CharacteristicContainerEquipable()
	{
	}

	public CharacteristicContainerEquipable(DItem aItemData) : base(aItemData)
	{
	}

	public override BaseItem Create(DItem aItemData)
	{
		return new CharacteristicContainerEquipable(aItemData);
	}

	/// <summary>
	/// Base stats only.
	/// </summary>
	public StatValue GetTotalBaseStat(ECharacteristic aType)
	{
		return SumStats(GetData<DCharacteristic>().BaseStatList, aType, false);
	}

	/// <summary>
	/// Base plus bonus stats of this item alone, without what is equipped on it.
	/// </summary>
	public StatValue GetSelfTotal(ECharacteristic aType)
	{
		DCharacteristic data = GetData<DCharacteristic>();
		return SumStats(data.BaseStatList, aType, false) + SumStats(data.BonusStatList, aType, true);
	}

	/// <summary>
	/// This item's own total plus the totals of the characteristic items in its slots.
	/// </summary>
	public StatValue GetTotalStat(ECharacteristic aType)
	{
		StatValue total = GetSelfTotal(aType);

		for (int i = 0; i < SlotQty; i++)
		{
			CharacteristicContainerEquipable item = EquippedItemArray[i].Item as CharacteristicContainerEquipable;
			if (item != null)
			{
				total = total + item.GetTotalStat(aType);
			}
		}

		return total;
	}

	/// <summary>
	/// Base entries add their raw value and bonus entries their capped value, as the templates do.
	/// </summary>
	private static StatValue SumStats(List<DBaseCharacteristic> aList, ECharacteristic aType, bool aUseCappedValue)
	{
		StatValue value = new StatValue();
		if (aList == null)
		{
			return value;
		}

		for (int i = 0; i < aList.Count; i++)
		{
			if (aList[i].Type != aType)
			{
				continue;
			}

			float statValue = aUseCappedValue ? aList[i].GetValue() : aList[i].Value;
			if (aList[i].IsPercent)
			{
				value.m_Percent += statValue;
			}
			else
			{
				value.m_Value += statValue;
			}
		}

		return value;
	}
}
