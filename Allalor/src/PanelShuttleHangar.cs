/*
 * Draws a hangar carousel card in one of four roles: an owned shuttle with its equipment slots, a
 * shuttle still being built, a finished build waiting to be claimed, or the empty card for
 * starting a new build. Each Refresh variant sets the animator state and rarity, may set a
 * SortIndex (0 owned, 1 building, 2 new; claim leaves it unchanged), and rewires the default
 * action button. State and rarity are cached so Show can send them again when the panel is
 * re-enabled. Equipment slot clicks are forwarded through OnEquipSlotClick with the shuttle and
 * the slot index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using allalor.common.patterns;

//-------------------------------------------------------------------------
[System.Serializable]
public class ShuttleEquipSlotEvent : UnityEvent<Shuttle, int>
{
}

//-------------------------------------------------------------------------
public class PanelShuttleHangar : BasePanelShuttle
{
    /// <summary>
    /// The integer values go to the animator's State parameter, so reordering members changes which
    /// state plays.
    /// </summary>
    public enum EState
    {
        Normal,
        Building,
        BuildNew,
        Upgrade,
        Claim,
        Equip,
        Busy,
        OutOfEnergy,
    }

    [Header("PanelShuttleHangar")]
    [SerializeField] Transform m_ShuttlePartsContainer = null;
    [SerializeField] GameObject m_EquipItemStrokePrefab = null;
    [SerializeField] PanelEquipItem m_EquipItemPrefab = null;
    [SerializeField] BuildingShuttleDisplay m_BuildingShuttleDisplay = null;
    [SerializeField] Button m_DefaultActionButton = null;

    /// <summary>
    /// Rebuilt by SetEquipment; holds only the part slots, not the stroke separators created
    /// between them.
    /// </summary>
    List<PanelEquipItem> m_EquipmentPanels = new List<PanelEquipItem>();
    /// <summary>
    /// Cached so that Show can send them to the animator again when the panel becomes visible.
    /// </summary>
    EState m_State;
    ERarity m_Rarity;

    public ShuttleEquipSlotEvent OnEquipSlotClick = new ShuttleEquipSlotEvent();

    /// <summary>
    /// Read from the building display, so it is null for panels that never showed a build and after
    /// a claim.
    /// </summary>
    public ShipBuildAction ShipBuildAction { get { return m_BuildingShuttleDisplay.ShipBuildAction; } }
    public List<PanelEquipItem> EquipPanels { get { return m_EquipmentPanels; } }
    public Button DefaultActionButton { get { return m_DefaultActionButton; } }
    public EState State { get { return m_State; } }

    //-------------------------------------------------------------------------
    void OnEnable()
    {
        // Only panels marked visible replay their cached state and rarity on enable.
        if (IsVisible)
        {
            Show();
        }
    }

    protected override void Show()
    {
        base.Show();

        SetState(m_State);
        SetRarity(m_Rarity);
    }

    //-------------------------------------------------------------------------
    public override void Refresh()
    {
        SetState(m_State);
        // Rarity comes from the shuttle data and the state is the cached one; both are set before
        // base.Refresh runs.
        SetRarity(m_Shuttle.GetData().Rarity);
        base.Refresh();

        SetEquipment(m_Shuttle);

        // SortIndex is 0 for owned shuttles, against 1 for builds and 2 for the new-build panel.
        SortIndex = 0;

        // Listeners are cleared first, so a panel refreshed into another role keeps only one
        // action.
        m_DefaultActionButton.onClick.RemoveAllListeners();
        m_DefaultActionButton.onClick.AddListener(OnRepairButtonClick);
    }

    public void RefreshBuild()
    {
        SetState(EState.BuildNew);
        SortIndex = 2;

        m_DefaultActionButton.onClick.RemoveAllListeners();
        m_DefaultActionButton.onClick.AddListener(OnBuildClicked);
    }

    public void RefreshBuildingShuttle(BaseTimedAction aBaseTimedAction)
    {
        // The action must be a BaseProductionAction whose output item is a TShuttle; otherwise the
        // as casts give null and the next line throws.
        TShuttle shuttle = (aBaseTimedAction as BaseProductionAction).ProdRecipeConfig.Out.GetItem() as TShuttle;
        m_ShuttleNameText.text = Singleton<allalor.localization.driver.LocalizationDriver>.Instance.GetString(ELocSections.content, shuttle.Name);
        m_ShuttleTypeText.text = TemplateConfig.GetShuttle(shuttle.TemplateId.Id).ShuttleTypeLoc;
        // Power is not known until the shuttle exists, so the unrevealed-power string is shown
        // instead.
        m_ShuttlePowerText.text = Singleton<allalor.localization.driver.LocalizationDriver>.Instance.GetString(ELocSections.general, "UI_PREFAB_PowerEfficiency_UnrevealedPower");
        SetState(EState.Building);
        SetRarity(shuttle.Rarity);

        m_BuildingShuttleDisplay.Refresh(aBaseTimedAction, m_ShuttleImage);

        SortIndex = 1;

        m_DefaultActionButton.onClick.RemoveAllListeners();
        // Tapping the card acts like pressing the speed-up button.
        m_DefaultActionButton.onClick.AddListener(m_BuildingShuttleDisplay.SpeedUpButton.OnButtonClicked);
    }

    public void RefreshClaim(BaseTimedAction aBaseTimedAction)
    {
        // The display is refreshed first so that its action is set for OnClaimClicked. The
        // countdown it registers is dropped by StandardUpdate once the action is finished.
        m_BuildingShuttleDisplay.Refresh(aBaseTimedAction, m_ShuttleImage);
        TShuttle shuttle = (aBaseTimedAction as BaseProductionAction).ProdRecipeConfig.Out.GetItem() as TShuttle;

        m_ShuttleNameText.text = Singleton<allalor.localization.driver.LocalizationDriver>.Instance.GetString(ELocSections.content, shuttle.Name);
        m_ShuttleTypeText.text = TemplateConfig.GetShuttle(shuttle.TemplateId.Id).ShuttleTypeLoc;
        m_ShuttlePowerText.text = Singleton<allalor.localization.driver.LocalizationDriver>.Instance.GetString(ELocSections.general, "UI_PREFAB_PowerEfficiency_UnrevealedPower");
        // The "##" format prints no digits for zero: a crew size of 4 gives "4", but 0 gives an
        // empty string.
        m_CrewSizeText.text = shuttle.GetStatTotalValue(ECharacteristic.CrewSize).m_Value.ToString("##");
        SetState(EState.Claim);
        SetRarity(shuttle.Rarity);

        m_DefaultActionButton.onClick.RemoveAllListeners();
        m_DefaultActionButton.onClick.AddListener(OnClaimClicked);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    private void SetEquipment(Shuttle aShuttle)
    {
        // Clears old slots and strokes. Unity's Destroy takes effect at the end of the frame, so
        // the old children still exist while this method runs.
        foreach (Transform child in m_ShuttlePartsContainer)
        {
            Destroy(child.gameObject);
        }
        m_EquipmentPanels.Clear();

        for (int i = 0; i < aShuttle.EquippedItemArray.Length; ++i)
        {
            // Slots whose allowed category lacks ShuttleEquipment are skipped, but i still counts
            // them, so slot indices match EquippedItemArray positions. For example, a non-part at
            // index 0 gives the first part slot index 1.
            if ((aShuttle.EquippedItemArray[i].AllowedCategory & EItemCategory.ShuttleEquipment) == 0)
                continue; // Only parts.

            PanelEquipItem equipSlot = Instantiate(m_EquipItemPrefab, m_ShuttlePartsContainer, false);

            // A stroke follows each part slot, including the last one.
            Instantiate(m_EquipItemStrokePrefab, m_ShuttlePartsContainer, false);

            // Empty slots show the category sprite with Basic rarity; filled slots show the item's
            // card sprite and its rarity.
            if (aShuttle.EquippedItemArray[i].Item == null)
            {
                Sprite slotSprite = GetSprite(aShuttle.EquippedItemArray[i].AllowedCategory);
                equipSlot.Setup(PanelEquipItem.ESelection.Unselected, PanelEquipItem.EState.Empty, ERarity.Basic, i, slotSprite, OnSlotClicked);
            }
            else
            {
                DItem data = aShuttle.EquippedItemArray[i].Item.GetData();
                Sprite slotSprite = AssetDictionaryUtil.GetCardSprite(data.AssetDictKey);
                equipSlot.Setup(PanelEquipItem.ESelection.Unselected, PanelEquipItem.EState.Normal, data.Rarity, i, slotSprite, OnSlotClicked);
            }

            m_EquipmentPanels.Add(equipSlot);
        }
    }

    Sprite GetSprite(EItemCategory aItemCategory)
    {
        return AssetDictionaryUtil.GetSprite(TemplateConfig.GetItemCategory(aItemCategory).AssetDictKey);
    }

    //-------------------------------------------------------------------------
    public void SetState(EState aState)
    {
        m_State = aState;
        SetAnimatorInteger("State", (int)aState);
    }

    public void SetRarity(ERarity aRarity)
    {
        m_Rarity = aRarity;
        SetAnimatorInteger("Rarity", (int)aRarity);
    }

    private void SetAnimatorInteger(string aId, int aValue)
    {
        // Skipped while the animator is uninitialized; the cached fields let Show apply the values
        // later.
        if (m_Animator.isInitialized)
        {
            m_Animator.SetInteger(aId, aValue);
        }
    }

    //-------------------------------------------------------------------------
    public void OnSlotClicked(int aSlotIndex)
    {
        // Passes the shuttle currently held in m_Shuttle; HangarScreen turns this into a change to
        // the equip screen.
        OnEquipSlotClick.Invoke(m_Shuttle, aSlotIndex);
    }

    //-------------------------------------------------------------------------
    public void OnRepairButtonClick()
    {
        // Opens the shuttle inspector screen for the shown shuttle.
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CHANGE_CURRENT, EScreen.ShuttleInspector, m_Shuttle);
    }

    //-------------------------------------------------------------------------
    public void OnBuildClicked()
    {
        // Opens the builder with false only, whereas the cancel in BuildingShuttleDisplay passes
        // true and the action.
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CHANGE_CURRENT, EScreen.ShuttleBuilder, new object[] { false });
    }

    //-------------------------------------------------------------------------
    public void OnClaimClicked()
    {
        m_BuildingShuttleDisplay.OnClaimClicked();
    }

    //-------------------------------------------------------------------------
    public void Deactivate()
    {
        // Disables the button component itself rather than its interactable flag, and disables
        // every equip slot button.
        m_DefaultActionButton.enabled = false;

        for (int i = 0; i < m_EquipmentPanels.Count; i++)
        {
            m_EquipmentPanels[i].DisableButton();
        }
    }
}
