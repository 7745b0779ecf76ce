/*
 * Runs the black market screen. On Setup it loads every enabled transaction, turns each into a
 * carousel card through the factory, and hands the transaction to the page of its category. It
 * then selects the starting tab by switching that tab's toggle on. OnBtnToggleChangeTab shows and
 * hides tab content, sets CurrentTab and updates the title. m_TabDatas is indexed both by ETabType
 * and by fixed numbers, so its entries must be ordered Featured, Currency, Agent, LootBox, Bundle.
 * While open, the screen keeps main UI and 3D rendering off until Close turns them back on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Spine.Unity;
using allalor.localization.driver;

public class BlackMarketScreen : BaseScreen
{
    /// <summary>
    /// Editor-set configuration for one tab: its toggle, the carousel or page it shows, optional
    /// sorting, its title key, and whether its toggle is visible.
    /// </summary>
    [Serializable]
    public struct TabData
    {
#region Editor

        [SerializeField]
        private string m_LocalizedName;
        [SerializeField]
        private ETabType m_Type;
        [SerializeField]
        private AllalorToggle m_Toggle;
        [SerializeField]
        private BlackMarketCarousel m_Carousel;
        [SerializeField]
        private bool m_SortCarousel;
        [SerializeField]
        private AbsCarouselSorter m_CarouselSorter;
        [SerializeField]
        private ESortType m_CarouselSortType;
        [SerializeField]
        private BlackMarketPage m_Page;
        [SerializeField]
        private string m_TitleLocId;
        [SerializeField]
        private bool m_IsShow;

#endregion //Editor

#region Properties

        public string LocalizedName { get { return m_LocalizedName; } }
        public ETabType Type { get { return m_Type; } }
        public AllalorToggle Toggle { get { return m_Toggle; } }
        public BlackMarketCarousel Carousel { get { return m_Carousel; } }
        public bool SortCarousel { get { return m_SortCarousel; } }
        public AbsCarouselSorter CarouselSorter { get { return m_CarouselSorter; } }
        public ESortType CarouselSortType { get { return m_CarouselSortType; } }
        public BlackMarketPage Page { get { return m_Page; } }
        public string TitleLocId { get { return m_TitleLocId; } }
        public bool IsShow { get { return m_IsShow; } }

#endregion //Properties
    }

    /// <summary>
    /// These values double as indices into m_TabDatas.
    /// </summary>
    public enum ETabType
    {
        Featured = 0,
        Currency = 1,
        Agent = 2,
        LootBox = 3,
        Bundle = 4
    }

    /// <summary>
    /// Passed boxed as the Setup argument to choose the first tab; without it the screen opens on
    /// Featured.
    /// </summary>
    public struct SScreenConfig
    {
        public ETabType m_FirstTab;
    }

    private static readonly string LOC_TITLE = "UI_SCREEN_BlackMarket_Title";
    private static readonly string LOC_IAP_WARNING = "UI_SCREEN_BlackMarket_IAPWarning_Generic";

    [Header("Factory")]
    [SerializeField] private FactoryBlackMarketPanel m_Factory;

    [Header("UI")]
    [SerializeField] private TextMeshProUGUI m_TitleText;
    [SerializeField] private GameObject m_PanelIAPWarning;
    [SerializeField] private TextMeshProUGUI m_WarningText;

    [SerializeField] private RawImage m_RawImgRaceBody;
    [SerializeField] private SkeletonGraphic m_SpineRaceBody;

    const string ASSET_DICT_KEY_CHARACTER = "NPC_JollyThePimp";
    
    [Header("Tabs")]
    [SerializeField] private TabData[] m_TabDatas;

    private ETabType m_CurrentTab;

    /// <summary>
    /// Setting the tab re-evaluates the IAP warning at once, without waiting for the next periodic
    /// check.
    /// </summary>
    public ETabType CurrentTab
    {
        get
        {
            return m_CurrentTab;
        }
    
        set 
        {
            m_CurrentTab = value;
            UpdateWarning();
        }
    }

    public override void Setup(object aInfo)
    {
        base.Setup(aInfo);
        
        Manager.CDCore.Register((ICDReportListener)this);
        LocalizationDriver.Instance.OnCultureChanged += OnCultureChange;
        
        // Pages receive their transactions here, so their navigation order follows the sort in
        // LoadAllTabs.
        LoadAllTabs();
        
        // The Featured title is set first; the toggle activation below replaces it if that toggle
        // turns on.
        UpdateTitle(ETabType.Featured);

        HideUnusedTabs();
        
        if (aInfo != null)
        {
            // A non-null argument must be an SScreenConfig, or the unboxing throws.
            InitiatePanelActivation(((SScreenConfig)aInfo).m_FirstTab);
        }
        else
        {
            InitiatePanelActivation(ETabType.Featured);
        }

        m_WarningText.text = LocalizationDriver.Instance.GetString(ELocSections.general, LOC_IAP_WARNING);
        // Called by name once immediately and then every second, so renaming UpdateWarning breaks
        // this without a compile error. The repeated check tracks changes in IAP availability
        // while the screen is open.
        InvokeRepeating("UpdateWarning", 0f, 1f);
        
        UpdateCharacter();
        
        Manager.CDCore.BroadcastCommand(CDDispatchId.ENABLE_MAIN_UI_RENDERING, false);
        Manager.CDCore.BroadcastCommand(CDDispatchId.ENABLE_3D_RENDERING, false);
    }

    /// <summary>
    /// Only switches the toggle on. The first tab of the requested type wins, and a type with no
    /// entry changes nothing.
    /// </summary>
    private void InitiatePanelActivation(ETabType aFirstTabType)
    {
        for (int i = 0; i < m_TabDatas.Length; ++i)
        {
            if (m_TabDatas[i].Type == aFirstTabType)
            {
                m_TabDatas[i].Toggle.isOn = true;
                return;
            }
        }
    }

    public override void Close()
    {
        base.Close();
        
        // Undoes the registration and rendering changes made in Setup; the culture handler is
        // removed in OnDestroy instead.
        Manager.CDCore.Unregister((ICDReportListener)this);
        Manager.CDCore.BroadcastCommand(CDDispatchId.ENABLE_MAIN_UI_RENDERING, true);
        Manager.CDCore.BroadcastCommand(CDDispatchId.ENABLE_3D_RENDERING, true);
    }

    public void BtnOnClose()
    {
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CLOSE, EScreen.BlackMarketScreen);
    }

    private void OnDestroy()
    {
        if (LocalizationDriver.Instance != null)
        {
            LocalizationDriver.Instance.OnCultureChanged -= OnCultureChange;
        }
    }

    #region Dispatcher Methods

    public override void OnCommand(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.EXECUTE_BACK_BUTTON_CODE:
                ManageSubMenuBackButtonAction((EBackButtonHandle)aCDDispatch.m_Params[0]);
                break;
            // The tab type comes as the first parameter and is applied by toggling, as at startup.
            case CDDispatchId.BLACKMARKET_SELECT_TAB:
                InitiatePanelActivation((ETabType)aCDDispatch.m_Params[0]);
                break;
            default:
                base.OnCommand(aCDDispatch);
                break;
        }
    }

    private void ManageSubMenuBackButtonAction(EBackButtonHandle aBackButtonId)
    {
        // Back presses meant for other screens are ignored.
        if (aBackButtonId == EBackButtonHandle.BlackMarketScreen)
        {
            BtnOnClose();
        }
    }

    #endregion //Dispatcher Methods

    private void OnCultureChange(LanguageAndCulture aPreviousLanguage, LanguageAndCulture aNewLanguage)
    {
        UpdateTitle(m_CurrentTab);
        UpdateWarning();
    }

    public void OnBtnToggleChangeTab(AllalorToggle aToogleBtn)
    {
        // If no entry owns the toggle, Array.Find returns a default TabData whose carousel and
        // page are null. The warning is then logged, and if the toggle is on the title falls back
        // to Featured.
        TabData tabData = Array.Find(m_TabDatas, aX => aX.Toggle == aToogleBtn);
        // Carousel tabs take precedence over page tabs. Either way the content follows the
        // toggle's on or off state, and CurrentTab becomes this tab.
        if (tabData.Carousel == null)
        {
            if (tabData.Page != null)
            {
                tabData.Page.gameObject.SetActive(aToogleBtn.isOn);
                CurrentTab = tabData.Type;
            }
            else
            {
                Debug.LogWarning("BlackMarketScreen :: ShowTab :: No carousel and no page found! Check the prefab link!");
            }
        }
        else
        {
            tabData.Carousel.gameObject.SetActive(aToogleBtn.isOn);
            // Sorting runs every time the toggle changes, whether it turned on or off.
            if (tabData.SortCarousel)
            {
                tabData.CarouselSorter.Sort(tabData.CarouselSortType);
            }
            CurrentTab = tabData.Type;
        }

        if (aToogleBtn.isOn)
        {
            UpdateTitle(tabData.Type);
        }
    }
    
    private void UpdateTitle(ETabType aTab)
    {
        // Indexes m_TabDatas by the tab's enum value and puts the tab's localized name into the
        // title format.
        string tabName = LocalizationDriver.Instance.GetString(ELocSections.general, m_TabDatas[(int)aTab].TitleLocId);
        string locString = LocalizationDriver.Instance.GetString(ELocSections.general, LOC_TITLE);
        m_TitleText.text = string.Format(locString, tabName);
    }

    private void UpdateWarning()
    {
        // The warning shows only on the Currency tab while in-app purchases are unavailable.
        bool showWarning = m_CurrentTab == ETabType.Currency && !Manager.IAP.IsAvailableForPurchase();
        m_PanelIAPWarning.SetActive(showWarning);
    }

    #region Setup

    private void UpdateCharacter()
    {
        // Animated art needs both the profile setting and skeleton data for the character key;
        // otherwise the static texture is shown.
        if (Manager.Profile.UseCharactersAnimated && AssetDictionaryUtil.GetSkeletonData(ASSET_DICT_KEY_CHARACTER))
        {
            m_SpineRaceBody.gameObject.SetActive(true);
            m_RawImgRaceBody.gameObject.SetActive(false);
            
            m_SpineRaceBody.skeletonDataAsset = AssetDictionaryUtil.GetSkeletonData(ASSET_DICT_KEY_CHARACTER);
            m_SpineRaceBody.material = AssetDictionaryUtil.GetMaterial(ASSET_DICT_KEY_CHARACTER);
            m_SpineRaceBody.Initialize(true);
        }
        else
        {
            m_SpineRaceBody.gameObject.SetActive(false);
            m_RawImgRaceBody.gameObject.SetActive(true);
            
            m_RawImgRaceBody.texture = AssetDictionaryUtil.GetBigTexture(ASSET_DICT_KEY_CHARACTER);
        }
    }

    private void LoadAllTabs()
    {
        // Sorting before creation fixes the order in which cards are added to carousels and
        // transactions are added to pages.
        List<TTransaction> allTransactions = TemplateConfig.GetAllTransactions();
        allTransactions.Sort(SortByReward);

        for (int i = 0; i < allTransactions.Count; i++)
        {
            if (IsTransactionEnabled(allTransactions[i]))
            {
                // Each enabled transaction gets a card if the factory produces one, and is offered
                // to its page whether or not a card exists.
                BlackMarketPanel blackMarketPanel = m_Factory.CreateCardFromTransaction(allTransactions[i]);
                if (blackMarketPanel)
                {
                    AddToCarousel(blackMarketPanel);
                }
                LoadPage(allTransactions[i]);
            }
        }
    }

    private bool IsTransactionEnabled(TTransaction aTransaction)
    {
        // A live-event-only transaction needs a running live event of the same type; after that,
        // the transaction's own flag decides.
        if (aTransaction.IsLiveEventOnly)
        {
            ELiveEventType eventType = aTransaction.EventType;
            if (Manager.LiveEvent.CurrentLiveEvent == null
                || Manager.LiveEvent.CurrentLiveEvent.Type != eventType)
            {
                return false;
            }
        }

        return aTransaction.IsEnabled;
    }

    private void LoadPage(TTransaction aTransaction)
    {
        // Unlisted categories fall back to index 0, the Featured tab's page, after the warning.
        int tabIndex = 0;
        switch (aTransaction.TransactionCategory)
        {
            case ETransactionCategory.Currency:
                tabIndex = 1;
                break;
            case ETransactionCategory.Agent:
                tabIndex = 2;
                break;
            case ETransactionCategory.LootBox:
                tabIndex = 3;
                break;
            case ETransactionCategory.Bundle:
                tabIndex = 4;
                break;
            default:
                Debug.LogWarning("BlackMarketScreen :: LoadPage :: Invalid Transaction Category!");
                break;
        }
        
        // A tab without a page skips the transaction.
        if (m_TabDatas[tabIndex].Page != null)
        {
            m_TabDatas[tabIndex].Page.Setup(aTransaction);
        }
    }

    private int SortByReward(TTransaction aTransactionA, TTransaction aTransactionB)
    {
        // Nulls sort first, and different categories follow ETransactionCategory order. Within one
        // category, in-app purchases come before normal transactions. IAPs then ascend by reward
        // quantity and normal ones by cost. For example, two currency IAPs rewarding 500 and 100
        // sort the 100 first.
        if (aTransactionA == null && aTransactionB == null)
        {
            return 0;
        }
        else if (aTransactionA == null)
        {
            return -1;
        }
        else if (aTransactionB == null)
        {
            return 1;
        }
        else
        {
            if (aTransactionA.TransactionCategory == aTransactionB.TransactionCategory)
            {
                if (aTransactionA is TTransactionIAP)
                {
                    if (aTransactionB is TTransactionIAP)
                    {
                        TTransactionIAP iapA = (TTransactionIAP)aTransactionA;
                        TTransactionIAP iapB = (TTransactionIAP)aTransactionB;
                        return iapA.RewardItem.Quantity.CompareTo(iapB.RewardItem.Quantity);
                    }
                    else
                    {
                        return -1;
                    }
                }
                else if (aTransactionB is TTransactionIAP)
                {
                    return 1;
                }
                else
                {
                    // A non-IAP transaction is assumed to be a TTransactionNormal; anything else
                    // throws.
                    TTransactionNormal normA = (TTransactionNormal) aTransactionA;
                    TTransactionNormal normB = (TTransactionNormal) aTransactionB;
                    return normA.Cost.Quantity.CompareTo(normB.Cost.Quantity);
                }
            }
            
            return aTransactionA.TransactionCategory.CompareTo(aTransactionB.TransactionCategory);
        }
    }
    
    private void HideUnusedTabs()
    {
        for (int i = 0; i < m_TabDatas.Length; ++i)
        {
            // Hides the toggles of tabs not marked for display; their content is still loaded.
            m_TabDatas[i].Toggle.gameObject.SetActive(m_TabDatas[i].IsShow);
        }
    }

    #endregion //Setup
    
    /// <summary>
    /// Uses the same fixed indices as LoadPage; any other category counts as unused.
    /// </summary>
    private bool IsTabIsUsed (ETransactionCategory aCategory)
    {
        switch (aCategory)
        {
            case ETransactionCategory.Currency:
                return m_TabDatas[1].IsShow;
            case ETransactionCategory.Agent:
                return m_TabDatas[2].IsShow;
            case ETransactionCategory.LootBox:
                return m_TabDatas[3].IsShow;
            case ETransactionCategory.Bundle:
                return m_TabDatas[4].IsShow;
            default:
                Debug.LogWarning("BlackMarketScreen :: IsTabIsUsed :: Invalid Transaction Category!");
                return false;
        }
    }

    private void AddToCarousel(BlackMarketPanel aPanel)
    {
        // A featured non-bundle card gets a second card in the Featured carousel when its own tab
        // is shown; the original still goes to its category carousel below.
        if (aPanel.Transaction.IsFeatured
            && aPanel.Transaction.TransactionCategory != ETransactionCategory.Bundle
            && IsTabIsUsed(aPanel.Transaction.TransactionCategory))
        {
            BlackMarketPanel clone = m_Factory.CreateCardFromTransaction(aPanel.Transaction);
            m_TabDatas[0].Carousel.AddElement(clone, false, -1);
        }
        
        switch (aPanel.Transaction.TransactionCategory)
        {
            case ETransactionCategory.Currency:
                m_TabDatas[1].Carousel.AddElement(aPanel, false, -1);
                break;
            case ETransactionCategory.Agent:
                // Agent cards are destroyed; agent transactions reach the Agent tab only through
                // its page in LoadPage.
                Destroy (aPanel.gameObject);
                break;
            case ETransactionCategory.LootBox:
                m_TabDatas[3].Carousel.AddElement(aPanel, false, -1);
                break;
            case ETransactionCategory.Bundle:
                // Bundle cards have no category carousel. A featured bundle whose tab is shown
                // moves the original card into Featured; any other bundle card is not added to a
                // carousel.
                if (aPanel.Transaction.IsFeatured && IsTabIsUsed(aPanel.Transaction.TransactionCategory))
                {
                    m_TabDatas[0].Carousel.AddElement(aPanel, false, -1);
                }
                break;
            default:
                Debug.LogWarning("BlackMarketScreen :: AddToCarousel :: Invalid Transaction Category!");
                break;
        }
    }
}
