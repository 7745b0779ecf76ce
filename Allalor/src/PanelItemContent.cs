/*
 * Drives an item card in a carousel from a PanelItemData record. Callers build the record with
 * CreateItemData or Setup(...). The parameterless Setup then fills texts, sprites and stats from
 * the held item, and pushes State, Rarity, CardType, ItemType, New and the factory flag into the
 * panel animator as integers. Setup runs again on Refresh, on Show and on each culture change, so
 * the display follows the data. Button clicks are passed on through the public ItemPanelEvent
 * fields, or for dismantling become a popup broadcast on the CDCore dispatcher, which also
 * delivers back-button commands to OnCommand.
 */
using allalor.localization.driver;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Control the ItemCard's visual.
/// Basically, this widget also contains the MVC architecture, because his data is used to synchronize the widget (the View). 
/// </summary>
public class PanelItemContent : CarouselElementGeneric<PanelItemData>, ICDCommandListener
{
    /// <summary>
    /// Each value reaches the animator "State" parameter as its integer, from Normal 0 to Empty 4,
    /// so reordering changes which animator state is shown.
    /// </summary>
    public enum EState
    {
        Normal,
        Selected,
        Dismantle,
        Equipped,
        Empty
    }

    /// <summary>
    /// Cast to int for the animator "CardType" parameter, from Item 0 to Temporary 6, so the order
    /// matters to the animator.
    /// </summary>
    public enum ECardType
    {
        Item,
        Blueprint,
        ConsumableBlueprint,
        Expiring,
        Permanent,
        Schematic,
        Temporary
    }

    /// <summary>
    /// Cast to int for the animator "ItemType" parameter, from AgentEquipment 0 to Consumable 4.
    /// </summary>
    public enum EItemType
    {
        AgentEquipment,
        ShuttlePart,
        AgentShuttle,
        Cards,
        Consumable
    }

    /// <summary>
    /// Sent to the animator "New" parameter as NotNew 0 and New 1.
    /// </summary>
    public enum ENew
    {
        NotNew = 0,
        New
    }

    [SerializeField] private TextMeshProUGUI m_NameText;
    [SerializeField] private TextMeshProUGUI m_PowerText;
    [SerializeField] private TextMeshProUGUI m_QtyText;
    [SerializeField] private Image m_Image;
    [SerializeField] private Image m_ImgCategory;
    [SerializeField] private StatsDisplayer m_StatsDisplayer;
    [SerializeField] private Animator m_PanelAnimator;
    [SerializeField] private Button m_PanelButton;

    [Header("Boutons")]
    [SerializeField] private Button m_EquipButton;
    [SerializeField] private Button m_UnequipButton;
    [SerializeField] private Button m_DismantleButton;
    [SerializeField] private Button m_DismantleConfirmButton;
    [SerializeField] private Button m_DismantleCancelButton;
    [SerializeField] private Button m_OpenFactoryButton;

    /// <summary>
    /// Raised with this panel as the argument when the matching button is clicked; listeners decide
    /// what equipping, unequipping or opening the factory does.
    /// </summary>
    public ItemPanelEvent OnEquipClick = new ItemPanelEvent();
    public ItemPanelEvent OnUnequipClick = new ItemPanelEvent();
    public ItemPanelEvent OnOpenFactoryClick = new ItemPanelEvent();

    #region Data

    /// <summary>
    /// These accessors read and write Data directly, so Data must be set. Unlike SetState and the
    /// other setters below, they do not touch the animator, so a value written here shows only
    /// after the next Setup.
    /// </summary>
    public EState State
    {
        get { return Data.State; }
        set { Data.State = value; }
    }

    public ERarity Rarity
    {
        get { return Data.Rarity; }
        set { Data.Rarity = value; }
    }

    public ECardType CardType
    {
        get { return Data.CardType; }
        set { Data.CardType = value; }
    }

    public EItemType ItemType
    {
        get { return Data.ItemType; }
        set { Data.ItemType = value; }
    }

