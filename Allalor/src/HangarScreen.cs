/*
 * Builds the hangar as a carousel of panels: one per owned shuttle, one per shuttle build action
 * (still building or ready to claim), and a single trailing panel for starting a new build. Setup
 * restores the saved sort choice from the profile, fills and sorts the carousel, hides the filter
 * menu, starts a repeating spaceship effect timer and hooks culture changes for the regen text.
 * Dispatcher reports then update panels in place: a completed build switches its panel to claim, a
 * claimed shuttle turns its panel normal, and a shuttle returning to the alpha destination has its
 * panel reset. OnDestroy stops the timer and unhooks the culture event.
 */
using System.Collections.Generic;
using UnityEngine;

using allalor.common.patterns;
using allalor.localization.driver;

//-------------------------------------------------------------------------
public class HangarScreen : BaseScreen
{ 
    /// <summary>
    /// Animator bool that drives the filter menu open or closed; OnFiltersButtonClicked also reads
    /// it back as the current visibility.
    /// </summary>
    static readonly string PARAM_ANIM_FILTER_VISIBLE = "isVisible";

    [SerializeField] PanelShuttleHangar m_PanelShuttlePrefab = null;
    [SerializeField] CarouselShuttle m_Carousel = null;   
    [SerializeField] Animator m_FilterAnimator = null;
    [SerializeField] TMPro.TextMeshProUGUI m_TxtRegen = null;
    
    [Header("Sorting")]
    [SerializeField] ShuttleCarouselSorter m_CarouselSorter = null;
    [SerializeField] ButtonGroup m_SortingFiltersGroup = null;
    [SerializeField] SortingFilterButton m_DefaultSortingFilter = null;
    [SerializeField] List<SortingFilterButton> m_AllSortingFilterButtons = null;
    
    [Header("Tutorial")]
    [SerializeField] TutorialElement m_ShuttleTutorialElement = default(TutorialElement);
    [SerializeField] TutorialElement m_ShuttlePowerTutorialElement = default(TutorialElement);
    [SerializeField] TutorialElement[] m_ShuttleEquipTutorialElements = default(TutorialElement[]);
    [SerializeField] TutorialElement m_EmptySlotTutorialElement = default(TutorialElement);

    [Header("Spaceship FX")]
    [SerializeField] Rfloat m_FxInitialDelai = default(Rfloat);
    [SerializeField] Rfloat m_FxDelai = default(Rfloat);

    /// <summary>
    /// Panels created for build actions; OnReport searches them by action reference when a build
    /// completes or is claimed.
    /// </summary>
    List<PanelShuttleHangar> m_BuildingShuttlePanels = null;
    SortingFilterButton m_CurrentSortingFilter = null;
    /// <summary>
    /// Holds only the latest timer, because each completion replaces it with a new one.
    /// </summary>
    Timer m_SpaceshipFxTimer = null;

    //-------------------------------------------------------------------------
    public override void Setup(object aInfo)
    {
        base.Setup(aInfo);

        // The default filter is kept unless a button's descending or ascending sort type matches
        // the profile's saved m_HangarSortType. If several buttons match, the last one in the list
        // wins. Each non-matching button is switched off.
        m_CurrentSortingFilter = m_DefaultSortingFilter;
        foreach (SortingFilterButton filterButton in m_AllSortingFilterButtons)
        {
            if (filterButton.GetSortType(SortingFilterButton.EState.Descending) == Manager.Profile.m_HangarSortType)
            {
                m_CurrentSortingFilter = filterButton;
                m_CurrentSortingFilter.SetState(SortingFilterButton.EState.Descending);
            }
            else if (filterButton.GetSortType(SortingFilterButton.EState.Ascending) == Manager.Profile.m_HangarSortType)
            {
                m_CurrentSortingFilter = filterButton;
                m_CurrentSortingFilter.SetState(SortingFilterButton.EState.Ascending);
            }
            else
            {
                filterButton.SetState(SortingFilterButton.EState.Off);
            }
        }

        // Clicks on any button of the group go through OnSortingFilterButtonClicked.
        m_SortingFiltersGroup.OnButtonClicked += OnSortingFilterButtonClicked;

        // Population order gives owned shuttles, then builds, then the new-build panel;
        // SortCarousel reorders them only when a sort type is set.
        PopulateShuttlePanels();
        PopulateCraftingPanels();
        PopulateEmptyPanels();

        SortCarousel();
        // The filter menu always starts closed when the screen is set up.
        m_FilterAnimator.SetBool(PARAM_ANIM_FILTER_VISIBLE, false);

        StartSpaceShipFx();

        Singleton<LocalizationDriver>.Instance.OnCultureChanged += OnCultureChange;
        RefreshTexts();
    }

