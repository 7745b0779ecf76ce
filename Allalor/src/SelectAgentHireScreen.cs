/*
 * Offers a batch of freshly rolled agents as reveal buttons that animate in one at a time. Once
 * every button has been clicked to reveal it, all buttons are enabled and the Animator moves to
 * its final state. The player then selects one agent to hire, rerolls the batch, or discards.
 * Setup stores the return screen, roll method and reroll price, using agency defaults when no
 * config is given. Open and reroll both destroy the old buttons, repopulate, refresh the reroll
 * price and restart the animation coroutine. Quit either closes this screen or changes to the
 * configured screen, passing the hired agent's id or a discard marker.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using allalor.common.patterns;
using allalor.localization.driver;

public class SelectAgentHireScreen : BaseScreen
{
    /// <summary>
    /// Each value is cast to int and sent to the Animator's "State" parameter, so the order
    /// matters: Idle 0, RerollButton 1, AllButtons 2.
    /// </summary>
    public enum EState
    {
        Idle,
        RerollButton,
        AllButtons
    }

    /// <summary>
    /// Passed boxed as the Setup argument. A non-null argument of another type fails the cast in
    /// Setup.
    /// </summary>
    public struct SScreenConfig
    {
        public EScreen m_ScreenToGoWhenClosed;
        public ERollRarityMethod m_RollMethod;
        public TemplateItemLot m_RerollPrice;
    }

    [SerializeField]
    private Animator m_Animator;

    [SerializeField]
    private TransactionButton m_RerollButton;

    [SerializeField]
    private Button m_BtnSelect;

    // NOTE: Selection Button is placed on the reveal button, we don't have border available
    [SerializeField]
    private ButtonAgentReveal m_ButtonAgentRevealPrefab;

    [SerializeField]
    private PanelAgentAgency m_PanelAgentAgencyPrefab;

    [SerializeField]
    private RectTransform m_PanelContainer;

    [Header("Animation")]
    [SerializeField]
    private float m_InitialDelay;

    [SerializeField]
    private float m_InDelay;

    /// <summary>
    /// Created by PopulateAgents in spawn order. m_SelectedIndex indexes into this list.
    /// </summary>
    private List<ButtonAgentReveal> m_ButtonAgentRevealList;

    private int m_SelectedIndex;

    /// <summary>
    /// Counts reveal clicks for the current batch. Reroll resets it to 0.
    /// </summary>
    private int m_RevealedCount;

    private const string DISCARD_CONFIRMATION_TITLE = "UI_POPUP_DiscardAgent_Title";
    private const string DISCARD_CONFIRMATION_DESC = "UI_POPUP_DiscardAgent_Desc";
    private const string DISCARD_CONFIRMATION_BTN_DISCARD = "UI_BTN_Discard";
    private const string DISCARD_CONFIRMATION_BTN_CANCEL = "UI_BTN_Cancel";

    private bool m_ConfirmationActive;

    private SScreenConfig m_ScreenConfiguration;

    public override void Open()
    {
        base.Open();

       
        // m_ChosenAgent is cleared here, so Quit reports a discard unless an agent is hired in
        // this session.
        SetState(EState.Idle);
        m_RevealedCount = 0;
        m_ChosenAgent = null;
        // The list is null on the first open, because only PopulateAgents creates it.
        if (m_ButtonAgentRevealList != null) ClearAgents();
        
        // Stays disabled until BtnAgentButtonSelect_OnClick runs, so OnSelectButtonClicked never
        // uses a stale index from an earlier batch.
        m_BtnSelect.interactable = false;
        
        PopulateAgents();
        UpdateRerollPriceText();
        StartCoroutine(AnimationRoutine());

        Manager.CDCore.BroadcastCommand(CDDispatchId.SAVE_GAME);
    }

    public override void Setup(object aInfo)
    {
        base.Setup(aInfo);

        if (aInfo != null)
        {
            m_ScreenConfiguration = (SScreenConfig)aInfo;
        }
        else
        {
            // NOTE: Default behavior
            m_ScreenConfiguration.m_ScreenToGoWhenClosed = EScreen.AgencyScreen;
            m_ScreenConfiguration.m_RollMethod = ERollRarityMethod.Normal;
            m_ScreenConfiguration.m_RerollPrice = TemplateConfig.AgencyConfig.RerollAgentPrice;
        }
    }

    private void OnEnable()
    {
        // Re-sends the stored state, because SetAnimatorInteger drops values while the Animator is
        // not initialized, and Animator parameters can reset when the object is re-enabled.
        SetState(m_State);
    }

    private const string ANIM_PARAM_STATE = "State";

    private EState m_State;

    Agent m_ChosenAgent;

    #region State Machine

    private void SetState(EState aState)
    {
        m_State = aState;
        SetAnimatorInteger(ANIM_PARAM_STATE, (int)aState);
    }
    private void SetAnimatorInteger(string aId, int aValue)
    {
        if (m_Animator.isInitialized)
        {
            m_Animator.SetInteger(aId, aValue);
        }
    }

    #endregion
    private void PopulateAgents()
    {
        m_ButtonAgentRevealList = new List<ButtonAgentReveal>();

        // AgentHireQty agents are made per batch. Each one gets a rolled race, then a template
        // picked uniformly from that race's agent templates; Random.Range with int bounds excludes
        // its maximum, so indices run from 0 to Count-1.
        for (int i = 0; i < TemplateConfig.AgencyConfig.AgentHireQty; i++)
        {
            // Roll for spawnable races
            Race rollRace = Manager.Race.RollNewAgentRace();

            // Get all agents related to race
            List<TemplateId> agents = TemplateConfig.GetRace(rollRace.Data.Id).AgentTemplates;

            int rnd = UnityEngine.Random.Range(0, agents.Count);
            TAgentRandom aRndAgent = TemplateConfig.GetAgentRandom(agents[rnd].Id);

            // The agent is only created here, not added to the inventory. ITEM_ADD is broadcast
            // only for the agent picked in AddAgent.
            Agent agent = Manager.Inventory.Create(aRndAgent) as Agent;
            agent.RollAgentTier(m_ScreenConfiguration.m_RollMethod);

            PanelAgentAgency agencyPanel = Instantiate(m_PanelAgentAgencyPrefab);
            agencyPanel.SetData(new PanelAgentAgencyData(agent));
            agencyPanel.Setup();
            // The panel starts hidden and is handed to the reveal button, which shows it.
            agencyPanel.Deactivate();

            ButtonAgentReveal buttonReveal = Instantiate(m_ButtonAgentRevealPrefab);
            
            // Passing false keeps the prefab's local transform values instead of its world
            // position, so the container lays it out.
            buttonReveal.transform.SetParent(m_PanelContainer, false);
            buttonReveal.Setup(agencyPanel, agent.GetData().Rarity);

            buttonReveal.OnButtonAgentRevealClickEvent.AddListener(BtnAgentButtonReveal_OnClick);
            buttonReveal.OnButtonAgentSelectClickEvent.AddListener(BtnAgentButtonSelect_OnClick);

            // Set traits as empty
            ButtonSkill traitBtn = agencyPanel.GetSkillRowLayout().GetAddButton();
            if (traitBtn != null) traitBtn.SetState(ButtonSkill.EState.Empty);

            m_ButtonAgentRevealList.Add(buttonReveal);
        }
    }

    private IEnumerator AnimationRoutine()
    {
        yield return new WaitForSeconds(m_InitialDelay);
        for (int i = 0; i < m_ButtonAgentRevealList.Count; i++)
        {
            Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND, SoundStringHolder.WOW_MOMENT_NEW_ITEM);         
            m_ButtonAgentRevealList[i].SetReveal(ButtonAgentReveal.EReveal.In);

            // There is no wait after the last button, so the Reroll state follows its reveal
            // straight away.
            if (i != m_ButtonAgentRevealList.Count - 1) yield return new WaitForSeconds(m_InDelay);
        }
        SetState(EState.RerollButton); 
    }

    public void OnRerollButtonClicked()
    {
        // Upgrades the roll method to at least Reroll for this and later batches. Methods ranked
        // above Reroll are kept. For example, Normal becomes Reroll and stays so until Setup runs
        // again.
        if (m_ScreenConfiguration.m_RollMethod < ERollRarityMethod.Reroll)
        {
            m_ScreenConfiguration.m_RollMethod = ERollRarityMethod.Reroll;
        }

        m_RevealedCount = 0;
        ClearAgents();
        SetState(EState.Idle);
        
        m_BtnSelect.interactable = false;

        PopulateAgents();
        UpdateRerollPriceText();
        StartCoroutine(AnimationRoutine());
    }

    public void OnSelectButtonClicked()
    {
        // Relies on m_SelectedIndex set by the last select click on the current batch.
        AddAgent(m_ButtonAgentRevealList[m_SelectedIndex].Agent);
    }

    private void BtnAgentButtonSelect_OnClick(ButtonAgentReveal aBtnAgentReveal)
    {
        m_BtnSelect.interactable = true;
        // Exactly one button ends up Selected, and its position becomes m_SelectedIndex.
        for (int i = 0; i < m_ButtonAgentRevealList.Count; i++)
        {
            if (m_ButtonAgentRevealList[i] != aBtnAgentReveal)
            {
                m_ButtonAgentRevealList[i].SetSelection(ButtonAgentReveal.ESelection.Unselected);
            }
            else
            {
                m_ButtonAgentRevealList[i].SetSelection(ButtonAgentReveal.ESelection.Selected);
                m_SelectedIndex = i;
            }
        }
    }

    private void BtnAgentButtonReveal_OnClick(ButtonAgentReveal aBtnAgentReveal)
    {
        m_RevealedCount += 1;
        Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND, SoundStringHolder.WOW_MOMENT_CLAIM_REWARD);         
        // The buttons are enabled only when the count reaches the batch size exactly. For example,
        // with 3 agents, the third reveal click enables all three and sets AllButtons.
        if (m_RevealedCount == m_ButtonAgentRevealList.Count)
        {
            for (int i = 0; i < m_ButtonAgentRevealList.Count; i++)
            {
                m_ButtonAgentRevealList[i].EnableButton(true);
            }
            SetState(EState.AllButtons);
        }
       
    }

    public void OnDiscardButtonClicked()
    {
        ShowDiscardConfirmation();
    }

    private void Quit()
    {
        // If the return screen is already open, this screen just closes. Otherwise a screen change
        // carries either the hired agent's UniqueId or the discard marker to the return screen.
        if (Manager.Screen.IsScreenOpen(m_ScreenConfiguration.m_ScreenToGoWhenClosed))
        {
            Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CLOSE, EScreen.SelectAgentHire);
        }
        else
        {
            if (m_ChosenAgent != null)
            {
                Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CHANGE_SPECIFIC, EScreen.SelectAgentHire, m_ScreenConfiguration.m_ScreenToGoWhenClosed, m_ChosenAgent.UniqueId );
            }
            else
            {
                Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CHANGE_SPECIFIC, EScreen.SelectAgentHire, m_ScreenConfiguration.m_ScreenToGoWhenClosed, AgencyScreen.SCREEN_ARG_DISCARD_AGENT);
            }
        }
        // The background screen is closed in both branches.
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CLOSE, EScreen.BackgroundScreen);
    }
    
    private void AddAgent(Agent aAgentRandom)
    {
        // Set before Quit, which reads it to pass the agent's id.
        m_ChosenAgent = aAgentRandom;
        Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_ADD, new DispatchAddItemContent(aAgentRandom, EventReasons.ItemBought, "SelectAgentHire Screen", "Buying new agent"));
        Manager.CDCore.BroadcastCommand(CDDispatchId.SAVE_GAME);
        Quit();
    }

    private void ClearAgents()
    {
        // Destroys from the front until the list is empty, so both the objects and the list are
        // cleared.
        while (m_ButtonAgentRevealList.Count > 0)
        {
            Destroy(m_ButtonAgentRevealList[0].gameObject);
            m_ButtonAgentRevealList.RemoveAt(0);
        }
    }

    private void UpdateRerollPriceText()
    {
		List<TemplateItemLot> itemlist = new List<TemplateItemLot>();
		itemlist.Add (m_ScreenConfiguration.m_RerollPrice);
        // The transaction button gets a one-lot price list, the reroll callback and
        // IsRerollAvailable as its availability check.
        m_RerollButton.Setup("SelectAgentHire", "Rerolled agents", itemlist, OnRerollButtonClicked, IsRerollAvailable);
    }

    private bool IsRerollAvailable()
    {
        // Compares the hard-currency quantity held with the reroll price's quantity. The item id
        // of the price lot is not consulted here.
        return Manager.Inventory.GetItemQuantityById(TemplateConfig.GetHardCurrency().Id) >= m_ScreenConfiguration.m_RerollPrice.Quantity;
    }

    public override void OnCommand(CDDispatch aCDDispatch)
    {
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
        if(aBackButtonId == EBackButtonHandle.SelectAgentHireScreen)
        {
            ShowDiscardConfirmation();
        }
    }

    private void ShowDiscardConfirmation()
    {
        m_ConfirmationActive = !m_ConfirmationActive;

        LocalizationDriver localizationDriver = Singleton<LocalizationDriver>.Instance;

        // Confimation Popup
        PopupConfig aConfig = new PopupConfig();
        aConfig.ConfirmButtonLocKey = localizationDriver.GetString(ELocSections.general, DISCARD_CONFIRMATION_BTN_DISCARD);
        aConfig.CancelButtonLocKey = localizationDriver.GetString(ELocSections.general, DISCARD_CONFIRMATION_BTN_CANCEL);
        aConfig.TitleLocKey = localizationDriver.GetString(ELocSections.general, DISCARD_CONFIRMATION_TITLE);
        aConfig.TextLocKey = localizationDriver.GetString(ELocSections.general, DISCARD_CONFIRMATION_DESC);

        // Each call builds a new config, so only this popup's close runs the handler.
        aConfig.OnClose += OnDiscardConfirmationClose;

        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.PopupGeneric, aConfig);
    }

    private void OnDiscardConfirmationClose(EScreenResponse aResponse)
    {
        // Only Okay quits. Any other response leaves the screen as it is.
        if (aResponse == EScreenResponse.Okay)
        {
            Quit();
        }
    }
}
