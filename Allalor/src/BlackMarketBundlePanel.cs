/*
 * Shows a featured bundle card, using the base class for price and purchase setup. It adds one
 * icon and one description row for each item lot of the bundle found by the reward's template id,
 * with separators between rows. The show button asks the market screen to open the bundle's tab
 * and page. Buying opens the agent hire screen with the first cost lot as the reroll price.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Bundles ask for a particular category of content, and can have custom single or multiple reward items.
/// </summary>
public class BlackMarketBundlePanel : BlackMarketNormalPanel
{
    /// <summary>
    /// Animator parameter for the purchase button quantity state, held at EButtonQty.One on Setup
    /// and on every enable.
    /// </summary>
    private static readonly string ANIMATOR_BTN_QUANTITY = "ButtonQty";
    public enum EButtonQty
    {
        One = 0,
        Two
    }

    [Header("Bundle")]
    [SerializeField] private Button m_ShowMeButton = null;
    [SerializeField] private ButtonItemLootBox m_ItemIconPrefab = null;
    [SerializeField] private RectTransform[] m_IconContainers = null;
    [SerializeField] private BlackMarketBundleItemDesc m_ItemDescPrefab = null;
    [SerializeField] private GameObject m_DescSeparatorPrefab = null;
    [SerializeField] RectTransform m_DescriptionContainer = null;
    private TBundle m_Bundle = null;

    public override void Setup(TTransaction aTransaction)
    {
        base.Setup(aTransaction);
        SetAnimatorState(ANIMATOR_BTN_QUANTITY, (int)EButtonQty.One);
        m_ShowMeButton.onClick.AddListener(OnShowButtonClick);
        // If no bundle matches the template id, m_Bundle stays null and no icons or rows are made.
        TBundle bundle = TemplateConfig.GetBundle(aTransaction.RewardItem.TemplateId.Id);
        if (bundle != null)
        {
            m_Bundle = bundle;
            for (int itemIndex = 0; itemIndex < bundle.Items.Count; itemIndex++)
            {
                DisplayTemplateItemLot(itemIndex, bundle.Items[itemIndex]);
                // A separator follows every row except the last, so three lots give three rows and
                // two separators.
                if (itemIndex < bundle.Items.Count - 1)
                {
                    AddSeparator();
                }
            }
        }
    }

    private void DisplayTemplateItemLot(int aSlotIndex, TemplateItemLot aItemLot)
    {
        ButtonItemLootBox iconBox = Instantiate(m_ItemIconPrefab);
        // Lot i goes into icon container i, so m_IconContainers needs at least as many entries as
        // the bundle has lots, or the indexing throws.
        iconBox.transform.SetParent(m_IconContainers[aSlotIndex], false);

        BlackMarketBundleItemDesc bundleDesc = Instantiate(m_ItemDescPrefab);
        bundleDesc.transform.SetParent(m_DescriptionContainer, false);

        // An agent tier match is tried first. If the id is neither an agent tier nor an item, the
        // instantiated icon and row are left without setup.
        if (TemplateConfig.GetAgentTier(aItemLot.TemplateId.Id, out TAgentTier agentTier))
        {
            iconBox.Setup(agentTier);
            bundleDesc.Setup(agentTier, (int)aItemLot.Quantity);
        }
        else
        {
            TItem item = TemplateConfig.GetItem(aItemLot.TemplateId.Id);
            if (item != null)
            {
                iconBox.Setup(item, (int)aItemLot.Quantity);
                bundleDesc.Setup(item, (int)aItemLot.Quantity);
            }
        }
    }

    private void AddSeparator()
    {
        GameObject go = GameObject.Instantiate(m_DescSeparatorPrefab);
        go.transform.SetParent(m_DescriptionContainer, false);
    }

    private void OnShowButtonClick()
    {
        // The tab is selected before the page so the page command lands on the bundle tab; without
        // a bundle only the tab changes.
        Manager.CDCore.BroadcastCommand(CDDispatchId.BLACKMARKET_SELECT_TAB, BlackMarketScreen.ETabType.Bundle);
        if(m_Bundle != null)
        {
            Manager.CDCore.BroadcastCommand(CDDispatchId.BLACKMARKET_SELECT_PAGE, BlackMarketScreen.ETabType.Bundle, m_Bundle);
        }
    }

    public override void OnClickBtnPurchase()
    {
        SelectAgentHireScreen.SScreenConfig config;
        config.m_ScreenToGoWhenClosed = EScreen.BlackMarketScreen;
        config.m_RollMethod = ERollRarityMethod.BlackMarket;
        // m_ItemList was filled by the base Setup, so element 0 is the cost lot after any
        // discount.
        config.m_RerollPrice = m_ItemList[0];
        // The background screen is opened before the hire screen, which is configured to return to
        // the black market when closed.
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.BackgroundScreen);
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.SelectAgentHire, config);
    }

    protected override void OnEnable()
    {
        SetAnimatorState(ANIMATOR_BTN_QUANTITY, (int)EButtonQty.One);
        base.OnEnable();
    }
}
