/*
 * Defines a loot table template: a power-level range, weighted item entries and extra entries that
 * apply only while a matching live event runs. The static helpers merge every table for a power
 * level into one candidate list and roll from it by weight. RollForOneLoot removes the winner by
 * default, so repeated calls on one list draw without replacement. DLoot stores a single item lot
 * picked from a table's own entries when it is created.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class TLoot : TBase
{
	[JsonProperty("powerLevel")]
	public Rint PowerLevel = new Rint(0, 9999);

	[JsonProperty("Items")]
	public List<TemplateItemLotChance> Items = new List<TemplateItemLotChance>();

	[JsonProperty("EventSpecial")]
#pragma warning disable 0649
	public List<EventSpecialLoot> EventSpecials = new List<EventSpecialLoot>();
#pragma warning restore 0649

	public DLoot GenerateData()
	{
		return new DLoot(this);
	}

	public static List<TemplateItemLot> GetLootList(int aPowerLevel)
	{
		// Checked first because the fallback below indexes a random table and would throw on an
		// empty set.
		if (TemplateConfig.TemplateLoots.Count == 0)
		{
			UnityEngine.Debug.LogError("TLoot.GetLootList() - TemplateConfig.TemplateLoots is empty.");
			return new List<TemplateItemLot>();
		}

		List<TemplateItemLotChance> waitingList = new List<TemplateItemLotChance>();
		List<TemplateItemLot> result = new List<TemplateItemLot>();
		var lootList = TemplateConfig.GetLootForPowerLevel(aPowerLevel);

		//Merge all loot from multiple TLoot
		foreach (var loot in lootList)
		{
			waitingList.AddRange(loot.Items);
			//Add EventSpecial LootTable if the event is currently running
			for (int j = 0; j < loot.EventSpecials.Count; j++)
			{
				var eventSpecial = loot.EventSpecials[j];
				if (Manager.LiveEvent.HasCurrentEvent(eventSpecial.EventType))
					waitingList.AddRange(eventSpecial.Items);
			}
		}

		if (waitingList.Count > 0)
		{
			// Only one lot is rolled from the merged list, so the returned list holds a single
			// entry.
			result.Add(RollForOneLoot(waitingList, true));
		}
		else
		{
			UnityEngine.Debug.LogWarning("TLoot.GetLootList() - TemplateConfig.TemplateLoots does not contain a single loot for PowerLevel " + aPowerLevel);
			var list = TemplateConfig.TemplateLoots.Values.ToArray();
			// No table matched the power level, so a random table of any level supplies the lot.
			result.Add(list[UnityEngine.Random.Range(0, list.Length)].GenerateData().ItemLot);
		}

		return result;
	}

	public static int RollForOneLootIndex(List<TemplateItemLotChance> aPossibleLootList)
	{
		//Roll with weights
		float totalWeight = aPossibleLootList.Sum(aItem => aItem.Weight);
		if (totalWeight > 0)
		{
			// Cumulative walk over the entries. With weights 1 and 3 the total is 4; a roll of 2.5
			// passes 1, stops at 4 and returns index 1.
			float randomNumber = UnityEngine.Random.Range(0f, totalWeight);
			float currentWeight = 0f;

			for (int i = 0; i < aPossibleLootList.Count; i++)
			{
				// Entries without a usable id add nothing to the running sum but are counted in
				// the total. If the walk ends without a hit, the equal-chance roll below runs.
				if (aPossibleLootList[i].TemplateId != null && aPossibleLootList[i].TemplateId.Id != "NULL" && aPossibleLootList[i].TemplateId.Id != string.Empty)
				{
					currentWeight += aPossibleLootList[i].Weight;
					if (randomNumber <= currentWeight)
					{
						return i;
					}
				}
			}
		}

		//Otherwise, roll equal chance
		return UnityEngine.Random.Range(0, aPossibleLootList.Count);
	}

	public static TemplateItemLot RollForOneLoot(List<TemplateItemLotChance> aPossibleLootList, bool aRemove = true)
	{
		//Roll with weights
		int wonItemIndex = RollForOneLootIndex(aPossibleLootList);

		var item = new TemplateItemLot(aPossibleLootList[wonItemIndex].TemplateId, 1f);
		item.Quantity = aPossibleLootList[wonItemIndex].QuantityRange.GetRandomValue();

		//Remove this entry from future possibilities
		if (aRemove)
			aPossibleLootList.RemoveAt(wonItemIndex);

		return item;
	}
}

[JsonObject(MemberSerialization.OptIn)]
public class DLoot : DBase
{
	[JsonProperty("ItemLot")]
	public TemplateItemLot ItemLot;

	public DLoot()
		: base()
	{
	}

	public DLoot(TLoot aTemplate)
		: base(aTemplate)
	{
		ItemLot = TemplateItemLotChance.GetRandomItem(aTemplate.Items);
	}
}
