/*
 * Drives a screen where the player picks one of their shuttles, assigns agents to its crew slots
 * and launches it toward a sub-zone. Setup receives the target SubZone, builds the reusable child
 * panels once, fills a master list of every inventory agent, registers listeners and hands the
 * shuttle list to the shuttle displayer. The displayer's OnShipDisplayed then drives agent
 * filtering, crew display, the power and skill panels and the launch button. A choose mode (None,
 * Add, Edit) records whether the agent carousel is open and what a pick should do, and every equip
 * or unequip is sent as a dispatcher command followed by a redraw of the affected panels.
 */
using allalor.common.patterns;
using allalor.localization.driver;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class AssignCrewScreen : BaseScreen
{
    /// <summary>
    /// Animator bool parameter set by SetAnimatorAgentMode; true while the agent-choosing carousel
    /// is meant to be shown.
    /// </summary>
    public static readonly string STATE_SUBSCREEN = "isSubscreen";

    /// <summary>
    /// Add means a pick goes into the first empty crew slot; Edit means a pick replaces the crew
    /// member held in m_EditedAgentData; None means the carousel is closed.
    /// </summary>
    private enum EChooseMode
    {
        None,
        Add,
        Edit
    }

    [SerializeField]
    private PanelShuttleCrew m_PanelShuttleCrewPrefab;
    [SerializeField]
    private RectTransform m_PanelShuttleCrewContainer;

    [SerializeField]
    private AssignCrewShuttleCrewDisplayer m_ShuttleCrewDisplayer;

    [SerializeField]
    private EnergyTransactionButton m_LaunchButton;

    [SerializeField]
    private Animator m_Animator;

    [Header("Available agents")]
    [SerializeField]
    private CarouselAgentCrew m_AvailableAgentsCarousel;
    [SerializeField]
    private AgentCrewCarouselSorter m_AvailableAgentsCarouselSorter;
    [SerializeField]
    private PanelAgentCrew m_EquippedAgentPrefab;
    [SerializeField]
    private RectTransform m_EquippedAgentContainer;

    [Header("Headers")]
    [SerializeField]
    private RectTransform m_AssignCrewHeader;
    [SerializeField]
    private RectTransform m_ChooseAgentHeader;

    [SerializeField]
    private Button m_ChooseAgentBackButton;

    [SerializeField]
    private Button m_AssignCrewBackButton;

    [SerializeField]
    private ButtonSkill m_ButtonSkillPrefab;
    [SerializeField]
    private RectTransform m_ButtonSkillContainer;

    [Header("PowerEfficiency")]
    [SerializeField]
    private PowerEfficiencyPanel m_PowerEfficiencyPanelPrefab;
    [SerializeField]
    private RectTransform m_PowerEfficiencyContainer;

    [Header("Localization")]
    [SerializeField]
    private TextMeshProUGUI m_Title;

    [Header("Tutorial")]
    [SerializeField]
    private TutorialElement m_ShuttleTutorial;

    private EChooseMode m_ChooseMode;
    /// <summary>
    /// Crew entry being replaced in Edit mode. OnCrewAgentSelected sets it, OnUnequipSelectedAgent
    /// clears it, and CompareRecommendedSkills uses it as the "old" side of each skill comparison.
    /// </summary>
    private PanelAgentCrewData m_EditedAgentData;

    /// <summary>
    /// Index into m_Ships of the shuttle last reported by OnShuttleDisplayed. Launch, recall,
    /// filtering and the launch button use it, while crew edits read
    /// m_ShuttleDisplayer.CurrentShipIndex instead.
    /// </summary>
    private int m_ShipIndex;
    private List<BaseItem> m_Ships;
    private DSubZone m_SubZoneData;
    /// <summary>
    /// Sorted snapshot of all agents' carousel data. FilterAvailableAgents restores the carousel's
    /// DataList from it before removing entries, so an agent filtered out for one shuttle reappears
    /// when another shuttle is shown.
    /// </summary>
    private List<PanelAgentCrewData> m_AllAvailableAgentsData = new List<PanelAgentCrewData>();

    private ButtonSkill[] m_ButtonSkillArray;

    private PanelShuttleCrew m_ShuttleDisplayer;
    private PanelAgentCrew m_EquippedAgent;
    private PowerEfficiencyPanel m_PowerEfficiencyPanel;
    /// <summary>
    /// Keeps RegisterEvent from adding every listener a second time when Setup runs again on the
    /// same instance.
    /// </summary>
    private bool m_IsEventRegistered;

    public override void Setup(object aInfo)
    {
        // aInfo must be a SubZone, since it is cast at the line setting m_SubZoneData and the cast
        // throws on any other type.
        base.Setup(aInfo);

        // The equipped-agent, shuttle and power panels are instantiated only on the first Setup
        // and reused afterwards; skill buttons and agent data are rebuilt on every call.
        if (m_EquippedAgent == null)
        {
            m_EquippedAgent = Instantiate(m_EquippedAgentPrefab);
            m_EquippedAgent.transform.SetParent(m_EquippedAgentContainer, false);
            // The equipped panel starts with empty data and caching turned off; later picks reach
            // it through its Setup method rather than a new data object.
            PanelAgentCrewData data = new PanelAgentCrewData();
            data.UseCache = false;
            m_EquippedAgent.SetData(data);
            m_EquippedAgent.SetState(PanelAgentCrew.EState.Equipped);
        }

        if (m_ShuttleDisplayer == null)
        {
            m_ShuttleDisplayer = Instantiate(m_PanelShuttleCrewPrefab);
            m_ShuttleDisplayer.transform.SetParent(m_PanelShuttleCrewContainer, false);
        }

        if (m_PowerEfficiencyPanel == null)
        {
            m_PowerEfficiencyPanel = Instantiate(m_PowerEfficiencyPanelPrefab);
            m_PowerEfficiencyPanel.transform.SetParent(m_PowerEfficiencyContainer, false);
        }

        m_SubZoneData = ((SubZone)aInfo).Data;

        CreateButtonSkill();

        // Must run before SetupShip, because showing a shuttle filters the carousel from
        // m_AllAvailableAgentsData, which this call fills.
        FillAvailableAgentsList();

        if (!m_IsEventRegistered)
        {
            // Registration needs m_ShuttleDisplayer and m_EquippedAgent, so it follows their
            // creation above and precedes SetupShip so OnShipDisplayed is already subscribed.
            RegisterEvent();
            m_IsEventRegistered = true;
        }

        SetupShip();
        SetupInitialLayout();

        RefreshLaunchButton();
    }

    void OnDestroy()
    {
        // Leaves the dispatcher and removes the UI and localization listeners when the screen
        // object is destroyed.
        UnregisterEvent();
    }

    private void RegisterEvent()
    {
        m_ShuttleDisplayer.OnShipDisplayed.AddListener(OnShuttleDisplayed);

        m_ShuttleCrewDisplayer.OnAddButtonClicked.AddListener(OnAddAgentButtonClicked);
        m_ShuttleCrewDisplayer.OnCrewAgentSelected.AddListener(OnCrewAgentSelected);

        m_ChooseAgentBackButton.onClick.AddListener(OnChooseAgentBackButtonClicked);
        m_AssignCrewBackButton.onClick.AddListener(OnAssignCrewBackButtonClicked);

        m_EquippedAgent.OnUnequipAgent.AddListener(OnUnequipSelectedAgent);

        m_AvailableAgentsCarousel.OnDataFocusChange += OnAvailableAgentsCarouselFocusChange;
        m_AvailableAgentsCarousel.OnViewInstanceCreated += OnAvailableAgentViewCreated;

		Singleton<LocalizationDriver>.Instance.OnCultureChanged += OnCultureChange;
    }

    public override void Close()
    {
        // Turns 3D rendering back on; the SCREEN_OPEN report in OnReport turned it off while this
        // screen is shown.
        Manager.CDCore.BroadcastCommand(CDDispatchId.ENABLE_3D_RENDERING, true);
        base.Close();
    }

    private void OnAvailableAgentViewCreated(PanelAgentCrew aPanel)
    {
        aPanel.OnSelectAgent.AddListener(OnAvailableAgentSelected);
    }

    public override void OnCommand(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.EXECUTE_BACK_BUTTON_CODE:
                // Param 0 is cast to EBackButtonHandle; ManageSubMenuBackButtonAction ignores
                // handles that belong to other screens.
                ManageSubMenuBackButtonAction((EBackButtonHandle)aCDDispatch.m_Params[0]);
                break;
            default:
                base.OnCommand(aCDDispatch);
                break;
        }
    }

    /// <summary>
    /// Handle global events like timed actions ended
    /// </summary>
    /// <param name="aDispatch"></param>
    public override void OnReport(CDDispatch aDispatch)
    {
        // A finished timed action can change which agents are locked, so it is routed to
        // OnTimedActionCompleted; other reports except SCREEN_OPEN fall through to the base class.
        CDDispatchId dispatchId = aDispatch.m_DispatchID;
        if (dispatchId == CDDispatchId.TIMED_ACTION_COMPLETE)
        {
            OnTimedActionCompleted((BaseTimedAction)aDispatch.m_Params[0]);
        }
        else if (dispatchId == CDDispatchId.SCREEN_OPEN)
        {
            Manager.CDCore.BroadcastCommand(CDDispatchId.ENABLE_3D_RENDERING, false);
        }
        else
        {
            base.OnReport(aDispatch);
        }
    }

    private void OnTimedActionCompleted(BaseTimedAction aTimedAction)
    {
        // Only a TravelShuttleAction whose destination is ALPHA_ID triggers work, and only while
        // the carousel is open; it refilters agents against the current shuttle so their Locked
        // flags match shuttle availability.
        if (aTimedAction != null && aTimedAction is TravelShuttleAction)
        {
            TravelShuttleAction travelShuttleAction = (TravelShuttleAction)aTimedAction;
            if (travelShuttleAction.DestinationId == SpaceMapManager.ALPHA_ID && m_ChooseMode != EChooseMode.None)
            {
                Shuttle shuttle = (Shuttle)m_Ships[m_ShipIndex];

                FilterAvailableAgents(shuttle);
            }
        }
    }

    /// <summary>
    /// Destroys any buttons from a previous Setup, then creates exactly four. That count caps how
    /// many recommended skills UpdateRecommendedSkills can show.
    /// </summary>
    private void CreateButtonSkill()
    {
        if (m_ButtonSkillArray != null)
        {
            for (int i = 0; i < m_ButtonSkillArray.Length; i++)
            {
                Destroy(m_ButtonSkillArray[i].gameObject);
            }
        }
        m_ButtonSkillArray = new ButtonSkill[4];
        for (int i = 0; i < m_ButtonSkillArray.Length; i++)
        {
            m_ButtonSkillArray[i] = Instantiate(m_ButtonSkillPrefab);
            m_ButtonSkillArray[i].transform.SetParent(m_ButtonSkillContainer, false);
        }
    }

    /// <summary>
    /// Sets only the focused entry to Focused and all others to Normal, refreshing just the views
    /// whose state changed. aDataIndex must be a valid DataList index, since it is read directly
    /// for the skill comparison.
    /// </summary>
    private void OnAvailableAgentsCarouselFocusChange(int aDataIndex)
    {
        for (int i = 0; i < m_AvailableAgentsCarousel.DataList.Count; i++)
        {
            PanelAgentCrew.EState newState = i == aDataIndex ? PanelAgentCrew.EState.Focused : PanelAgentCrew.EState.Normal;
            PanelAgentCrewData data = m_AvailableAgentsCarousel.DataList[i];
            if (data.State != newState)
            {
                data.State = newState;
                m_AvailableAgentsCarousel.TryRefreshView(i);
            }
        }

        CompareRecommendedSkills(m_AvailableAgentsCarousel.DataList[aDataIndex].Agent);
    }

    /// <summary>
    /// For each button holding a skill, looks up that skill id on the edited crew agent (old) and
    /// on the candidate (new). In Add mode m_EditedAgentData is null, so every comparison has a
    /// null old side; a null candidate gives a null new side. Buttons without a skill receive
    /// Compare(null, null).
    /// </summary>
    private void CompareRecommendedSkills(Agent aAgent)
    {
        for (int i = 0; i < m_ButtonSkillArray.Length; i++)
        {
            if (m_ButtonSkillArray[i].Skill != null)
            {
                string id = m_ButtonSkillArray[i].Skill.Id;
                DSkill oldSkill = (m_EditedAgentData != null && m_EditedAgentData.Agent != null) ? m_EditedAgentData.Agent.GetSkill(id, true) : null;
                DSkill newSkill = (aAgent != null) ? aAgent.GetSkill(id, true) : null;
                m_ButtonSkillArray[i].Compare(oldSkill, newSkill);
            } else
            {
                m_ButtonSkillArray[i].Compare(null, null);
            }
        }
    }

    private void SetupShip()
    {
        // Every shuttle in the inventory is listed, and the sub-zone id is passed with it; the
        // panel button is switched off so the shuttle panel only displays.
        m_Ships = Manager.Inventory.TryGetItems(EItemCategory.Shuttle);
        m_ShuttleDisplayer.Setup(m_Ships, m_SubZoneData.Id);
        m_ShuttleDisplayer.PanelButton.interactable = false;

        if (Manager.Tutorial.IsTutorialPlaying)
        {
            // During the tutorial the shuttle panel button receives the tutorial element so the
            // tutorial can target it.
            m_ShuttleDisplayer.PanelButton.InjectTutorialElement(m_ShuttleTutorial);
        }
    }

    /// <summary>
    /// The screen always opens on the crew view: carousel hidden, assign-crew header shown,
    /// choose-agent header hidden.
    /// </summary>
    private void SetupInitialLayout()
    {
        m_AvailableAgentsCarousel.gameObject.SetActive(false);
        m_AssignCrewHeader.gameObject.SetActive(true);
        m_ChooseAgentHeader.gameObject.SetActive(false);
    }

    private void RefreshLaunchButton()
    {
        // With no shuttles there is nothing to index, so the button is left as it was.
        if (m_Ships.Count <= 0) { return; }
        Shuttle shuttle = (Shuttle)m_Ships[m_ShipIndex];
        // The button gets the travel cost from the shuttle to the sub-zone, the shuttle, a launch
        // callback, a recall callback for the energy popup and a predicate it can call to decide
        // interactability.
        m_LaunchButton.Setup(Manager.SpaceMap.GetTravelCost(shuttle, m_SubZoneData.Id), shuttle, BtnLaunch_OnClick, OnRecallShuttleEnergyPopup, IsLaunchBtnInteractable);
    }

    private void OnRecallShuttleEnergyPopup()
    {
        // Closes this screen before asking the space map to recall the currently indexed shuttle.
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CLOSE, EScreen.AssignCrew);
        Manager.CDCore.BroadcastCommand(CDDispatchId.SPACEMAP_SHUTTLE_RECALL, ((Shuttle)m_Ships[m_ShipIndex]));
    }

    private bool IsLaunchBtnInteractable()
    {
        Shuttle shuttle = (Shuttle)m_Ships[m_ShipIndex];

        // Launch is allowed only with at least one agent aboard; an empty crew returns false.
        return shuttle != null && shuttle.GetAgents().Count > 0;
    }

    private void DisplaySubZoneData(DSubZone aSubZoneData)
    {
        Shuttle shuttle = (Shuttle)m_Ships[m_ShuttleDisplayer.CurrentShipIndex];

        // Shows the shuttle's total Power stat truncated to an int against the sub-zone's power
        // level.
        m_PowerEfficiencyPanel.Setup((int)shuttle.GetTotalStat(ECharacteristic.Power).Total, aSubZoneData.PowerLevel, true);
        m_PowerEfficiencyPanel.SetImages(null, null, null);

        // Writes only the localized sub-zone name; OnCultureChange instead inserts it into the
        // UI_AssignCrew_Title_Area format.
        m_Title.text = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.content, aSubZoneData.Name);

        UpdateRecommendedSkills();
    }

    private void OnCultureChange(LanguageAndCulture aPreviousLanguage, LanguageAndCulture aNewLanguage)
    {
        // Rebuilds the title for the new language by substituting the localized sub-zone name into
        // the general-section title format.
        string locatedName = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.content, m_SubZoneData.Name);
        string titleFormat = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general, "UI_AssignCrew_Title_Area");
        m_Title.text = string.Format(titleFormat, locatedName);
    }

    private void UpdateRecommendedSkills()
    {
        Shuttle shuttle = (Shuttle)m_Ships[m_ShuttleDisplayer.CurrentShipIndex];

        Dictionary<string, int> crewSkillsFoundBySelection;
        // The shuttle reports its crew level for each recommended skill; a level of 0 means no
        // crew member has that skill.
        shuttle.GetCrewSkillLevelsBySelection(m_SubZoneData.RecommendedSkills, out crewSkillsFoundBySelection);
        
        int buttonSkillIndex = 0;
        // Buttons are filled in dictionary enumeration order and the loop stops after the fourth,
        // so further recommended skills are not shown.
        foreach (KeyValuePair<string, int> kvp in crewSkillsFoundBySelection)
        {
            if (buttonSkillIndex >= m_ButtonSkillArray.Length)
            {
                break;
            }

            // A level of 0 shows state None, any other level EqualRequiered; the numeric level is
            // then written on the button.
            ButtonSkill.EState state = kvp.Value == 0 ? ButtonSkill.EState.None : ButtonSkill.EState.EqualRequiered;

            ButtonSkill.ELevel level = ButtonSkill.ELevel.Level;
            m_ButtonSkillArray[buttonSkillIndex].Setup(TemplateConfig.GetSkill(kvp.Key), state, level, ButtonSkill.EName.NoName, ButtonSkill.ESelection.Unselected);
            m_ButtonSkillArray[buttonSkillIndex].SetLevel(kvp.Value);

            buttonSkillIndex++;
        }
    }

    private void FillAvailableAgentsList()
    {
        // Clears the carousel and builds fresh data for every agent in the inventory, each tagged
        // with the sub-zone's recommended skills.
        List<BaseItem> agents = Manager.Inventory.TryGetItems(EItemCategory.Agent);
        m_AvailableAgentsCarousel.DataList.Clear();

        for (int i = 0; i < agents.Count; i++)
        {
            Agent agent = (Agent)agents[i];
            PanelAgentCrewData data = new PanelAgentCrewData(agent);
            data.State = PanelAgentCrew.EState.Normal;
            data.RequieredSkill = m_SubZoneData.RecommendedSkills;

            m_AvailableAgentsCarousel.AddData(data);

            if (Manager.Tutorial.IsTutorialPlaying)
            {
                data.IsTutorialPanel = true;
            }
        }

        // Sorting happens before the snapshot, so m_AllAvailableAgentsData keeps power-descending
        // order and every later filter starts from that order.
        SortCarousel();
        m_AllAvailableAgentsData.Clear();
        m_AllAvailableAgentsData.AddRange(m_AvailableAgentsCarousel.DataList);
    }

    private void SortCarousel()
    {
        // Orders the carousel data by power, highest first, then recomputes the focus because
        // entries may have moved.
        m_AvailableAgentsCarouselSorter.Sort(ESortType.PowerDescendant, false);
        m_AvailableAgentsCarousel.RefreshFocus();
    }

    private void UnregisterEvent()
    {
        // The dispatcher and the localization singleton are checked for null because they may
        // already be gone during teardown.
        if (Manager.CDCore != null)
        {
            Manager.CDCore.Unregister(this);
        }

        m_ShuttleDisplayer.OnShipDisplayed.RemoveListener(OnShuttleDisplayed);

        m_ShuttleCrewDisplayer.OnAddButtonClicked.RemoveListener(OnAddAgentButtonClicked);
        m_ShuttleCrewDisplayer.OnCrewAgentSelected.RemoveListener(OnCrewAgentSelected);

        m_ChooseAgentBackButton.onClick.RemoveListener(OnChooseAgentBackButtonClicked);
        m_AssignCrewBackButton.onClick.RemoveListener(OnAssignCrewBackButtonClicked);

        m_AvailableAgentsCarousel.OnDataFocusChange -= OnAvailableAgentsCarouselFocusChange;

		if(Singleton<LocalizationDriver>.Instance != null)
		{
			Singleton<LocalizationDriver>.Instance.OnCultureChanged -= OnCultureChange;
		}
    }

    private void OnAvailableAgentSelected(PanelAgentCrewData aSelectedAgentData)
    {
        // Loads the picked agent into the equipped panel, then FinishAgentSelection applies it
        // according to the mode that was open.
        m_EquippedAgent.Setup(aSelectedAgentData.Agent, m_SubZoneData.RecommendedSkills);
        m_EquippedAgent.SetState(PanelAgentCrew.EState.Normal);
        FinishAgentSelection();
    }

    private void OnShuttleDisplayed(int aShipIndex)
    {
        // The crew displayer is hidden when the player owns no shuttle, and nothing else is
        // refreshed in that case.
        m_ShuttleCrewDisplayer.gameObject.SetActive(m_Ships.Count > 0);

        if (m_Ships.Count <= 0) { return; }

        // Stores the index first, since the refreshes below and RefreshLaunchButton read
        // m_Ships[m_ShipIndex].
        m_ShipIndex = aShipIndex;
        Shuttle shuttle = (Shuttle)m_Ships[m_ShipIndex];

        FilterAvailableAgents(shuttle);

        m_ShuttleCrewDisplayer.DisplayShuttleCrew(shuttle, m_SubZoneData);

        DisplaySubZoneData(m_SubZoneData);

        RefreshLaunchButton();
    }

    private void FilterAvailableAgents(Shuttle aShuttle)
    {
        // Works on the carousel's own list: it is reset to the full snapshot, then trimmed in
        // place.
        List<PanelAgentCrewData> availableAgents = m_AvailableAgentsCarousel.DataList;
        availableAgents.Clear();
        availableAgents.AddRange(m_AllAvailableAgentsData);

        // filter
        for (int i = availableAgents.Count - 1; i >= 0; i--)
        {
            BaseContainerEquipable curEquippedAgentContainer = availableAgents[i].Agent.EquippedOnItem;
            bool isAgentMatchingItem = curEquippedAgentContainer == null || curEquippedAgentContainer.UniqueId != aShuttle.UniqueId;
            if (!isAgentMatchingItem)
            {
                availableAgents.RemoveAt(i);
            }

            if (isAgentMatchingItem)
            {
                PanelAgentCrewData agentData = availableAgents[i];
                if (agentData != null && curEquippedAgentContainer != null)
                {
                    Shuttle equippedShuttle = (Shuttle)curEquippedAgentContainer;
                    agentData.Locked = !equippedShuttle.IsAvailable;
                } else
                {
                    agentData.Locked = agentData.Agent.TrainingAction != null;
                }
            }
        }
        m_AvailableAgentsCarousel.RefreshViewElements();
    }

    /// <summary>
    /// Linear search by UniqueId over the current, filtered carousel data, so an agent removed by
    /// the filter or a null agent yields null.
    /// </summary>
    private PanelAgentCrewData GetAvailableAgentData(Agent aAgent)
    {
        if (aAgent == null) { return null; }

        for (int i = 0; i < m_AvailableAgentsCarousel.DataList.Count; i++)
        {
            if (m_AvailableAgentsCarousel.DataList[i].Agent.UniqueId == aAgent.UniqueId)
            {
                return m_AvailableAgentsCarousel.DataList[i];
            }
        }

        return null;
    }

    private void RemoveAvailableAgent(PanelAgentCrewData aAgentData)
    {
        // Removes the agent from the carousel once it joins the crew, then redraws the views.
        m_AvailableAgentsCarousel.RemoveData(aAgentData);
        m_AvailableAgentsCarousel.RefreshViewElements();
    }

    private void AddAvailableAgent(PanelAgentCrewData aAgentData)
    {
        // Re-sorts after adding so an agent returned from the crew takes its power-ordered place.
        m_AvailableAgentsCarousel.AddData(aAgentData);
        SortCarousel();
        m_AvailableAgentsCarousel.RefreshViewElements();
    }

    private void OnAddAgentButtonClicked()
    {
        // Opens the carousel for an empty slot, refilters for the current shuttle and clears the
        // equipped panel so it shows the Add state.
        SetChooseAgentMode(EChooseMode.Add);
        FilterAvailableAgents((Shuttle)m_Ships[m_ShipIndex]);
        m_EquippedAgent.SetState(PanelAgentCrew.EState.Add);
        m_EquippedAgent.Setup(null, null);
    }

    private void OnCrewAgentSelected(PanelAgentCrewData aAgentData)
    {
        // Unlike Add, this does not refilter; it loads the crew member into the equipped panel and
        // remembers its data for replacement and skill comparison.
        SetChooseAgentMode(EChooseMode.Edit);
        m_EquippedAgent.Setup(aAgentData.Agent, m_SubZoneData.RecommendedSkills);
        m_EquippedAgent.SetState(PanelAgentCrew.EState.Equipped);
        m_EditedAgentData = aAgentData;
    }

    /// <summary>
    /// Clearing the panel then finishing means, in Edit mode, EditCrewAgent receives null data and
    /// unequips the edited agent. m_EditedAgentData is cleared only afterwards because
    /// EditCrewAgent reads it.
    /// </summary>
    private void OnUnequipSelectedAgent(PanelAgentCrewData aAgentRandom)
    {
        m_EquippedAgent.Setup(null, null);
        FinishAgentSelection();
        m_EditedAgentData = null;
        UpdateRecommendedSkills();
    }

    private void OnChooseAgentBackButtonClicked()
    {
        // When the back-button feature is still locked, the button offers the quit-game
        // confirmation instead of closing the carousel.
        if (Manager.FeaturesUnlock.IsFeatureUnlocked(EGameFeature.BackButton))
        {
            SetChooseAgentMode(EChooseMode.None);
            UpdateRecommendedSkills();
        }
        else
        {
            Manager.BackButtonManager.ShowQuitGameConfirmation();
        }
    }

    private void FinishAgentSelection()
    {
        // The mode is captured before SetChooseAgentMode resets it to None; the branch below
        // depends on it.
        EChooseMode previousMode = m_ChooseMode;
        SetChooseAgentMode(EChooseMode.None);

        Agent selectedAgent = m_EquippedAgent.Data.Agent;
        PanelAgentCrewData selectedAgentData = GetAvailableAgentData(selectedAgent);

        // Before equipping here, the picked agent is removed from every other shuttle, so it ends
        // up on this shuttle alone.
        if (selectedAgent != null)
        {
            UnequipAgentOnOtherShuttles(selectedAgent, m_ShuttleDisplayer.CurrentShipIndex);
        }

        if (previousMode == EChooseMode.Add)
        {
            AddAgentToCrew(selectedAgentData);
        }
        else if (previousMode == EChooseMode.Edit)
        {
            EditCrewAgent(selectedAgentData);
        }

        UpdateRecommendedSkills();
        RefreshLaunchButton();
    }

    /// <summary>
    /// Skips the shuttle being edited and checks only slots whose AllowedCategory includes Agent
    /// and that hold an item. Each other shuttle stops at its first match.
    /// </summary>
    private void UnequipAgentOnOtherShuttles(Agent aAgentRandom, int aShuttleIndex)
    {
        for (int otherShuttleIndex = 0; otherShuttleIndex < m_Ships.Count; otherShuttleIndex++)
        {
            if (otherShuttleIndex == aShuttleIndex) { continue; }

            Shuttle curShuttle = (Shuttle)m_Ships[otherShuttleIndex];
            for (int equipIndex = 0; equipIndex < curShuttle.EquippedItemArray.Length; equipIndex++)
            {
                bool hadItemEquipIndex = (curShuttle.EquippedItemArray[equipIndex].AllowedCategory & EItemCategory.Agent) != 0;
                if (!hadItemEquipIndex || curShuttle.EquippedItemArray[equipIndex].Item == null)
                {
                    continue;
                }
                bool IsEquipItemRandomTest = curShuttle.EquippedItemArray[equipIndex].Item.UniqueId == aAgentRandom.UniqueId;
                if (IsEquipItemRandomTest)
                {
                    UnequipAgent(curShuttle, equipIndex);
                    break;
                }
            }
        }
    }

    private void UnequipAgent(Shuttle aShuttle, int aAgentIndex)
    {
        // After freeing the slot, each later occupied agent slot is moved into the gap. Example:
        // agents in slots 3, 4 and 5 with 3 removed: 4 moves to 3 and equipIndex becomes 4, then 5
        // moves to 4, leaving no gap.
        Manager.CDCore.BroadcastCommand(CDDispatchId.UNEQUIP_ITEM, aShuttle, aAgentIndex);

        int equipIndex = aAgentIndex;
        for (int newAgentIndex = aAgentIndex + 1; newAgentIndex < aShuttle.EquippedItemArray.Length; newAgentIndex++)
        {
            bool hasItemNeqAgentEquipIndex = (aShuttle.EquippedItemArray[newAgentIndex].AllowedCategory & EItemCategory.Agent) != 0;
            if (hasItemNeqAgentEquipIndex)
            {
                BaseContainerEquipable item = aShuttle.EquippedItemArray[newAgentIndex].Item;
                if (item != null)
                {
                    Manager.CDCore.BroadcastCommand(CDDispatchId.UNEQUIP_ITEM, aShuttle, newAgentIndex);
                    Manager.CDCore.BroadcastCommand(CDDispatchId.EQUIP_ITEM, aShuttle, item, equipIndex);
                    equipIndex = newAgentIndex;
                }
            }
        }

        m_ShuttleDisplayer.RefreshAgentIcons(true);
    }

    private int GetFirstEmptyAgentSlot(Shuttle aShuttle)
    {
        // Agent slots start right after the shuttle's item slots and span CrewSize entries.
        // Example: 2 item slots and crew size 3 checks slots 2, 3 and 4; if all are full it
        // returns 4, the last crew slot.
        int currentSlotIndex = aShuttle.Data.ShuttleItemSlotCount;
        int maximumSlotIndex = (int)aShuttle.GetTotalStat(ECharacteristic.CrewSize).Total + currentSlotIndex;
        while (currentSlotIndex < maximumSlotIndex)
        {
            if (aShuttle.EquippedItemArray[currentSlotIndex].Item == null)
            {
                return currentSlotIndex;
            }
            currentSlotIndex++;
        }

        return currentSlotIndex - 1;
    }

    private void AddAgentToCrew(PanelAgentCrewData aNewAgentData)
    {
        // Returns without equipping when the picked agent was not found among the carousel data.
        if (aNewAgentData == null || aNewAgentData.Agent == null) { return; }

        Shuttle shuttle = (Shuttle)m_Ships[m_ShuttleDisplayer.CurrentShipIndex];

        // Equips into the first empty crew slot, then refreshes icons, crew list and carousel, and
        // recomputes the power and skill panels.
        Manager.CDCore.BroadcastCommand(CDDispatchId.EQUIP_ITEM, shuttle, aNewAgentData.Agent, GetFirstEmptyAgentSlot(shuttle));

        m_ShuttleDisplayer.RefreshAgentIcons(true);
        m_ShuttleCrewDisplayer.DisplayShuttleCrew(shuttle, m_SubZoneData);
        RemoveAvailableAgent(aNewAgentData);
        DisplaySubZoneData(m_SubZoneData);
    }

    private void EditCrewAgent(PanelAgentCrewData aNewAgentData)
    {
        // Picking the same entry as the one being edited changes nothing.
        if (m_EditedAgentData == aNewAgentData) { return; }

        Shuttle shuttle = (Shuttle)m_Ships[m_ShuttleDisplayer.CurrentShipIndex];

        // The replaced agent goes back to the carousel before its slot is searched for.
        AddAvailableAgent(m_EditedAgentData);

        for (int slotIndex = 0; slotIndex < shuttle.EquippedItemArray.Length; slotIndex++)
        {
            bool hadItemInEquipArrayIndex = (shuttle.EquippedItemArray[slotIndex].AllowedCategory & EItemCategory.Agent) != 0;
            if (!hadItemInEquipArrayIndex || shuttle.EquippedItemArray[slotIndex].Item == null)
            {
                continue;
            }
            if (shuttle.EquippedItemArray[slotIndex].Item.UniqueId == m_EditedAgentData.Agent.UniqueId)
            {
                // A null pick unequips and compacts the slot; otherwise the new agent is equipped
                // into that same slot and leaves the carousel.
                if (aNewAgentData == null)
                {
                    UnequipAgent(shuttle, slotIndex);
                }
                else
                {
                    Manager.CDCore.BroadcastCommand(CDDispatchId.EQUIP_ITEM, shuttle, aNewAgentData.Agent, slotIndex);
                    RemoveAvailableAgent(aNewAgentData);
                }
                break;
            }
        }

        m_ShuttleCrewDisplayer.DisplayShuttleCrew(shuttle, m_SubZoneData);
        DisplaySubZoneData(m_SubZoneData);
    }

    private void SetChooseAgentMode(EChooseMode aChooseMode)
    {
        // Any mode other than None shows the carousel; the carousel is re-sorted on both opening
        // and closing.
        bool isShowingCarousel = aChooseMode != EChooseMode.None;
        SetAnimatorAgentMode(isShowingCarousel);
        m_ChooseMode = aChooseMode;
        SortCarousel();
    }

    private void SetAnimatorAgentMode(bool aIsChoosing)
    {
        // SetBool is skipped while the animator is disabled or not yet initialized.
        if (m_Animator.enabled && m_Animator.isInitialized)
        {
            m_Animator.SetBool(STATE_SUBSCREEN, aIsChoosing);
        }
    }

    private void OnAssignCrewBackButtonClicked()
    {
        // Closes the whole screen only once the back-button feature is unlocked; otherwise the
        // quit confirmation is shown.
        if (Manager.FeaturesUnlock.IsFeatureUnlocked(EGameFeature.BackButton))
        {
            Close();
        }
        else
        {
            Manager.BackButtonManager.ShowQuitGameConfirmation();
        }
    }

    #region Callbacks

    /// <summary>
    /// Launch shuttle
    /// </summary>
    public void BtnLaunch_OnClick()
    {
        // Closing first restores 3D rendering; the launch command then sends the shuttle at
        // m_ShipIndex to the sub-zone id.
        Close();
        Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND, SoundStringHolder.SPACEMAP_SHUTTLE_LAUNCH);
        Manager.CDCore.BroadcastCommand(CDDispatchId.SPACEMAP_LAUNCH_SHUTTLE, (Shuttle)m_Ships[m_ShipIndex], m_SubZoneData.Id);
    }

    private void ManageSubMenuBackButtonAction(EBackButtonHandle aBackButtonId)
    {
        // With the carousel open in Add or Edit mode, back only closes the carousel; in None mode
        // it acts like the screen's own back button.
        if (aBackButtonId == EBackButtonHandle.AssignCrewScren)
        {
            switch (m_ChooseMode)
            {
                case EChooseMode.Add:
                case EChooseMode.Edit:
                    OnChooseAgentBackButtonClicked();
                    break;
                case EChooseMode.None:
                    OnAssignCrewBackButtonClicked();
                    break;
            }
        }
    }

    #endregion
}
