/*
 * Opens a loot box. CreateLoot resolves the box's loot table by id, rolls the requested number of
 * lots from a copy of its entries, then turns each lot into an item. Each roll removes its winner
 * from the copy, so one opening never repeats an entry. The count must not exceed the table size,
 * since a roll on an empty list indexes past its end. Every created item is returned with a
 * duplicate flag and broadcast as an item-add command.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class TLootBox : TItem
{
	[JsonProperty("Reward Quantity")]
	public int m_RewardQuantity;

	[JsonProperty("Loots")]
	public TemplateId m_LootList = new TemplateId();

	public struct LootResult
	{
		public int Quantity;
		public BaseItem Item;
		public bool IsDupe;

		public LootResult(BaseItem aItem, int aQuantity, bool aIsDupe = false)
		{
			Item = aItem;
			Quantity = aQuantity;
			IsDupe = aIsDupe;
		}
	}

	public List<LootResult> CreateLoot(int aQuantity, string aLocation, string aReason)
	{
		TLoot lootTable = TemplateConfig.GetLoot(m_LootList.Id);

		List<TemplateItemLot> rolledLootTemplates = RollLoots(lootTable, aQuantity);

		return CreateLootItems(rolledLootTemplates, aLocation, aReason);
	}

	private List<TemplateItemLot> RollLoots(TLoot aLootTable, int aQuantity)
	{
		//Copy the loot table so we can remove items from the copied list
		List<TemplateItemLotChance> possibleItemTemplates = new List<TemplateItemLotChance>();
		// Shallow copy: the template's own list stays untouched, while the entries themselves are
		// shared.
		for (var i = 0; i < aLootTable.Items.Count; i++)
		{
			possibleItemTemplates.Add(aLootTable.Items[i]);
		}

		List<TemplateItemLot> result = new List<TemplateItemLot>();
		for (int i = 0; i < aQuantity; i++)
		{
			TemplateItemLot rolledTemplate = TLoot.RollForOneLoot(possibleItemTemplates);

			result.Add(rolledTemplate);
		}

		return result;
	}

	private List<LootResult> CreateLootItems(List<TemplateItemLot> aLootTemplates, string aLocation, string aReason)
	{
		List<LootResult> results = new List<LootResult>();

		for (int i = 0; i < aLootTemplates.Count; i++)
		{
			TItem template = aLootTemplates[i].GetItem();
			BaseItem item = null;

			//If we creates an agent, we need to do it here
			if (template is TAgentTierReward)
			{
				TAgentTier agentTier;
				TemplateConfig.GetAgentTier(((TAgentTierReward)template).AgentTier.Id, out agentTier);
				// Agent rewards become a random agent of the tier's rarity instead of an inventory
				// item.
				item = Agent.CreateRandomAgent(agentTier.Rarity);
			}
			else
			{
				item = Manager.Inventory.Create(template);
			}

			// LootResult is a struct, so the duplicate flag below must be set before results.Add
			// stores its copy.
			LootResult lootResult = new LootResult(item, (int)aLootTemplates[i].Quantity, false);

			//Check if there's duplicates - Need to do it here or item is already added to inventory
			if (template is TBlueprint)
			{
				lootResult.IsDupe = Manager.Inventory.IsBlueprintDupe((TBlueprint)template);
			}
			if (template is TLore)
			{
				lootResult.IsDupe = Manager.Inventory.IsLoreDupe((TLore)template);
			}

			results.Add(lootResult);
			// The lot quantity is cast to int, dropping any fraction.
			DispatchItemAdd(item, (int)aLootTemplates[i].Quantity, aLocation, aReason);
		}

		return results;
	}

	private void DispatchItemAdd(BaseItem aItem, int aQty, string aLocation, string aReason)
	{
		DispatchAddItemContent itemContent = new DispatchAddItemContent(aItem, aQty, EventReasons.LootBoxReward, aLocation, aReason);
		Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_ADD, itemContent);
	}
}
