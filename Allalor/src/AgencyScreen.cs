/*
 * Shows the player's agents in a carousel with one hire panel added after them. The carousel is
 * sorted by a filter that is restored from the profile and saved back to it, and it can be
 * narrowed by selected skills. Setup subscribes to the sort group and the carousel and registers
 * with CDCore, and Close undoes all three, so the two calls must stay paired. Reports about
 * equipment, skills and shuttle travel update single panels in place, while adding or removing an
 * agent rebuilds the whole carousel. Clicking a panel or a slot broadcasts a screen change
 * carrying the agent and a slot index, and static console commands add agents or finish training.
 */
using Allalor.Igloo.CheatManager;
using System;
using System.Collections.Generic;
using UnityEngine;

public class AgencyScreen : BaseScreen
{
    [SerializeField]
    private PanelAgentAgency m_AgentToHirePrefab;
    [SerializeField]
    private CarouselAgentAgency m_Carousel;

    [SerializeField]
    private GameObject m_SkillsContainer;
    [SerializeField]
    private ButtonSkill m_SkillItemPrefab;

    [SerializeField]
    private Animator m_FilterAnimator;

    [Header("Sorting")]
    [SerializeField]
    private AgentAgencyCarouselSorter m_CarouselSorter;
    [SerializeField]
    private ButtonGroup m_SortingFiltersGroup;
    [SerializeField]
    private SortingFilterButton m_DefaultSortingFilter;
    [SerializeField]
    private List<SortingFilterButton> m_AllSortingFilterButtons;
    /// <summary>
    /// Button whose sort type drives SortCarousel; Setup restores it from the profile and
    /// OnSortingFilterButtonClicked replaces it.
    /// </summary>
    private SortingFilterButton m_CurrentSortingFilter;

    /// <summary>
    /// Passed as the Setup argument instead of an agent id, to focus the first Hire or Replace
    /// panel.
    /// </summary>
    public static readonly string SCREEN_ARG_DISCARD_AGENT = "_Agent_Discarded_SArg";

    /// <summary>
    /// Ids of the skills currently selected in the filter list, handed whole to the carousel after
    /// each toggle.
    /// </summary>
    private List<string> m_SkillFilter               = new List<string>();
    /// <summary>
    /// Hire panels added by AddHirePanel; cleared together with the carousel before each rebuild.
    /// </summary>
    private List<PanelAgentAgencyData> m_HireAgentPanels = new List<PanelAgentAgencyData>();

    /// <summary>
    /// Set once the skill buttons exist, so PopulateSkillsScrollList runs only on the first opening
    /// of the filter panel.
    /// </summary>
    private bool m_FiltersInit = false;

    /// <summary>
    /// Animator bool holding whether the skill filter panel is shown; OnFiltersButtonClicked reads
    /// it to decide which way to toggle.
    /// </summary>
    private static readonly string PARAM_ANIM_FILTER_VISIBLE = "isVisible";