    public ENew New
    {
        get { return Data.New; }
        set { Data.New = value; }
    }

    public BaseItem Item
    {
        get { return Data.Item; }
        set { Data.Item = value; }
    }

    #endregion Data

    public Button PanelButton
    {
        get { return m_PanelButton; }
    }

    public TextMeshProUGUI PowerText
    {
        get { return m_PowerText; }
    }

    /// <summary>
    /// Wires each card button to its handler, then registers with the CDCore dispatcher so
    /// OnCommand receives broadcast back-button commands; OnDestroy undoes the registration.
    /// </summary>
    private void Awake()
    {
        m_EquipButton.onClick.AddListener(OnEquipButtonClicked);
        m_UnequipButton.onClick.AddListener(OnUnequipButtonClicked);
        m_DismantleButton.onClick.AddListener(OnDismantleButtonClicked);
        m_DismantleConfirmButton.onClick.AddListener(OnDismantleConfirmButtonClicked);
        m_DismantleCancelButton.onClick.AddListener(OnDismantleCancelButtonClicked);
        m_OpenFactoryButton.onClick.AddListener(OnOpenFactoryButtonClicked);
        RegisterToDispatcher();
    }

    public override string GetElementId()
    {
        // Returns an empty string when no data or no item is held, as for an empty card.
        return Data != null && Item != null ? Item.Id : string.Empty;
    }

    #region Events

    private void RegisterToDispatcher()
    {
        Manager.CDCore.Register(this);
    }

    private void UnregisterFromDispatcher()
    {
        // Skips unregistering when the dispatcher no longer exists, as can happen during teardown.
        if (Manager.CDCore)
        {
            Manager.CDCore.Unregister(this);
        }
    }

    #endregion Events

    #region Display

    public override void Refresh()
    {
        base.Refresh();
        Setup();
    }

    /// <summary>
    /// Builds a new data record without touching the view. New is taken from the item's own data
    /// and is NotNew for a null item.
    /// </summary>
    public static PanelItemData CreateItemData(BaseItem aItem, int aAmount,
        EState aState, ECardType aCardType, EItemType aItemType, bool aDisplayFactoryButton = true)
    {
        PanelItemData panelData = new PanelItemData();
        panelData.Item = aItem;
        panelData.State = aState;
        panelData.CardType = aCardType;
        panelData.Amount = 1;
        panelData.ItemType = aItemType;
        panelData.New = aItem == null ? ENew.NotNew : (aItem.GetData().IsNew ? ENew.New : ENew.NotNew);
        panelData.DisplayFactoryButton = aDisplayFactoryButton;
        return panelData;
    }

    /// <summary>
    /// Replaces the card's data with a newly built record and redraws it at once.
    /// </summary>
    public void Setup(BaseItem aItem, int aAmount,
        EState aState, ECardType aCardType, EItemType aItemType, bool aDisplayFactoryButton = true)
    {
        PanelItemData panelData = CreateItemData(aItem, aAmount, aState, aCardType, aItemType, aDisplayFactoryButton);
        SetData(panelData);
        Setup();
    }

