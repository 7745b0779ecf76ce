using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using allalor.common.patterns;
using allalor.localization.driver;


[JsonObject( MemberSerialization.OptIn )]
public class TBundle : TBase
{
    [JsonProperty("Items")]
    public List<TemplateItemLot> Items = new List<TemplateItemLot>();


    public TBundle()
    {
    }


    public DBundle GenerateData()
    {
        return new DBundle(this);
    }


    /// <summary>
    /// Returns the created agent, the item, a lootbox's loot result, or null when the id is neither
    /// an agent tier nor an item.
    /// </summary>
    private object CreateItemReward(TemplateItemLot aItemLot, TTransaction aTransaction, string aLocation, string aReason)
    {
        TAgentTier tier;
        // Agent tiers are checked first, so an id that is both an agent tier and an item is
        // treated as an agent.
        bool isAgent = TemplateConfig.GetAgentTier(aItemLot.TemplateId.Id, out tier);

        //Creating a random agent
        if (isAgent)
        {
            // Only one agent is created, whatever the lot quantity.
            Agent agent = Agent.CreateRandomAgent(tier.Rarity);
            
            //Agent is created, assigning it to player's inventory
            DispatchAddItemContent content = new DispatchAddItemContent(agent, 1, EventReasons.ItemBought, aLocation, aReason);
            Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_ADD, content);
            
            return agent;
        }
        else
        {
            //Creating the reward, if is lootbox, will generate another reward inside it instead.
            //If reward is not item (might be technical template), returns null

            TItem lTemplate = TemplateConfig.GetItem(aItemLot.TemplateId.Id);
            if (lTemplate != null)
            {
                //Creating the reward
                //If it's lootbox, returning it's reward(s)
                if (lTemplate.Category == EItemCategory.Lootbox)
                {
                    TLootBox lTboxTemplate = (TLootBox)lTemplate;
                    // A lootbox is never added itself. Its contents are rolled using the box's own
                    // reward quantity, and the lot quantity is not used.
                    return lTboxTemplate.CreateLoot(lTboxTemplate.m_RewardQuantity, "Bundle", string.Format("{0}: Found in bundle", aTransaction.Id));
                }
                else
                {
                    //Not lootbox, it's the item
                    BaseItem lReward = Manager.Inventory.Create(lTemplate);

                    //Assigning it to player's inventory
                    DispatchAddItemContent content = new DispatchAddItemContent(lReward, aItemLot.Quantity, EventReasons.ItemBought, aLocation, aReason);
                    Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_ADD, content);

                    return lReward;
                }
            }