    public override void Close()
    {
        base.Close();

        // Unsubscribes what Setup subscribed; without this a later Setup would add a second
        // handler and each click would run it twice.
        m_SortingFiltersGroup.OnButtonClicked -= OnSortingFilterButtonClicked;
        m_Carousel.OnViewInstanceCreated -= OnAgentViewCreated;

        // After this the screen gets no CDCore commands or reports until Setup registers it again.
        Manager.CDCore.Unregister(this);
    }

   
    public override void Setup(object aInfo)
    {
        base.Setup(aInfo);

        // Orderable items filter
        m_CurrentSortingFilter = m_DefaultSortingFilter;
        // Finds the button whose descending or ascending sort type equals the saved profile sort;
        // that button takes the matching state and becomes current, and every other button is set
        // to Off. If none matches, the default button stays current.
        foreach (SortingFilterButton sortingFilterButton in m_AllSortingFilterButtons)
        {
            if (sortingFilterButton.GetSortType(SortingFilterButton.EState.Descending) == Manager.Profile.m_AgencySortType)
            {
                m_CurrentSortingFilter = sortingFilterButton;
                m_CurrentSortingFilter.SetState(SortingFilterButton.EState.Descending);
            }
            else if (sortingFilterButton.GetSortType(SortingFilterButton.EState.Ascending) == Manager.Profile.m_AgencySortType)
            {
                m_CurrentSortingFilter = sortingFilterButton;
                m_CurrentSortingFilter.SetState(SortingFilterButton.EState.Ascending);
            }
            else
            {
                sortingFilterButton.SetState(SortingFilterButton.EState.Off);
            }
        }

        m_SortingFiltersGroup.OnButtonClicked += OnSortingFilterButtonClicked;

        // Clears both the carousel and the hire-panel list before rebuilding, so repeated Setup
        // calls do not duplicate panels.
        m_Carousel.Clear();
        m_HireAgentPanels.Clear();
        PopulateCarousel();

        m_Carousel.OnViewInstanceCreated += OnAgentViewCreated;

        Manager.CDCore.Register(this);

        // Handle arguments
        string focusAgent = (string)aInfo;
        if (!String.IsNullOrEmpty(focusAgent))
        {
            if (focusAgent == SCREEN_ARG_DISCARD_AGENT)
            {
                FocusFirstEmptySlot();
            }
            else
            {
                m_Carousel.FocusOnElement(m_Carousel.GetAgentDataIndexById(focusAgent));
            }
        }
        else
        {
            m_Carousel.FocusOnElement(0);
        }
    }

    /// <summary>
    /// Scans the carousel data in its current, sorted order and focuses the first Hire or Replace
    /// panel; falls back to index 0 when there is none.
    /// </summary>
    private void FocusFirstEmptySlot()
    {
        int elementToFocus = 0;
        for (int i = 0; i < m_Carousel.DataList.Count; ++i)
        {
            PanelAgentAgencyData panelAgentAgency = m_Carousel.DataList[i];
            if (panelAgentAgency.State == PanelAgentAgency.EState.Hire || panelAgentAgency.State == PanelAgentAgency.EState.Replace)
            {
                elementToFocus = i;
                break;
            }
        }
        m_Carousel.FocusOnElement(elementToFocus);
    }

    /// <summary>
    /// Removes the filter back-button handle whenever the screen is disabled, so a filter panel
    /// left open does not keep taking the back button.
    /// </summary>
    private void OnDisable()
    {
        ManageSubMenuBackButtonScript(false);
    }

    /// <summary>
    /// Hooks up each panel view as the carousel creates it: a click on the body goes to the skills
    /// screen, and slot clicks go to the skills or equip screen.
    /// </summary>
    private void OnAgentViewCreated(PanelAgentAgency aPanelAgent)
    {
        aPanelAgent.OnClick.AddListener(OnPanelClicked);
        aPanelAgent.OnSkillSlotClick.AddListener(OnAgentSkillSlotClicked);
        aPanelAgent.OnEquipSlotClick.AddListener(OnAgentEquipSlotClicked);
    }