    /// <summary>
    /// Does nothing until data exists. The name and image come first through RefreshContent, then
    /// the type-specific power, stats, category icon and quantity, and last every animator
    /// parameter is pushed from the data.
    /// </summary>
    public void Setup()
    {
        if (Data != null)
        {
            RefreshContent();
            // Removing the handler before adding it keeps exactly one subscription, however many
            // times Setup runs.
            LocalizationDriver.Instance.OnCultureChanged -= OnCultureChange;
            LocalizationDriver.Instance.OnCultureChanged += OnCultureChange;
            // Equipable items show their total base power and full stats, and the quantity text is
            // hidden for them.
            if (Item is CharacteristicContainerEquipable)
            {
                CharacteristicContainerEquipable containerEquipable = (CharacteristicContainerEquipable) Item;
                m_PowerText.text = containerEquipable.GetTotalBaseStat(ECharacteristic.Power).Total.ToString();
                m_StatsDisplayer.Setup(containerEquipable.GetData<DCharacteristic>(), false);
                m_ImgCategory.sprite =
                    AssetDictionaryUtil.GetSprite(
                        TemplateConfig.GetItemCategory(Item.Category).AssetDictKey);
                m_QtyText.gameObject.SetActive(false);
            }
            else if (Item is Blueprint)
            {
                // A blueprint describes the item its recipe produces, so its stats, power and
                // category icon all come from that output template.
                DBlueprint d_blueprint = (Item as Blueprint).GetData<DBlueprint>();
                TCharacteristic item = d_blueprint.GetRecipe().GetTItemOut() as TCharacteristic;
                m_StatsDisplayer.Setup(item, true);
                m_PowerText.text = item.GetBaseStatValue(ECharacteristic.Power).m_Value.ToString();
                m_ImgCategory.sprite =
                    AssetDictionaryUtil.GetSprite(
                        TemplateConfig.GetItemCategory((item).Category).AssetDictKey);
                // Permanent blueprints hide the quantity. Other blueprints read their stack count
                // from the inventory into Data.Amount, so a count of 3 shows "x3".
                if (d_blueprint.IsPermanent)
                {
                    m_QtyText.gameObject.SetActive(false);
                }
                else
                {
                    m_QtyText.gameObject.SetActive(true);
                    Data.Amount = Manager.Inventory.GetItemQuantityById(Item.Id, true);
                    m_QtyText.text = "x" + Data.Amount;
                }
            }

            SetState(State);
            // Rarity and New are read again from the item's data instead of the stored values,
            // falling back to Basic and NotNew for an empty card.
            SetRarity(Item == null ? ERarity.Basic : Item.GetData().Rarity);
            SetCardType(CardType);
            SetItemType(ItemType);
            SetNew(Item == null ? ENew.NotNew : (Item.GetData().IsNew ? ENew.New : ENew.NotNew));
            SetFactoryButton(Data.DisplayFactoryButton);
        }
    }

    public void SetQuantityVisible(bool aVisible)
    {
        m_QtyText.gameObject.SetActive(aVisible);
    }

    public void SetImgCategory(Sprite aSprite)
    {
        m_ImgCategory.sprite = aSprite;
    }

    /// <summary>
    /// Loads the sprite and the localized name for a held item, using the blueprint art of the
    /// recipe output for a blueprint card. With no item, it shows placeholder name and power texts
    /// and clears the stats.
    /// </summary>
    public void RefreshContent()
    {
        if (Item != null)
        {
            if (Item is Blueprint)
            {
                m_Image.sprite =
                    AssetDictionaryUtil.GetBlueprintCard(
                        Item.GetData<DBlueprint>().GetRecipe().GetTItemOut().AssetDictKey);
            }
            else
            {
                m_Image.sprite = AssetDictionaryUtil.GetCardSprite(Item.GetData().AssetDictKey);
            }

            m_NameText.text = LocalizationDriver.Instance.GetString(ELocSections.content.ToString(),
                Item.GetData().Name);
        }
        else
        {
            m_NameText.text = LocalizationDriver.Instance.GetString(ELocSections.general.ToString(), "UI_PREFAB_ItemCard_EmptyName");
            m_PowerText.text = LocalizationDriver.Instance.GetString(ELocSections.general.ToString(),
                "UI_PREFAB_PowerEfficiency_UnrevealedPower");
            m_StatsDisplayer.Clear();
        }
    }

    /// <summary>
    /// Runs Show again, and so Setup, when a visible card is re-enabled, which puts the data back
    /// onto the texts and the animator.
    /// </summary>
    private void OnEnable()
    {
        if (IsVisible)
        {
            Show();
        }
    }

    protected override void Show()
    {
        base.Show();
        Setup();
    }