            return null;
        }
    }


    /// <summary>
    /// 
    /// Creating reward(s) for each items inside this bundle, if there is lootbox inside, it will create its rewards 
    /// 
    ///  Arguments:
    /// aTransaction:
    ///     Data class of transaction, for referencing it in Inventory's transaction logging.
    ///     
    /// aLocation
    ///     Location of transaction that will be saved in inventory's transaction logging
    ///     
    /// aReason:
    ///     Reason of transaction that will be saved in inventory's transaction logging
    /// 
    ///  Return:
    ///  List of items created + ItemLot from the list
    /// </summary>
    public List<ItemRewardData> CreateRewards(TTransaction aTransaction, string aLocation, string aReason)
    {
        List<ItemRewardData> lRewardResult = new List<ItemRewardData>();

        for (int lItemLotIdx = 0; lItemLotIdx < Items.Count; lItemLotIdx++)
        {
            TItem lTemplate = Items[lItemLotIdx].GetItem();

            // Currency is a flag test, so any category that includes the Currency bit is skipped
            // and yields no reward entry.
            if ((lTemplate.Category & EItemCategory.Currency) != 0)
            { 
                //Currency will not be created, because it will be directly added to player saved data, not inventory.
                continue;
            }

            // For agents and lootboxes the loop below makes one call and one entry per unit. Example:
            // a lot of 3 produces three entries that all point at the same lot. Other items make one
            // call that adds the whole lot quantity.
            float lQuantity = Items[lItemLotIdx].Quantity;

            if (lTemplate.Category != EItemCategory.Lootbox && !TemplateConfig.GetAgentTier(Items[lItemLotIdx].TemplateId.Id, out TAgentTier lAgentTier))
            {
                //Equipment category is an exception, a valid lootbox recipe with equipment template should make TLootBox.LootResult
                //with lResult.Quantity > 1, will not create equipment, so we force for creating another equipment below (with 1 quantity) instead
                lQuantity = 1;
            }

            //Creating reward result
            for(int i = 0; i < lQuantity; i++)
            {
                ItemRewardData lDataItem;
                lDataItem.m_ItemLot = Items[lItemLotIdx];
                // Each entry keeps its lot so OpenReward can later pick the matching popup.
                lDataItem.m_Reward = CreateItemReward(Items[lItemLotIdx], aTransaction, aLocation, aReason);
                lRewardResult.Add(lDataItem);
            }
        }

        return lRewardResult;
    }


    /// <summary>
    /// Chooses the popup from the lot's template, not from the runtime type of m_Reward.
    /// </summary>
    public static void OpenReward(ItemRewardData aItemRewardData)
    {
        //Check if is agent or not
        TAgentTier lAgentTier;
        bool lIsAgent = TemplateConfig.GetAgentTier( aItemRewardData.m_ItemLot.TemplateId.Id, out lAgentTier );

        if( lIsAgent )
        {
            // Popup config slots are: reward, quantity, title, button text, and a flag that is
            // always true.
            object[] lMessageConfig = new object[ 5 ];
            lMessageConfig[ 0 ] = aItemRewardData.m_Reward;
            // Agents are always shown with a quantity of 1.
            lMessageConfig[ 1 ] = 1;
            lMessageConfig[ 2 ] = Singleton<LocalizationDriver>.Instance.GetString( ELocSections.general, "UI_POPUP_NewAgent_Title" );
            lMessageConfig[ 3 ] = Singleton<LocalizationDriver>.Instance.GetString( ELocSections.general, "UI_BTN_Ok" );
            lMessageConfig[ 4 ] = true;

            Manager.CDCore.BroadcastCommand( CDDispatchId.SCREEN_OPEN, EScreen.PopupPreview, ( object ) lMessageConfig );
        }
        else
        {
            //Not agent, checking if it's something else (item)
            TItem lTemplate = TemplateConfig.GetItem(aItemRewardData.m_ItemLot.TemplateId.Id);

            if (lTemplate != null)
            {
                //Check category of this reward
                if (lTemplate.Category == EItemCategory.Lootbox)
                {
                    //Reopen lootbox, see what's inside
                    LootBoxScreen.SScreenConfig config;
                    // The cast relies on CreateItemReward having stored the lootbox's loot list as
                    // this entry's reward.
                    config.m_LootResults = (List<TLootBox.LootResult>)aItemRewardData.m_Reward;
                    config.m_ScreenToGoWhenClosed = EScreen.BlackMarketScreen;
                    config.m_LootBoxTemplate = (TLootBox)TemplateConfig.GetItem(aItemRewardData.m_ItemLot.TemplateId.Id);

                    Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.LootBoxScreen, config);
                }
                else
                {
                    //Its an item reward

                    //Item Text Type
                    object[] lMessageConfig = new object[5];
                    lMessageConfig[0] = aItemRewardData.m_Reward;
                    lMessageConfig[1] = aItemRewardData.m_ItemLot.Quantity;

                    string lItemTitle = string.Empty;

                    //Check sub category
                    if (lTemplate.Category == EItemCategory.Shuttle)
                    {
                        lItemTitle = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general, "UI_POPUP_NewShuttle_Title");
                    }
                    else if (lTemplate.Category == EItemCategory.Blueprint)
                    {
                        lItemTitle = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general, "UI_POPUP_NewBlueprint_Title");
                    }
                    else
                    {
                        lItemTitle = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general, "UI_POPUP_NewItem_Title");
                    }

                    // The localized title takes a {0} placeholder. It receives " " plus the
                    // quantity text when above 1, or an empty string otherwise.
                    string lTempTitle = string.Empty;
                    //Quantity of item > 1
                    if (aItemRewardData.m_ItemLot.Quantity > 1)
                    {
                        string lQuantity = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general, "UI_PREFAB_ItemCard_Quantity");
                        string lFormattedQuantityText = string.Format(lQuantity, aItemRewardData.m_ItemLot.Quantity);

                        lTempTitle = string.Format(lItemTitle, " " + lFormattedQuantityText);
                    }
                    else
                    {
                        lTempTitle = string.Format(lItemTitle, string.Empty);
                    }

                    lMessageConfig[2] = lTempTitle;
                    lMessageConfig[3] = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general, "UI_BTN_Ok");
                    lMessageConfig[4] = true;

                    Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.PopupPreview, (object)lMessageConfig);
                }
            }
        }
    }
}