    public override void OnCommand(CDDispatch aCDDispatch)
    {
        base.OnCommand(aCDDispatch);

        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.SCREEN_OPEN:
            {
                // Opening the factory screen hides the skill filter panel by clearing the animator
                // flag directly.
                OnCmdScreenOpen((EScreen)(aCDDispatch.m_Params[0]));
                break;
            }

            case CDDispatchId.EXECUTE_BACK_BUTTON_CODE:
            {
                // The first parameter names the back-button handle that fired;
                // ManageSubMenuBackButtonAction maps it to an action.
                ManageSubMenuBackButtonAction((EBackButtonHandle)(aCDDispatch.m_Params[0]));

                break;
            }

            default:
            {
                break;
            }
        }

    }

    public override void OnReport(CDDispatch aCDDispatch)
    {
        base.OnReport(aCDDispatch);

        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.EQUIP_ITEM:
            case CDDispatchId.UNEQUIP_ITEM:
            {
                // Only agent equippers are handled; equip reports for other holders are ignored.
                if (aCDDispatch.m_Params[0] is Agent)
                {
                    UpdateAgentEquip(aCDDispatch.m_Params[0] as Agent);
                }
                break;
            }
            case CDDispatchId.ITEM_ADD:
            {
                // Any agent added to the inventory rebuilds the whole carousel, so the new panel
                // is inserted and the list re-sorted.
                DispatchAddItemContent parameters = (DispatchAddItemContent)(aCDDispatch.m_Params[0]);
                if (parameters.m_Item is Agent)
                {
                    OnAgentChanged();
                }

                break;
            }

            case CDDispatchId.ITEM_REMOVE:
            {

                DispatchRemoveItemContent parameters = (DispatchRemoveItemContent)(aCDDispatch.m_Params[0]);
                // A removal report with no item is ignored before the type test.
                if (parameters.m_Item == null)
                {
                    break;
                }
                if (parameters.m_Item is Agent)
                {
                    OnAgentChanged();
                }

                break;
            }

            // Removing a skill and rolling a skill both only need the agent's panel to redraw its
            // skills.
            case CDDispatchId.AGENT_REMOVE_SKILL:
            case CDDispatchId.AGENT_ROLL_SKILL:
            {
                OnRollSkillAgent((Agent)(aCDDispatch.m_Params[0]));
                break;
            }
            case CDDispatchId.AGENT_SKILL_UPDATE:
            {
                if (aCDDispatch.m_Params[0] is Agent)
                {
                    UpdateAgentSkill(aCDDispatch.m_Params[0] as Agent);
                }
                break;
            }
            case CDDispatchId.TRAVEL_SHUTTLE_COMPLETE:
            {
                OnTravelShuttleComplete((TravelShuttleAction)(aCDDispatch.m_Params[0]));
                break;
            }

        }
    }

    private void UpdateAgentSkill(Agent aAgentRandom)
    {
        // When GetAgentById finds no panel and returns null, the update is skipped.
        PanelAgentAgency panelAgent = m_Carousel.GetAgentById(aAgentRandom.UniqueId);

        if (panelAgent != null)
        {
            panelAgent.UpdateSkill();
        }
    }

    /// <summary>
    /// While the filter panel is open it is registered as a medium-priority sub-menu back handle,
    /// and it is removed when the panel closes; both calls must use the same handle and priority.
    /// </summary>
    private void ManageSubMenuBackButtonScript(bool aIsOn)
    {
        if (aIsOn)
        {
            Manager.BackButtonManager.AddSubMenuBackButton(this.gameObject, EBackButtonHandle.FilterAgencySubScreen, BackButtonHandle.EBackButtonPriority.Medium);
        }
        else
        {
            Manager.BackButtonManager.RemoveSubMenuBackButton(EBackButtonHandle.FilterAgencySubScreen, BackButtonHandle.EBackButtonPriority.Medium);
        }
    }

    private void ManageSubMenuBackButtonAction(EBackButtonHandle aBackButtonId)
    {
        // The filter handle is registered only while the panel is open, so toggling here closes
        // it.
        if (aBackButtonId == EBackButtonHandle.FilterAgencySubScreen)
        {
            OnFiltersButtonClicked();
        }
        else if (aBackButtonId == EBackButtonHandle.AgencyScreen)
        {
            // Back on the agency screen itself asks whether to quit the game.
            this.ExecuteMainBackButton();
        }
    }

    private void ExecuteMainBackButton()
    {
        Manager.BackButtonManager.ShowQuitGameConfirmation();
    }

    void OnCmdScreenOpen(EScreen aScreen)
    {
        if (aScreen == EScreen.FactoryScreen)
        {
            m_FilterAnimator.SetBool(PARAM_ANIM_FILTER_VISIBLE, false);
        }
    }

    private void UpdateAgentEquip(Agent aAgent)
    {
        PanelAgentAgency panelAgent = m_Carousel.GetAgentById(aAgent.UniqueId);
        if (panelAgent != null)
        {
            // Equipment can carry skills, so the skill row is redrawn after the equipment.
            panelAgent.SetEquipment(aAgent);
            panelAgent.UpdateSkill();
        }
    }

    private void OnSortingFilterButtonClicked(IButtonGroupElement aButtonClicked)
    {
        m_CurrentSortingFilter = (SortingFilterButton)aButtonClicked;
        // Saving the sort type to the profile lets the next Setup restore the same button and
        // direction.
        Manager.Profile.m_AgencySortType = m_CurrentSortingFilter.GetSortType();

        SortCarousel();
    }

    private void SortCarousel()
    {
        if (m_CurrentSortingFilter != null)
        {
            ESortType sortType = m_CurrentSortingFilter.GetSortType();
            // ESortType.None skips sorting and leaves the data in the order it was added.
            if (sortType != ESortType.None)
            {
                m_CarouselSorter.Sort(sortType);
            }
        }
    }

    private void PopulateCarousel()
    {
        // Agents are added first, then one hire panel, and then the sort runs over all of them.
        PopulateAgent();
        AddHirePanel();

        SortCarousel();
    }

    private void AddHirePanel()
    {
        PanelAgentAgencyData panelHireData = new PanelAgentAgencyData();
        panelHireData.State = PanelAgentAgency.EState.Hire;
        panelHireData.SortIndex = 1;

        if (Manager.Tutorial.IsTutorialPlaying)
        {
            panelHireData.IsTutorialPanel = true;
        }

        m_Carousel.AddData(panelHireData);
        m_HireAgentPanels.Add(panelHireData);
    }

    private void PopulateAgent()
    {
        // Takes every inventory item in the Agent category; AddAgents still checks the type of
        // each one.
        List<BaseItem> agents = Manager.Inventory.TryGetItems(EItemCategory.Agent);
        AddAgents(agents);
    }

    private void AddAgents<T>(List<T> aAgentList) where T : BaseItem
    {
        for (int idx = 0; idx < aAgentList.Count; ++idx)
        {
            // Items that are not Agent instances are logged and skipped rather than stopping the
            // loop.
            Agent agentItem = aAgentList[idx] as Agent;
            if (agentItem == null)
            {
                Debug.LogError("Trying to cast as an Agent an item that isn't one");
                continue;
            }

            PanelAgentAgencyData data = new PanelAgentAgencyData(agentItem);
            m_Carousel.AddData(data);

            // An agent equipped on a shuttle that is not available is shown as Busy.
            // EquippedOnItem is cast to Shuttle, so any other type throws InvalidCastException.
            if (agentItem.EquippedOnItem != null && ((Shuttle)agentItem.EquippedOnItem).IsAvailable == false)
            {
                data.State = PanelAgentAgency.EState.Busy;
            }

            if (Manager.Tutorial.IsTutorialPlaying)
            {
                // During the tutorial only the first agent in inventory order, before sorting, is
                // marked as the tutorial panel.
                if (idx == 0)
                {
                    data.IsTutorialPanel = true;
                }
            }
        }
    }

    public void PopulateSkillsScrollList()
    {
        // Insert skills
        List<TSkill> skillList = TemplateConfig.GetAllSkill();
        // Converts every skill template to its data object; a template whose data is not a DSkill
        // gives a null entry.
        List<DSkill> dataSkillList = new List<DSkill>();
        for (int i = 0; i < skillList.Count; ++i)
        {
            dataSkillList.Add(skillList[i].GenerateData() as DSkill);
        }

        for (int idx = 0; idx < dataSkillList.Count; ++idx)
        {
            // One button per skill, each starting unselected and each toggling the filter through
            // OnSkillClicked.
            ButtonSkill buttonSkill = GameObject.Instantiate(m_SkillItemPrefab);
            buttonSkill.Setup(dataSkillList[idx], ButtonSkill.EState.Normal, ButtonSkill.ELevel.NoLevel, ButtonSkill.EName.NoName, ButtonSkill.ESelection.Unselected, OnSkillClicked);
            //instantiate the skill at location -- note that we use false for parameter 3 (worldPositionStays)
            buttonSkill.transform.SetParent(m_SkillsContainer.transform, false);
        }
    }

    private void OnSkillClicked(ButtonSkill aButtonSkill)
    {
        aButtonSkill.ToggleSelection();

        // Toggle example: clicking A and then B gives [A, B], and clicking A again gives [B]; the
        // carousel is refiltered and refreshed each time.
        string skillId = aButtonSkill.Skill.Id;
        if (m_SkillFilter.Contains(skillId))
        {
            m_SkillFilter.Remove(skillId);
        }
        else
        {
            m_SkillFilter.Add(skillId);
        }

        m_Carousel.FilterAgentsBySkills(m_SkillFilter);
        m_Carousel.Refresh();
    }

    private void OnAgentChanged()
    {
        // Full rebuild of the agents and the hire panel, re-sorted with the current filter; the
        // focused element is not reset here.
        m_Carousel.Clear();
        m_HireAgentPanels.Clear();
        PopulateCarousel();
    }

    private void OnRollSkillAgent(Agent aAgent)
    {
        PanelAgentAgency panelAgentRandom = m_Carousel.GetAgentById(aAgent.UniqueId);
        if (panelAgentRandom != null)
        {
            panelAgentRandom.UpdateSkill();
        }
    }

    public void OnFiltersButtonClicked()
    {
        // Skill buttons are built on the first opening and reused afterwards.
        if (m_FiltersInit == false)
        {
            PopulateSkillsScrollList();
            m_FiltersInit = true;
        }

        // isVisible is the state to switch to, the inverse of the animator's current flag.
        bool isVisible = m_FilterAnimator.GetBool(PARAM_ANIM_FILTER_VISIBLE) == false;

        // Plays the intro sound when opening and the outro sound when closing.
        Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND, isVisible == false ? SoundStringHolder.SCREEN_POPUP_OUTRO : SoundStringHolder.SCREEN_POPUP_INTRO);

        // The back-button handle follows visibility, so the back button closes an open filter
        // panel.
        ManageSubMenuBackButtonScript(isVisible);
        m_FilterAnimator.SetBool(PARAM_ANIM_FILTER_VISIBLE, isVisible);
    }

    private void OnTravelShuttleComplete(TravelShuttleAction aAction)
    {
        // Only trips ending at ALPHA_ID change agent states; other destinations leave them as they
        // are.
        if (aAction.DestinationId != SpaceMapManager.ALPHA_ID)
        {
            return;
        }

        List<BaseContainerEquipable> agentInsidePod = aAction.Shuttle.GetItems(EItemCategory.Agent);

        for (int idx = 0; idx < agentInsidePod.Count; ++idx)
        {
            // Agents in the shuttle are set back to Normal and their panels refreshed; an agent
            // with no carousel data is skipped.
            PanelAgentAgencyData data = m_Carousel.GetAgentDataById(agentInsidePod[idx].UniqueId);
            if (data != null)
            {
                data.State = PanelAgentAgency.EState.Normal;
                m_Carousel.RefreshElement(data);
            }
        }
    }

    private void OnAgentSkillSlotClicked(Agent aAgentRandom, int aSlotIndex)
    {
        OpenAgentSkillsScreen(aAgentRandom, aSlotIndex);
    }

    /// <summary>
    /// Only Normal and Training panels open the skills screen, at slot 0; clicks on panels in other
    /// states, such as Hire or Busy, do nothing.
    /// </summary>
    private void OnPanelClicked(PanelAgentAgencyData aData)
    {
        //open agent skills screen
        if (aData.State == PanelAgentAgency.EState.Normal || aData.State == PanelAgentAgency.EState.Training)
        {
            OpenAgentSkillsScreen(aData.Agent, 0);
        }
    }

    private void OpenAgentSkillsScreen(Agent aAgentRandom, int aSelectedSkillSlotIndex)
    {
        // Parameters are an object array of the agent followed by the selected skill slot index.
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CHANGE_CURRENT, EScreen.AgentSkills, new object[] { aAgentRandom, aSelectedSkillSlotIndex });
    }

    private void OnAgentEquipSlotClicked(Agent aAgentRandom, int aSlotNb)
    {
        // AgentEquipScreen.Setup reads this array as the agent at index 0 and the boxed slot
        // number at index 1.
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CHANGE_CURRENT, EScreen.AgentEquip, new object[] { aAgentRandom, aSlotNb });
    }

    /// <summary>
    /// Used by the static console commands before they close the screen.
    /// </summary>
    public void ClearCarousel()
    {
        m_Carousel.Clear();
    }

    [CheatAttribute("Agency", "Add one random agent")]
    static void AddOneRandomAgent()
    {
        // The agency screen is cleared, closed and deactivated first. Close unregisters it from
        // CDCore, so it is not registered while the agent is added, and the Setup below rebuilds
        // the carousel once from the inventory.
        BaseScreen agencyScreen = Manager.Screen.GetScreen(EScreen.AgencyScreen);
        if (agencyScreen)
        {
            ((AgencyScreen)agencyScreen).ClearCarousel();
            agencyScreen.Close();
            agencyScreen.gameObject.SetActive(false);
        }

        Race race = Manager.Race.RollNewAgentRace();

        List<TemplateId> templateRandomAgent = TemplateConfig.GetRace(race.Data.Id).AgentTemplates;
        // Random.Range with ints excludes the upper bound, so the index lies in 0..Count-1.
        int randomValue = UnityEngine.Random.Range(0, templateRandomAgent.Count);
        TAgentRandom template = TemplateConfig.GetAgentRandom(templateRandomAgent[randomValue].Id);
        Agent newAgent = Manager.Inventory.Create(template) as Agent;
        // Tier is rolled with the BlackMarket method here, while AddOneLegendaryAgent forces
        // ERarity.Legendary.
        newAgent.RollAgentTier(ERollRarityMethod.BlackMarket);
        Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_ADD, new DispatchAddItemContent(newAgent, EventReasons.ItemBought, "Cheat Console", "From a cheat"));

        if (agencyScreen)
        {
            agencyScreen.gameObject.SetActive(true);
            agencyScreen.Open();
            // An empty argument makes Setup focus the first carousel element.
            agencyScreen.Setup(string.Empty);
        }
    }

    [CheatAttribute("Agency", "Add one legendary agent")]
    static void AddOneLegendaryAgent()
    {
        // Same sequence as AddOneRandomAgent, except that the tier is forced to Legendary.
        BaseScreen agencyScreen = Manager.Screen.GetScreen(EScreen.AgencyScreen);
        if (agencyScreen)
        {
            ((AgencyScreen)agencyScreen).ClearCarousel();
            agencyScreen.Close();
            agencyScreen.gameObject.SetActive(false);
        }

        Race race = Manager.Race.RollNewAgentRace();

        List<TemplateId> templateRandomAgent = TemplateConfig.GetRace(race.Data.Id).AgentTemplates;
        int randomValue = UnityEngine.Random.Range(0, templateRandomAgent.Count);
        TAgentRandom template = TemplateConfig.GetAgentRandom(templateRandomAgent[randomValue].Id);
        Agent newAgent = Manager.Inventory.Create(template) as Agent;
        newAgent.RollAgentTier(ERarity.Legendary);
        Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_ADD, new DispatchAddItemContent(newAgent, EventReasons.ItemBought, "Cheat Console", "From a cheat"));

        if (agencyScreen)
        {
            agencyScreen.gameObject.SetActive(true);
            agencyScreen.Open();
            agencyScreen.Setup(string.Empty);
        }
    }

    [CheatAttribute("Time", "Complete Training actions")]
    public static void Cheat_CompleteTrainingActions()
    {
        TimedActionManager actionManager = Manager.TimedAction;
        // Collects every timed action that is a TrainingAction and runs each one immediately.
        List<BaseTimedAction> allTrainingActions = actionManager.FindAll((BaseTimedAction aX) => aX is TrainingAction);
        foreach (BaseTimedAction action in allTrainingActions)
        {
            action.ExecuteNow();
        }
    }
}