    //-------------------------------------------------------------------------
    void OnDestroy()
    {
        // Stops the pending effect timer before the screen goes away.
        m_SpaceshipFxTimer.Unregister();
        m_SpaceshipFxTimer = null;

        // The localization singleton may already be destroyed at teardown, hence the null check.
        if (Singleton<LocalizationDriver>.Instance != null)
        {
            Singleton<LocalizationDriver>.Instance.OnCultureChanged -= OnCultureChange;
        }
    }

    //------------------------------------------------------------------------
    void OnCultureChange(LanguageAndCulture aPreviousLanguage, LanguageAndCulture aNewLanguage)
    {
        RefreshTexts();
    }

    //------------------------------------------------------------------------
    void RefreshTexts()
    {
        string s = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general, "UI_SCREEN_Hangar_EnergyRegenBonus");

        // The localized string is a format pattern, and the global RegenBonusInAlpha fills its
        // placeholder.
        m_TxtRegen.text = string.Format(s, TemplateConfig.GlobalConfig().RegenBonusInAlpha);
    }

    //-------------------------------------------------------------------------
    void OnDisable()
    {
        // Drops the filter menu's back-button entry whenever the screen is disabled.
        ManageSubMenuBackButtonScript(false);
    }

    void PopulateShuttlePanels()
    {
        List<BaseItem> shuttles = Manager.Inventory.TryGetItems(EItemCategory.Shuttle);
        for (int index = 0; index < shuttles.Count; index++)
        {
            // Every item in the Shuttle category is cast to Shuttle; any other type throws.
            var shuttle = (Shuttle)shuttles[index];
            PanelShuttleHangar panel = GameObject.Instantiate(m_PanelShuttlePrefab);
            panel.InitCarouselElement(m_Carousel);
            panel.Display(shuttle);
            panel.OnEquipSlotClick.AddListener(OnEquipSlotButtonClicked);
            m_Carousel.AddElement(panel);
            // Unavailable shuttles show Busy with the action button disabled. Available shuttles
            // that are out of energy show OutOfEnergy.
            if (shuttle.IsAvailable == false)
            {
                panel.SetState(PanelShuttleHangar.EState.Busy);
                panel.DefaultActionButton.interactable = false;
            }
            else if (shuttle.IsOutOfEnergy == true)
            {
                panel.SetState(PanelShuttleHangar.EState.OutOfEnergy);
                if (shuttle.IsAvailable == false) { panel.DefaultActionButton.interactable = false; }
            }
            // During the tutorial, only the first shuttle gets tutorial hooks: its action button,
            // its power text, and as many equip slot buttons as there are equip tutorial elements.
            // For example, 3 slots with 2 elements hooks slots 0 and 1.
            if (Manager.Tutorial.IsTutorialPlaying && index == 0)
            {
                panel.DefaultActionButton.InjectTutorialElement(m_ShuttleTutorialElement);
                panel.PowerText.transform.InjectTutorialElement(m_ShuttlePowerTutorialElement);
                for (int slotIndex = 0; slotIndex < panel.EquipPanels.Count; ++slotIndex)
                {
                    if (slotIndex >= m_ShuttleEquipTutorialElements.Length)
                        break;
                    panel.EquipPanels[slotIndex].Button.InjectTutorialElement(m_ShuttleEquipTutorialElements[slotIndex]);
                }
            }
        }
    }

    void PopulateCraftingPanels()
    {
        TimedActionManager timedActionManager = Manager.TimedAction;
        // Every timed action that is a ShipBuildAction gets a panel; finished ones show claim and
        // the rest show the building countdown.
        List<BaseTimedAction> actions = timedActionManager.FindAll(aAction => aAction as ShipBuildAction != null);
        // Rebuilt on each Setup; OnReport looks panels up in this list.
        m_BuildingShuttlePanels = new List<PanelShuttleHangar>();
        for (int index = 0; index < actions.Count; index++)
        {
            PanelShuttleHangar panel = GameObject.Instantiate(m_PanelShuttlePrefab);
            panel.InitCarouselElement(m_Carousel);
            if (actions[index].IsFinished)
            {
                panel.RefreshClaim(actions[index]);
            }
            else
            {
                panel.RefreshBuildingShuttle(actions[index]);
            }

            panel.OnEquipSlotClick.AddListener(OnEquipSlotButtonClicked);
            m_Carousel.AddElement(panel);
            m_BuildingShuttlePanels.Add(panel);
        }
    }

    //-------------------------------------------------------------------------
    void PopulateEmptyPanels()
    {
        // Exactly one new-build panel is added, after all shuttle and build panels.
        PanelShuttleHangar fakePanel = GameObject.Instantiate(m_PanelShuttlePrefab);
        fakePanel.InitCarouselElement(m_Carousel);
        fakePanel.RefreshBuild();
        fakePanel.OnEquipSlotClick.AddListener(OnEquipSlotButtonClicked);
        if (Manager.Tutorial.IsTutorialPlaying)
        {
            fakePanel.DefaultActionButton.InjectTutorialElement(m_EmptySlotTutorialElement);
        }
        m_Carousel.AddElement(fakePanel);
    }

    public void OnEquipSlotButtonClicked(Shuttle aShuttle, int aSlot)
    {
        // Slot clicks from any panel open the equip screen with the shuttle and the slot index.
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CHANGE_CURRENT, EScreen.ShuttleEquipScreen, new object[] { aShuttle, aSlot });
    }

    //-------------------------------------------------------------------------
    public void OnFiltersButtonClicked()
    {
        // Toggles by reading the animator's current bool, so the animator holds the menu's open
        // state. The sound and the back-button entry follow the new state.
        var isVisible = !m_FilterAnimator.GetBool(PARAM_ANIM_FILTER_VISIBLE);
        Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND, isVisible ? SoundStringHolder.SCREEN_POPUP_INTRO : SoundStringHolder.SCREEN_POPUP_OUTRO);
        ManageSubMenuBackButtonScript(isVisible);
        m_FilterAnimator.SetBool(PARAM_ANIM_FILTER_VISIBLE, isVisible);
    }

    void ManageSubMenuBackButtonScript(bool aIsOn)
    {
        if (aIsOn)
        {
            Manager.BackButtonManager.AddSubMenuBackButton(gameObject, EBackButtonHandle.FilterHangarSubScreen, BackButtonHandle.EBackButtonPriority.Medium);
        }
        else
        {
            Manager.BackButtonManager.RemoveSubMenuBackButton(EBackButtonHandle.FilterHangarSubScreen, BackButtonHandle.EBackButtonPriority.Medium);
        }
    }

    //-------------------------------------------------------------------------
    public override void OnCommand(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.SCREEN_OPEN:
                // m_Params[0] must be an EScreen here, or the cast throws.
                OnCmdScreenOpen((EScreen)aCDDispatch.m_Params[0]);
                break;
            case CDDispatchId.EXECUTE_BACK_BUTTON_CODE:
                ManageSubMenuBackButtonAction((EBackButtonHandle)aCDDispatch.m_Params[0]);
                break;
            default:
                base.OnCommand(aCDDispatch);
                break;
        }
    }

    //-------------------------------------------------------------------------
    public override void OnReport(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.SHUTTLE_CLAIMED:
                // For SHUTTLE_CLAIMED, m_Params[0] is the new Shuttle and m_Params[1] the build
                // action. The panel tied to that action is switched to Normal and shows the
                // shuttle.
                ShipBuildAction claimedAction = aCDDispatch.m_Params[1] as ShipBuildAction;
                PanelShuttleHangar p = m_BuildingShuttlePanels.Find(aX => aX.ShipBuildAction == claimedAction);
                if (p != null)
                {
                    p.SetState(PanelShuttleHangar.EState.Normal);
                    p.Display((Shuttle)aCDDispatch.m_Params[0]);
                }
                break;
            case CDDispatchId.TRAVEL_SHUTTLE_COMPLETE:
                OnTravelShuttleComplete((TravelShuttleAction)aCDDispatch.m_Params[0]);
                break;
            case CDDispatchId.TIMED_ACTION_COMPLETE:
                BaseTimedAction timedAction = (BaseTimedAction)aCDDispatch.m_Params[0];
                if (timedAction is ShipBuildAction)
                {
                    // Reuses p from the case above; the panel is matched by reference to the
                    // completed action.
                    p = m_BuildingShuttlePanels.Find(aX => aX.ShipBuildAction == timedAction);
                    if (p != null)
                    {
                        p.RefreshClaim(timedAction);
                    }
                    // The construction-end sound plays for any completed build, even when no panel
                    // matches.
                    Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND, SoundStringHolder.HANGAR_SHUTTLE_CONSTRUCTION_END);
                }
                break;
            default:
                base.OnReport(aCDDispatch);
                break;
        }
    }

    //-------------------------------------------------------------------------
    void ManageSubMenuBackButtonAction(EBackButtonHandle aBackButtonId)
    {
        // The screen's own back handle asks to quit the game, and the filter handle closes the
        // filter menu.
        if (aBackButtonId == EBackButtonHandle.HangarScreen)
        {
            ExecuteMainBackButton();
        }
        else if (aBackButtonId == EBackButtonHandle.FilterHangarSubScreen)
        {
            BtnFilterClose_OnClick();
        }
    }

    void BtnFilterClose_OnClick()
    {
        // The filter back handle is only registered while the menu is open, so toggling here
        // closes it.
        OnFiltersButtonClicked();
    }

    void ExecuteMainBackButton()
    {
        Manager.BackButtonManager.ShowQuitGameConfirmation();
    }

    //-------------------------------------------------------------------------
    void OnCmdScreenOpen(EScreen aScreen)
    {
        // Only opening FactoryScreen closes the filter menu; other screens leave it as it is.
        if (aScreen != EScreen.FactoryScreen)
        {
            return;
        }

        m_FilterAnimator.SetBool(PARAM_ANIM_FILTER_VISIBLE, false);
    }

    void OnTravelShuttleComplete(TravelShuttleAction aAction)
    {
        // Only arrivals at the alpha destination reset panels; every panel whose shuttle shares
        // the unique id is set to Normal.
        if (aAction.DestinationId != SpaceMapManager.ALPHA_ID)
        {
            return;
        }
        for (int index = 0; index < m_Carousel.ElementList.Count; index++)
        {
            // Every carousel element here must be a PanelShuttleHangar, or the cast throws. Panels
            // without a shuttle are skipped.
            PanelShuttleHangar shuttlePanel = (PanelShuttleHangar)m_Carousel.ElementList[index];
            if (shuttlePanel.Shuttle != null && shuttlePanel.Shuttle.UniqueId == aAction.Shuttle.UniqueId)
            {
                shuttlePanel.SetState(PanelShuttleHangar.EState.Normal);
            }
        }
    }

    void OnSortingFilterButtonClicked(IButtonGroupElement aButtonClicked)
    {
        m_CurrentSortingFilter = (SortingFilterButton)aButtonClicked;
        // The chosen sort type is saved to the profile so that Setup restores it next time.
        Manager.Profile.m_HangarSortType = m_CurrentSortingFilter.GetSortType();
        SortCarousel();
    }

    void SortCarousel()
    {
        if (m_CurrentSortingFilter != null)
        {
            ESortType sortType = m_CurrentSortingFilter.GetSortType();
            // ESortType.None leaves the carousel in its build order.
            if (sortType != ESortType.None)
            {
                m_CarouselSorter.Sort(sortType);
            }
        }
    }

    void StartSpaceShipFx()
    {
        // The first effect waits a random delay from m_FxInitialDelai. Each firing then schedules
        // the next one from m_FxDelai, so the effect repeats until OnDestroy unregisters the
        // timer.
        m_SpaceshipFxTimer = new Timer(m_FxInitialDelai.GetRandomValue(), OnSpaceShipTimeComplete);
    }

    void OnSpaceShipTimeComplete()
    {
        Manager.CDCore.BroadcastCommand(CDDispatchId.PLAY_FX, "fx_hangar_spaceship");
        m_SpaceshipFxTimer = new Timer(m_FxDelai.GetRandomValue(), OnSpaceShipTimeComplete);
    }
}