    /// <summary>
    /// Stores the flag and maps it to the animator "Factory" parameter: a hidden factory button
    /// gives 1, a shown one gives -1.
    /// </summary>
    public void SetFactoryButton(bool aDisplayFactoryButton)
    {
        Data.DisplayFactoryButton = aDisplayFactoryButton;
        SetAnimatorInteger("Factory", !aDisplayFactoryButton ? 1 : -1);
    }

    public void SetState(EState aState)
    {
        // Ignored when no data is held; the other setters write to Data without this check.
        if (Data != null)
        {
            Data.State = aState;
            SetAnimatorInteger("State", (int) aState);
        }
    }

    public void SetRarity(ERarity aRarity)
    {
        Data.Rarity = aRarity;
        SetAnimatorInteger("Rarity", (int) aRarity);
    }

    public void SetCardType(ECardType aCardType)
    {
        Data.CardType = aCardType;
        SetAnimatorInteger("CardType", (int) aCardType);
    }

    public void SetItemType(EItemType aItemType)
    {
        Data.ItemType = aItemType;
        SetAnimatorInteger("ItemType", (int) aItemType);
    }

    public void SetNew(ENew aNew)
    {
        Data.New = aNew;
        SetAnimatorInteger("New", (int) aNew);
    }

    /// <summary>
    /// Forwards the value only when m_Animator reports it is initialized. Otherwise the value stays
    /// in Data and is sent on the next Setup.
    /// </summary>
    private void SetAnimatorInteger(string aId, int aValue)
    {
        if (m_Animator.isInitialized)
        {
            m_PanelAnimator.SetInteger(aId, aValue);
        }
    }

    /// <summary>
    /// Redraws the whole card when it holds an item; otherwise only the placeholder name and power
    /// texts are localized again.
    /// </summary>
    private void OnCultureChange(LanguageAndCulture aPreviousLanguage, LanguageAndCulture aNewLanguage)
    {
        if (Data != null && Item != null)
        {
            Setup();
            return;
        }
        m_NameText.text = LocalizationDriver.Instance.GetString(ELocSections.general.ToString(), "UI_PREFAB_ItemCard_EmptyName");
        m_PowerText.text = LocalizationDriver.Instance.GetString(ELocSections.general.ToString(),
            "UI_PREFAB_PowerEfficiency_UnrevealedPower");
    }

    /// <summary>
    /// Drops the culture-change handler and the dispatcher registration so that neither calls back
    /// into a destroyed card.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();
        if (LocalizationDriver.Instance != null)
        {
            LocalizationDriver.Instance.OnCultureChanged -= OnCultureChange;
        }

