/*
 * Previews a single item, blueprint, shuttle or agent in a popup. Setup unpacks an object array,
 * picks a display routine from the item's category, and each routine instantiates the matching
 * panel prefab under m_ItemContainer. The routines drive the animator through the ItemType and
 * TransitionType integers. The reward flag decides which sounds play on open and on OK, and
 * whether the transition follows the item's rarity or the fixed inspect transition. The screen
 * closes through a broadcast SCREEN_CLOSE command, sent either by the OK button or by the
 * back-button dispatch.
 */
using System;
using TMPro;
using UnityEngine;

public class PopupPreviewScreen : BaseScreen
{
    [SerializeField]
    private Animator m_Animator;

    [SerializeField]
    private PanelItemContent m_PanelItemPrefab;

    [SerializeField]
    private PanelAgentAgency m_PanelAgentPrefab;

    [SerializeField]
    private PanelShuttleHangar m_PanelHangarPrefab;

    [SerializeField]
    private Transform m_ItemContainer;

    [SerializeField]
    private TextMeshProUGUI m_TitleText;

    [SerializeField]
    private TextMeshProUGUI m_ButtonText;

    /// <summary>
    /// Records which animator layout the current content uses, and is exposed read-only through
    /// ItemType.
    /// </summary>
    private EItemType m_ItemType;
    public EItemType ItemType => m_ItemType;

    /// <summary>
    /// Written only when the params array has a fifth element; otherwise it keeps its previous
    /// value, which is false on a fresh instance.
    /// </summary>
    private bool m_IsReward;

    public override void Setup(object aInfo)
    {
        base.Setup(aInfo);

        // Expected layout: [0] BaseItem, [1] boxed float amount (read only for plain items), [2]
        // title, [3] button text, [4] optional bool reward flag. Each cast throws if its slot
        // holds another type.
        object[] lParams = (object[])aInfo;
        BaseItem lItem = (BaseItem)lParams[0];
        m_TitleText.text = (string)lParams[2];
        m_ButtonText.text = (string)lParams[3];

        // With exactly four params m_IsReward is left as it was, so a reused screen keeps the flag
        // from an earlier Setup.
        if (lParams.Length > 4)
        {
            m_IsReward = (bool)lParams[4];
        }
        if (m_IsReward)
        {
            Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND, SoundStringHolder.WOW_MOMENT_NEW_ITEM);
        }
        // The animator is switched visible before any content or transition type is chosen.
        SetVisible(true);

