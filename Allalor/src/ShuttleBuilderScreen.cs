/*
 * Shows one buildable shuttle recipe at a time and lets the player start building it, or, in
 * cancel mode, shows the recipe of a build already running. Setup reads the call arguments and
 * picks the recipe, then instantiates the energy panel and calls Refresh. Refresh pushes the
 * recipe's template data into every widget: requirement icons, energy, power, crew, name, part
 * slots, image and stats. The arrows step m_CurrentShownIndex through m_Productions and refresh
 * again, and UpdateArrowButtons keeps that index inside the array. Confirming a build queues a
 * timed ShipBuildAction through the dispatcher and returns to the hangar screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using allalor.common.patterns;
using allalor.localization.driver;

public class ShuttleBuilderScreen : BaseScreen
{
    [SerializeField] private TextMeshProUGUI m_ShuttleName;
    [SerializeField] private TextMeshProUGUI m_ShuttleType;
    [SerializeField] private TextMeshProUGUI m_ShuttlePower;
    [SerializeField] private TransactionButton m_BuildButton;
    [SerializeField] private TextMeshProUGUI m_CrewCount;
    [SerializeField] private ShuttleEnergyPanel m_ShuttleEnergyPanelPrefab;
    [SerializeField] private Transform m_ShuttleEnergyPanelContainer;
    [SerializeField] private Transform m_PanelResourcesContainer;
    [SerializeField] private StatsDisplayer m_StatsDisplayer;
    [SerializeField] private Transform m_ShuttlePartsContainer;
    [SerializeField] private GameObject m_EquipItemStrokePrefab;
    [SerializeField] private PanelEquipItem m_EquipItemPrefab;
    [SerializeField] private RawImage m_ShuttleImage;
    [SerializeField] private Button m_RightArrowButton;
    [SerializeField] private Button m_LeftArrowButton;
    /// <summary>
    /// Production ids looked up with TemplateConfig.GetProduction; m_CurrentShownIndex indexes into
    /// this array.
    /// </summary>
    [SerializeField] private String[] m_Productions; 
    private List<PanelResourceContent> m_PanelResourceContents = new List<PanelResourceContent>();
    private List<ShuttlePartPanel> m_ShuttlePartPanels = new List<ShuttlePartPanel>();
    /// <summary>
    /// Number of pooled requirement icons created on the first RefreshItemSlots; recipe inputs
    /// beyond this many non-currency lots are not shown.
    /// </summary>
    private readonly int m_NumberOfRequirementsShown = 6;
    private int m_CurrentShownIndex = 0;
    private TRecipe m_CurrentRecipeTemplate;
    private ShipBuildAction m_ShipProduction;
    /// <summary>
    /// True when the screen was opened for a build already running; then the arrows stay disabled
    /// and the build button is never set up.
    /// </summary>
    private bool m_CancelPanelActive;
    private ShuttleEnergyPanel m_ShuttleEnergyPanel;
    /// <summary>
    /// The argument array received by Setup, kept so OpenShuttle3DScreen can pass it on unchanged.
    /// </summary>
    private object[] m_CallingArgs;

    public override void Setup(object aInfo)
    {
        base.Setup(aInfo);

        // aInfo must be an object array whose first element is the cancel-mode flag; in cancel
        // mode the second element is the running ShipBuildAction, whose recipe is shown instead of
        // one from m_Productions.
        m_CallingArgs = aInfo as object[];
        m_CancelPanelActive = (bool)m_CallingArgs[0];
        
        if (m_CancelPanelActive)
        {
            m_ShipProduction = m_CallingArgs[1] as ShipBuildAction;
            m_CurrentRecipeTemplate = m_ShipProduction.ProdRecipeConfig;
        }
        else
        {
            m_CurrentRecipeTemplate =
                GetTRecipe(m_CurrentShownIndex);    
        }

        // The arrows are disabled before Refresh, which skips UpdateArrowButtons in cancel mode,
        // so they stay off.
        ActivatePanels(m_CancelPanelActive);
        
        m_RightArrowButton.onClick.AddListener(OnRightArrowClicked);
        m_LeftArrowButton.onClick.AddListener(OnLeftArrowClicked);
        // The energy panel must exist before Refresh, since RefreshEnergy calls Setup on it.
        CreateDisplay();
        Refresh();
    }

    private void ActivatePanels(bool aCancelPanelActive)
    {
        if (aCancelPanelActive)
        {
            m_LeftArrowButton.interactable = false;
            m_RightArrowButton.interactable = false;
        }
    }

    public void OnBackButtonClicked()
    {
        if (GlobalCooldown.IsOnCooldown(0.2f))
        {
            return;
        }
        
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CHANGE_CURRENT
            , new object[] { EScreen.HangarScreen});
    }

    public void OnLeftArrowClicked()
    {
        if (GlobalCooldown.IsOnCooldown(0.2f))
        {
            return;
        }
        
        // No bounds check here: UpdateArrowButtons makes this button non-interactable once the
        // index reaches 0.
        m_CurrentShownIndex--;
        m_CurrentRecipeTemplate = GetTRecipe(m_CurrentShownIndex);
        Refresh();
    }

    public void OnRightArrowClicked()
    {
        if (GlobalCooldown.IsOnCooldown(0.2f))
        {
            return;
        }
        
        // No bounds check here: UpdateArrowButtons makes this button non-interactable at the last
        // index of m_Productions.
        m_CurrentShownIndex++;
        m_CurrentRecipeTemplate = GetTRecipe(m_CurrentShownIndex);
        Refresh();
    }

    private void CreateDisplay()
    {
        m_ShuttleEnergyPanel = Instantiate(m_ShuttleEnergyPanelPrefab, m_ShuttleEnergyPanelContainer
                , false);
    }

    private TRecipe GetTRecipe(int aIndex)
    {
        TProduction production = TemplateConfig.GetProduction(m_Productions[aIndex]);
        return production.GetRecipe();
    }

    private void Refresh()
    {
        // With no productions configured, logs and returns before touching any widget.
        if (m_Productions.Length == 0)
        {
            Debug.LogError("No shuttle buildable");
            return;
        }

        if (!m_CancelPanelActive)
        {
            RefreshBuildButton();    
        }
        
        RefreshItemSlots();
        RefreshEnergy();
        RefreshPower();
        RefreshCrew();
        RefreshNameType();
        RefreshShuttlePartSlots();
        RefreshImage();
        m_StatsDisplayer.Setup(TemplateConfig.GetShuttle(m_CurrentRecipeTemplate.Out.TemplateId.Id), false);
        if (!m_CancelPanelActive)
        {
            UpdateArrowButtons();
        }
    }

    private void RefreshImage()
    {
        TRecipe recipe = m_CurrentRecipeTemplate;
        TShuttle shuttle = (TShuttle)recipe.GetTItemOut();
        m_ShuttleImage.texture = AssetDictionaryUtil.GetBigTexture(shuttle.AssetDictKey); 
    }

    private void RefreshNameType()
    {
        TShuttle shuttle = TemplateConfig.GetShuttle(m_CurrentRecipeTemplate.Out.TemplateId.Id);
        m_ShuttleName.text = LocalizationDriverExtension.GetString(Singleton<LocalizationDriver>.Instance, ELocSections.content, shuttle.Name);
        m_ShuttleType.text = shuttle.ShuttleTypeLoc;
    }

    public void RefreshEnergy()
    {
        TShuttle tShuttle = TemplateConfig.GetShuttle(m_CurrentRecipeTemplate.Out.TemplateId.Id);
        // A Shuttle instance is built from the template through Manager.Inventory.Create so the
        // panel can show its energy.
        m_ShuttleEnergyPanel.Setup(Manager.Inventory.Create(tShuttle) as Shuttle, true);
        m_ShuttleEnergyPanel.SetEnergyTxt(ShuttleEnergyPanel.EEnergyTxt.EnergyTxt);
    }

    private void RefreshItemSlots()
    {
        // Fills the fixed set of requirement icons from the recipe inputs, skipping soft and hard
        // currency lots, which get no icon. On the first call the icons are taken from the pool
        // and parented once; later calls reuse them.
        List<TemplateItemLot> tInList = m_CurrentRecipeTemplate.In;
        int panelContentsCount = m_PanelResourceContents.Count; 
        if (panelContentsCount == 0)
        {
            for (int i = 0; i < m_NumberOfRequirementsShown; i++)
            {
                PanelResourceContent panelContent =
                    (PanelResourceContent)Manager.Pool.GetFromPool(PoolObjectId.InventoryIcon, true, true);
                panelContent.transform.SetParent(m_PanelResourcesContainer, false);
                m_PanelResourceContents.Add(panelContent);
            }

            panelContentsCount = m_PanelResourceContents.Count;
        }

        int j = 0;
        // i walks the icons and j walks the inputs; a currency lot decrements i, so the same icon
        // is tried with the next input. For inputs [SoftCurrency, ore x5, gem x2]: at i=0, j=0 the
        // lot is currency, so i comes back to 0. Ore then fills icon 0 and gem fills icon 1. Icons
        // 2 to 5 are set Empty once j passes the input count.
        for (int i = 0; i < panelContentsCount; i++)
        {
            if (j < tInList.Count)
            {
                if (TemplateConfig.GetItem(tInList[j].TemplateId.Id).Category == EItemCategory.SoftCurrency || 
                    TemplateConfig.GetItem(tInList[j].TemplateId.Id).Category == EItemCategory.HardCurrency)
                {
                    i--;
                }
                else
                {
                    var lot = tInList[j];
                    m_PanelResourceContents[i].Setup(TemplateConfig.GetItem(lot.TemplateId.Id), (int)lot.Quantity);
                }
            }
            else
            {
                m_PanelResourceContents[i].Setup(PanelResourceContent.EState.Empty, false);
            }

            j++;
        }
    }
    
    /// <summary>
    /// Grows m_ShuttlePartPanels to the shuttle's slot count and shows every slot as an empty,
    /// unselected basic item with its category sprite. Surplus panels are then trimmed from the
    /// end.
    /// </summary>
    private void RefreshShuttlePartSlots()
    {
        TShuttle tShuttle = TemplateConfig.GetShuttle(m_CurrentRecipeTemplate.Out.TemplateId.Id);

        for (int i = 0; i < tShuttle.Slots.Count; i++)
        {
            // Panels are created lazily and kept across refreshes, so switching to a shuttle with
            // more slots only instantiates the missing ones.
            if (m_ShuttlePartPanels.Count <= i)
            {
                // ShuttlePartPanel is a struct, so both fields are assigned before the copy is
                // added to the list.
                ShuttlePartPanel shuttlePartPanel;

                shuttlePartPanel.m_Items = Instantiate(m_EquipItemPrefab, m_ShuttlePartsContainer, false);

                shuttlePartPanel.m_ItemStroke =
                    Instantiate(m_EquipItemStrokePrefab, m_ShuttlePartsContainer, false);
                
                m_ShuttlePartPanels.Add(shuttlePartPanel);
            }

            ShuttlePartPanel shuttlePanelPart = m_ShuttlePartPanels[i];
            shuttlePanelPart.m_Items.Setup(PanelEquipItem.ESelection.Unselected, PanelEquipItem.EState.Empty
                    , ERarity.Basic, i, GetSprite(tShuttle.Slots[i].Category));
        }

        // Walks down from the end, destroying both objects of each surplus panel: with 4 panels
        // and 2 slots, entries 3 and then 2 are removed and the loop stops at i = 2.
        for (int i = m_ShuttlePartPanels.Count; i > tShuttle.Slots.Count; i--)
        {
            ShuttlePartPanel panelItem = m_ShuttlePartPanels[i - 1];
            Destroy(panelItem.m_Items.gameObject);
            Destroy(m_ShuttlePartPanels[i - 1].m_ItemStroke.gameObject);
            m_ShuttlePartPanels.Remove(m_ShuttlePartPanels[i - 1]);
        }
    }

    private Sprite GetSprite(EItemCategory aItemCategory)
    {
        return AssetDictionaryUtil.GetSprite(TemplateConfig.GetItemCategory(aItemCategory)
            .AssetDictKey);
    }

    private void RefreshPower()
    {
        TShuttle tShuttle = TemplateConfig.GetShuttle(m_CurrentRecipeTemplate.Out.TemplateId.Id);
        m_ShuttlePower.text = tShuttle.GetStatTotalValue(ECharacteristic.Power).m_Value.ToString();
    }

    private void RefreshCrew()
    {
        TShuttle tShuttle = TemplateConfig.GetShuttle(m_CurrentRecipeTemplate.Out.TemplateId.Id);
        int crewSize = (int)tShuttle.GetStatTotalValue(ECharacteristic.CrewSize).Total;
        m_CrewCount.text = crewSize.ToString();
    }

    private void RefreshBuildButton()
    {
        // The recipe inputs are handed to the button as the cost, and OnShipBuildClickValidated as
        // its callback.
        m_BuildButton.Setup("ShuttleBay Screen", "Craft shuttle", m_CurrentRecipeTemplate.In, OnShipBuildClickValidated);
    }
    
    private void OnShipBuildClickValidated()
    {
        // Combines the configured production with the current recipe and the Hangar production
        // type into a new TProduction. It then broadcasts the timed action, the start sound and
        // the return to the hangar, in that order.
        TProduction tProduction = new TProduction(TemplateConfig.GetProduction(m_Productions[m_CurrentShownIndex]), m_CurrentRecipeTemplate, EProductionType.Hangar);
        ShipBuildAction shipBuildAction = new ShipBuildAction(tProduction);

        Manager.CDCore.BroadcastCommand(CDDispatchId.TIMED_ACTION_ADD, new object[] {shipBuildAction});
        Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND
            , new object[] { SoundStringHolder.HANGAR_SHUTTLE_CONSTRUCTION_START});
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CHANGE_CURRENT
            , new object[] { EScreen.HangarScreen});
    }
    
    public void OpenShuttle3DScreen()
    {
        TShuttle tShuttle = TemplateConfig.GetShuttle(m_CurrentRecipeTemplate.Out.TemplateId.Id);
        // Arguments for the 3D screen: localized name, this screen's type, the original Setup
        // arguments and the shuttle template.
        object[] args = { 
            LocalizationDriverExtension.GetString(Singleton<LocalizationDriver>.Instance, ELocSections.content, tShuttle.Name)
            , ScreenType
            , m_CallingArgs
            , tShuttle};
        
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CHANGE_CURRENT
            , new object[] { EScreen.Shuttle3DScreen, args });
    }
    
    public override void OnReport(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.ITEM_ADD:
            case CDDispatchId.ITEM_REMOVE:
                // Inventory changes refresh only the requirement icons and are not forwarded to
                // the base class; cancel mode ignores them.
                if (!m_CancelPanelActive)
                {
                    RefreshItemSlots();   
                }
                break;
           
            default:
                base.OnReport(aCDDispatch);
                break;
        }
    }

    public override void OnCommand(CDDispatch aCDDispatch)
    {
        if (aCDDispatch.m_DispatchID == CDDispatchId.EXECUTE_BACK_BUTTON_CODE)
        {
            // The back-button command is handled here and still passed to the base class below.
            ManageSubMenuBackButtonAction(
                (EBackButtonHandle)aCDDispatch.m_Params[0]);
        }
        
        base.OnCommand(aCDDispatch);
    }

    private void ManageSubMenuBackButtonAction(EBackButtonHandle aBackButtonId)
    {
        if (aBackButtonId == EBackButtonHandle.ShuttleBuilderScreen)
        {
            OnBackButtonClicked();
        }
    }

    public void UpdateArrowButtons()
    {
        // With 3 productions, index 0 enables only the right arrow, index 2 only the left, and
        // index 1 both.
        m_RightArrowButton.interactable = m_CurrentShownIndex < m_Productions.Length - 1;
        m_LeftArrowButton.interactable = m_CurrentShownIndex > 0;
    }

    /// <summary>
    /// Pairs the equip item with its stroke object so both are created and destroyed together.
    /// </summary>
    private struct ShuttlePartPanel
    {
        public GameObject m_ItemStroke;
        public PanelEquipItem m_Items;
    }
}