        UnregisterFromDispatcher();
    }

    /// <summary>
    /// Leaves blueprint cards and cards without data unchanged. Otherwise the stats displayer
    /// compares this card's stats with the other container's characteristics.
    /// </summary>
    public void DisplayComparedStats(CharacteristicContainerEquipable aOtherCharsContainer)
    {
        if (Data == null || Data.Item is Blueprint) return;

        DCharacteristic otherChar = aOtherCharsContainer.GetData<DCharacteristic>();
        m_StatsDisplayer.DisplayComparedStats(otherChar);
    }

    #endregion //Display

    #region OnClick Process
    private void OnOpenFactoryButtonClicked()
    {
        OnOpenFactoryClick.Invoke(this);
    }

    private void OnEquipButtonClicked()
    {
        OnEquipClick.Invoke(this);
    }

    private void OnUnequipButtonClicked()
    {
        OnUnequipClick.Invoke(this);
    }

    /// <summary>
    /// Chooses equipment or part wording by testing the AgentEquipment bit of the item's category
    /// flags. It then asks the dispatcher to open the dismantle popup with that text and the item.
    /// </summary>
    private void OnDismantleButtonClicked()
    {
        EItemCategory category = Data.Item.Category;
        bool isEquipment = (category & EItemCategory.AgentEquipment) != 0;

        PopupConfig popupConfig = new PopupConfig(
            LocalizationDriver.Instance.GetString(ELocSections.general,
                isEquipment ? "UI_POPUP_DismantleEquipment_Title" : "UI_POPUP_DismantlePart_Title"),
            LocalizationDriver.Instance.GetString(ELocSections.general,
                isEquipment ? "UI_POPUP_DismantleEquipment_Desc" : "UI_POPUP_DismantlePart_Desc"),
            LocalizationDriver.Instance.GetString(ELocSections.general, "UI_BTN_Dismantle"),
            LocalizationDriver.Instance.GetString(ELocSections.general, "UI_BTN_Cancel"),
            OnDismantleResponse, true, true);

        DismantlePopup.DismantleConfig dismantleConfig =
            new DismantlePopup.DismantleConfig();
        dismantleConfig.m_PopupConfig = popupConfig;
        // Is null when the item is not a BaseContainerEquipable, since the as operator does not
        // throw.
        dismantleConfig.m_DismantleItem = Data.Item as BaseContainerEquipable;
        dismantleConfig.m_ResourceTxt = LocalizationDriver.Instance.GetString(ELocSections.general,
            isEquipment ? "UI_POPUP_DismantleEquipment_Resources" : "UI_POPUP_DismantlePart_Resources");
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.DismantlePopup, dismantleConfig);

    }

    /// <summary>
    /// Only an Okay answer returns the card to Normal; any other response leaves the state
    /// unchanged.
    /// </summary>
    private void OnDismantleResponse(EScreenResponse aResponse)
    {
        if (aResponse == EScreenResponse.Okay)
        {
            SetState(EState.Normal);
        }
    }

    /// <summary>
    /// Adds or removes this card's sub-menu entry, at Medium priority, in the back-button manager.
    /// </summary>
    private void ManageSubMenuBackButtonScript(bool aIsOn)
    {
        if (aIsOn)
        {
            Manager.BackButtonManager.AddSubMenuBackButton(gameObject, EBackButtonHandle.PanelItemContentScreen,
                BackButtonHandle.EBackButtonPriority.Medium);
        }
        else
        {
            Manager.BackButtonManager.RemoveSubMenuBackButton(EBackButtonHandle.PanelItemContentScreen,
                BackButtonHandle.EBackButtonPriority.Medium);
        }
    }

    /// <summary>
    /// Both confirming and cancelling remove the back-button entry. Confirm then goes to Normal,
    /// and cancel goes back to Selected.
    /// </summary>
    private void OnDismantleConfirmButtonClicked()
    {
        ManageSubMenuBackButtonScript(false);
        SetState(EState.Normal);
    }

    private void OnDismantleCancelButtonClicked()
    {
        ManageSubMenuBackButtonScript(false);
        SetState(EState.Selected);
    }

    /// <summary>
    /// Disables the Button component itself rather than clearing its interactable flag.
    /// </summary>
    public void DisablePanelButton()
    {
        m_PanelButton.enabled = false;
    }
    
    /// <summary>
    /// Only EXECUTE_BACK_BUTTON_CODE is handled, and its first parameter must be an
    /// EBackButtonHandle; other dispatch ids are ignored.
    /// </summary>
    public void OnCommand(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.EXECUTE_BACK_BUTTON_CODE:
                ManageSubMenuBackButtonAction((EBackButtonHandle)aCDDispatch.m_Params[0]);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Reacts only to the handle this card uses, so back presses meant for other screens have no
    /// effect here.
    /// </summary>
    private void ManageSubMenuBackButtonAction(EBackButtonHandle aBackButtonId)
    {
        if (aBackButtonId == EBackButtonHandle.PanelItemContentScreen)
        {
            ExecuteBackButtonAndroid();
        }
    }

    /// <summary>
    /// Acts only when this game object carries at least one BackButtonHandle component. The back
    /// press then behaves like the dismantle cancel button.
    /// </summary>
    private void ExecuteBackButtonAndroid()
    {
        BackButtonHandle[] backButtonScripts = gameObject.GetComponents<BackButtonHandle>();
        if (backButtonScripts.Length == 0) return;

        OnDismantleCancelButtonClicked();
    }
    #endregion OnClick Process
}