        switch (lItem.GetData().Category)
        {
            case EItemCategory.Resource:
            case EItemCategory.SoftCurrency:
            case EItemCategory.HardCurrency:
            case EItemCategory.ShuttleEngine:
            case EItemCategory.ShuttleHull:
            case EItemCategory.ShuttleCockpit:
            case EItemCategory.ShuttleEquipment:
            case EItemCategory.AgentArmor:
            case EItemCategory.AgentGear:
            case EItemCategory.AgentHelmet:
            case EItemCategory.AgentEquipment:
            case EItemCategory.Equipment:
            case EItemCategory.Probe:
            case EItemCategory.Artifact:
                // lParams[1] must be a boxed float, because unboxing a boxed int or double with
                // this cast throws InvalidCastException.
                ShowItem(lItem, (float)lParams[1]);
                break;

            case EItemCategory.Blueprint:
                ShowBlueprint(lItem as Blueprint);
                break;

            case EItemCategory.Shuttle:
                ShowShuttle(lItem as Shuttle);
                break;

            case EItemCategory.Agent:
                ShowAgent(lItem as Agent);
                break;

            // These categories only log a warning. No panel is created and neither ItemType nor
            // TransitionType is set, although visibility was already switched on above.
            case EItemCategory.Race:
            case EItemCategory.RaceLore:
            case EItemCategory.Reputation:
                Debug.LogWarning($"ABL: {lItem.GetData().Category} not supported");
                break;

            default:
                // Any category not listed above throws, so a new EItemCategory value needs its own
                // case here.
                throw new ArgumentOutOfRangeException();
        }
    }

    public override void Close()
    {
        base.Close();
    }

    /// <summary>
    /// The back-button handler also calls this method. The claim sound plays only for rewards, and
    /// the screen then asks the dispatcher to close it instead of calling Close directly.
    /// </summary>
    public void OnOkButtonClicked()
    {
        if (m_IsReward)
        {
            Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND, SoundStringHolder.WOW_MOMENT_CLAIM_REWARD);
        }
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CLOSE, EScreen.PopupPreview);
    }

    private void ShowItem(BaseItem aItem, float aAmount)
    {
        PanelItemContent lPanel = Instantiate<PanelItemContent>(m_PanelItemPrefab, m_ItemContainer, false);
        // Plain items always use the Item card type and the AgentEquipment panel item type, with
        // the panel button disabled and the quantity hidden.
        lPanel.Setup(aItem, 0, PanelItemContent.EState.Normal, PanelItemContent.ECardType.Item, PanelItemContent.EItemType.AgentEquipment, true);
        lPanel.DisablePanelButton();
        lPanel.SetQuantityVisible(false);

        SetItemType(EItemType.Item);
        // For rewards the transition index is the item's rarity cast to int; otherwise it is
        // InInspect (6). Rarity values and 6 therefore share the same TransitionType parameter.
        SetTransitionType(m_IsReward ? (int)aItem.GetData<DItem>().Rarity : (int)ETransition.InInspect);
    }

    private void ShowBlueprint(Blueprint aBlueprint)
    {
        PanelItemContent lPanel = Instantiate<PanelItemContent>(m_PanelItemPrefab, m_ItemContainer, false);
        DBlueprint lBlueprintData = aBlueprint.GetData<DBlueprint>();
        TItem lItem = lBlueprintData.GetRecipe().GetTItemOut();

        EItemCategory lItemCategory = lItem.Category;
        // Bitwise test: a category that shares any bit with AgentEquipment gets the AgentEquipment
        // layout, and every other category gets AgentShuttle.
        PanelItemContent.EItemType lType = (lItemCategory & EItemCategory.AgentEquipment) != 0 ? PanelItemContent.EItemType.AgentEquipment
                                                                                                : PanelItemContent.EItemType.AgentShuttle;
        // Permanent blueprints get the Permanent card and all others get Expiring.
        PanelItemContent.ECardType lCardType = lBlueprintData.IsPermanent ? PanelItemContent.ECardType.Permanent : PanelItemContent.ECardType.Expiring;
        lPanel.Setup(aBlueprint, 0, PanelItemContent.EState.Normal, lCardType, lType, true);
        lPanel.DisablePanelButton();
        lPanel.SetQuantityVisible(false);

        SetItemType(EItemType.Item);
        SetTransitionType(m_IsReward ? (int)aBlueprint.GetData<DBlueprint>().Rarity : (int)ETransition.InInspect);
    }

    private void ShowShuttle(Shuttle aShuttle)
    {
        PanelShuttleHangar lPanel = Instantiate<PanelShuttleHangar>(m_PanelHangarPrefab, m_ItemContainer, false);

        lPanel.Display(aShuttle);
        lPanel.Deactivate();

        // Shuttles and agents share the AgentShuttle animator layout.
        SetItemType(EItemType.AgentShuttle);
        SetTransitionType(m_IsReward ? (int)aShuttle.GetData<DShuttle>().Rarity : (int)ETransition.InInspect);
    }

    private void ShowAgent(Agent aAgent)
    {
        // The agent panel needs its data object set before its Setup is called.
        PanelAgentAgencyData lAgentAgencyData = new PanelAgentAgencyData(aAgent);
        PanelAgentAgency lPanel = Instantiate<PanelAgentAgency>(m_PanelAgentPrefab, m_ItemContainer, false);
        
        lPanel.SetData(lAgentAgencyData);
        lPanel.Setup();
        lPanel.Deactivate();

        SetItemType(EItemType.AgentShuttle);
        SetTransitionType(m_IsReward ? (int)aAgent.GetData<DAgent>().Rarity : (int)ETransition.InInspect);
    }

    private void SetItemType(EItemType aItemType)
    {
        m_ItemType = aItemType;
        // The animator integer follows enum order: AgentShuttle writes 0 and Item writes 1.
        m_Animator.SetInteger("ItemType", (int)aItemType);
    }

    private void SetTransitionType(int aTransition)
    {
        m_Animator.SetInteger("TransitionType", aTransition);
    }

    private void SetVisible(bool aVisible)
    {
        m_Animator.SetBool("isTransitionEnable", aVisible);
    }

    public override void OnCommand(CDDispatch aCDDispatch)
    {
        // Only the back-button dispatch is handled here, and every dispatch, handled or not, is
        // then passed to the base screen.
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.EXECUTE_BACK_BUTTON_CODE:
                ManageSubMenuBackButtonAction((EBackButtonHandle)aCDDispatch.m_Params[0]);
                break;
        }

        base.OnCommand(aCDDispatch);
    }

    private void ManageSubMenuBackButtonAction(EBackButtonHandle aBackButtonId)
    {
        // Other back-button handles are ignored, so only PreviewScreenPopup runs the OK action.
        if (aBackButtonId == EBackButtonHandle.PreviewScreenPopup)
        {
            OnOkButtonClicked();
        }
    }

    /// <summary>
    /// Its value 6 goes into the same TransitionType parameter that otherwise carries rarity
    /// values.
    /// </summary>
    private enum ETransition
    {
        InInspect = 6
    }

    /// <summary>
    /// The declaration order sets the integers written to the animator's ItemType parameter.
    /// </summary>
    public enum EItemType
    {
        AgentShuttle,
        Item
    }
}
