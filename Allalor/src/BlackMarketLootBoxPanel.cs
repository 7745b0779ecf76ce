/*
 * Lootbox card that opens a preview popup for its transaction when clicked. On purchase it rolls
 * the loot at once and hands the results to the loot box screen, which returns to the black market
 * when closed.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlackMarketLootBoxPanel : BlackMarketNormalPanel
{

    public override void OnClickPanel()
    {
        base.OnClickPanel();

        PopupLootBoxPreview.SScreenConfig config;
        config = new PopupLootBoxPreview.SScreenConfig();
        config.Transaction = (TTransactionNormal)m_Transaction;

        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.PopupLootBoxPreview, config);
    }

    public override void OnClickBtnPurchase()
    {
        TLootBox lootBox = TemplateConfig.GetLootBox(m_Transaction.RewardItem.TemplateId.Id);
        // The loot is rolled here, before the screen opens, using the lootbox's own reward
        // quantity, and the transaction id goes into the reason text.
        List<TLootBox.LootResult> rewardResult = lootBox.CreateLoot(lootBox.m_RewardQuantity, "BlackMarket Screen", string.Format("{0}: Loot box buy", m_Transaction.Id));

        LootBoxScreen.SScreenConfig screenConfig;
        screenConfig.m_ScreenToGoWhenClosed = EScreen.BlackMarketScreen;
        screenConfig.m_LootBoxTemplate = lootBox;
        screenConfig.m_LootResults = rewardResult;
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.LootBoxScreen, screenConfig);
    }

}
