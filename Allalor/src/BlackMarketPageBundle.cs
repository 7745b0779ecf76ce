/*
 * A shop page where each displayed transaction lists the items of the bundle it rewards, and
 * buying it opens those rewards one after another. The page registers with the dispatcher in Awake
 * and unregisters in OnDestroy. Through the dispatcher it receives a command to jump to a specific
 * bundle and reports of closed screens. After a purchase, each close of the loot box screen, or of
 * the preview popup while no loot box screen is open, opens the next reward until the last one has
 * been opened.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlackMarketPageBundle : BlackMarketPage, ICDReportListener, ICDCommandListener
{
    [Header("Bundle")]
    [SerializeField] private BlackMarketBundleItemBig m_BundleItemBigPrefab;
    [SerializeField] private GameObject m_BundleItemBigPlusPrefab;
    [SerializeField] private RectTransform m_BundleItemsContainer;

    private TBundle m_Bundle;
    /// <summary>
    /// True only between a purchase and the opening of its last reward, so screen closes at other
    /// times are ignored. m_CurrentRewardIndex points into m_ItemRewards.
    /// </summary>
    private bool m_OpeningRewards;
    private int m_CurrentRewardIndex;
    
    private List<ItemRewardData> m_ItemRewards = new List<ItemRewardData>();
    
    public override void Awake()
    {
        base.Awake();
        Manager.CDCore.Register((ICDReportListener) this);
        Manager.CDCore.Register((ICDCommandListener) this);
    }

    protected override void Display(TTransaction aTransaction)
    {
        // The base call runs first so the price and texts are set before the item list is rebuilt.
        base.Display(aTransaction);
        ClearPage();
        m_Bundle = TemplateConfig.GetBundle(aTransaction.RewardItem.TemplateId.Id);
        if (m_Bundle != null)
        {
            // A plus separator goes between items: three items give item, plus, item, plus, item.
            for (int aI = 0; aI < m_Bundle.Items.Count; aI++)
            {
                DisplayTemplateItemLot(aI, m_Bundle.Items[aI]);
                if (aI < m_Bundle.Items.Count - 1)
                {
                    AddSeparator();
                }
            }
        }
    }

    private void ClearPage()
    {
        // Destroy takes effect at the end of the frame, so childCount does not shrink inside this
        // loop.
        for (int i = m_BundleItemsContainer.childCount - 1; i >= 0; --i)
        {
            GameObject child = m_BundleItemsContainer.GetChild(i).gameObject;
            Destroy(child);
        }
    }

    private void DisplayTemplateItemLot(int aSlotIndex, TemplateItemLot aItemLot)
    {
        BlackMarketBundleItemBig bundleItemBig = Instantiate(m_BundleItemBigPrefab);
        bundleItemBig.transform.SetParent(m_BundleItemsContainer, false);
        TAgentTier agentTier;
        // Agent tiers are checked first; only entries that are not agents are looked up as items.
        bool isAgent = TemplateConfig.GetAgentTier(aItemLot.TemplateId.Id, out agentTier);
            
        if (isAgent)
        {
            bundleItemBig.Setup(agentTier, (int)aItemLot.Quantity);
        }
        else
        {
            TItem item = TemplateConfig.GetItem(aItemLot.TemplateId.Id);
            if (item != null)
            {
                bundleItemBig.Setup(item, (int)aItemLot.Quantity);
            }
        }
    }

    private void AddSeparator()
    {
        GameObject bundlePlus = Instantiate(m_BundleItemBigPlusPrefab);
        bundlePlus.transform.SetParent(m_BundleItemsContainer, false);
    }

    public override void OnClickBtnPurchase()
    {
        m_OpeningRewards = true;
        m_CurrentRewardIndex = 0;
        // Rewards are created from the current transaction's bundle and the first one opens at
        // once; the rest wait for screen-close reports.
        m_Bundle = TemplateConfig.GetBundle(m_CurrentTransaction.RewardItem.TemplateId.Id);
        if (m_Bundle != null)
        {
            m_ItemRewards = m_Bundle.CreateRewards(m_CurrentTransaction, "BlackMarket Screen", string.Format("{0}: Bought a bundle", m_CurrentTransaction.Id));
            TBundle.OpenReward(m_ItemRewards[0]);
        }
    }

    private void OpenNextReward()
    {
        if (!m_OpeningRewards)
            return;
        
        // Assumes one reward per bundle item. With three items, the purchase opens reward 0, the
        // next two reports open rewards 1 and 2, and the third report ends the sequence.
        if (m_CurrentRewardIndex < m_Bundle.Items.Count-1)
        {
            m_CurrentRewardIndex++;
            TBundle.OpenReward(m_ItemRewards[m_CurrentRewardIndex]);
        }
        else
        {
            m_OpeningRewards = false;
        }
    }

    #region Dispatcher Methods

    public void OnCommand(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.BLACKMARKET_SELECT_PAGE:
            {
                // The parameters are the target tab and the bundle template. The first transaction
                // that rewards that template is displayed, and nothing changes if none matches.
                BlackMarketScreen.ETabType tab = (BlackMarketScreen.ETabType)aCDDispatch.m_Params[0];
                if (tab == BlackMarketScreen.ETabType.Bundle)
                {
                    TBase managedPremiumBundle = (TBase)aCDDispatch.m_Params[1]; 
                    for (int i = 0; i < m_Transactions.Count; i++)
                    {
                        TTransaction transaction = m_Transactions[i];
                        if (transaction.RewardItem.TemplateId.Id == managedPremiumBundle.TemplateId.Id)
                        {
                            Display(transaction);
                            break;
                        }
                    }
                }
                break;
            }
        }
    }

    public void OnReport(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.SCREEN_CLOSE:
                BaseScreen screen = (BaseScreen)aCDDispatch.m_Params[0];
                // && binds tighter than ||, so a loot box close always counts, while a preview
                // popup close counts only when no loot box screen is open.
                if (screen.ScreenType == EScreen.LootBoxScreen ||
                    screen.ScreenType == EScreen.PopupPreview && !Manager.Screen.IsScreenOpen(EScreen.LootBoxScreen))
                {
                    OpenNextReward();
                }
                break;
        }
    }

    #endregion //Dispatcher Methods
    
    public override void OnDestroy()
    {
        base.OnDestroy();
        // Skipped when the dispatcher is already gone.
        if (Manager.CDCore != null)
        {
            Manager.CDCore.Unregister((ICDCommandListener) this);
            Manager.CDCore.Unregister((ICDReportListener) this);
        }

    }
}
