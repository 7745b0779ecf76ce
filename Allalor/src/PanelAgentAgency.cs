/*
 * Data and view for one agent card in a carousel. PanelAgentAgencyData holds per-entry state:
 * agent, rarity, display state, cached sprite and race name. On Show and Refresh, the
 * PanelAgentAgency view reads that data in Setup to fill the name, skills, equipment slots, power
 * and training widgets, and it drives an animator through the "State" and "Rarity" integers. While
 * enabled, the view is registered with the CDCore dispatcher to react to training and skill
 * events. While a training runs, it is also registered with the update manager to refresh the
 * timer, cost and progress.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using allalor.common.patterns;
using allalor.localization.driver;

/// <summary>
/// Unity-serializable events that carry the agent and a slot index, raised when a skill or
/// equipment slot on the card is clicked.
/// </summary>
[System.Serializable]
public class AgentSkillSlotEvent : UnityEngine.Events.UnityEvent<Agent, int> { }
[System.Serializable]
public class AgentEquipSlotEvent : UnityEngine.Events.UnityEvent<Agent, int> { }
[System.Serializable]
public class PanelAgentAgencyDataEvent : UnityEngine.Events.UnityEvent<PanelAgentAgencyData> { }

/// <summary>
/// Per-entry state kept outside the view. The view writes State and Rarity back here and caches the
/// card sprite and race name, so a panel rebound to this entry restores them without recomputing.
/// </summary>
public class PanelAgentAgencyData : CarouselElementData
{
    public Agent Agent = null;
    public ERarity Rarity;
    public PanelAgentAgency.EState State = PanelAgentAgency.EState.Normal;
    public bool IsTutorialPanel = false;
    public Sprite AgentCardSprite = null;
    /// <summary>
    /// Null until SetInfo first fills it from the localized race name.
    /// </summary>
    public string RaceName = null;
    public bool ClickEnabled = true;
    
    public PanelAgentAgencyData() { }

    public PanelAgentAgencyData(Agent aAgent)
    {
        Agent = aAgent;
    }
}

public class PanelAgentAgency : CarouselElementGeneric<PanelAgentAgencyData>, ICDReportListener, IPoolable
{
    /// <summary>
    /// Values are cast to int and sent to the animator's "State" parameter, so member order has to
    /// line up with the animator's states.
    /// </summary>
    public enum EState
    {
        Normal,
        Training,
        Hire,
        Upgrade,
        Equip,
        Replace,
        Busy,
        UpgradeForReplace
    }

    [Header("States")]
    [SerializeField] private Animator m_StatesAnimator;
    [SerializeField] private Button m_Button;

    [Header("Agent")]
    [SerializeField] private TextMeshProUGUI m_AgentNameText;
    [SerializeField] private TextMeshProUGUI m_RaceIdText;
    [SerializeField] private TextMeshProUGUI m_PowerText;
    [SerializeField] private TextMeshProUGUI m_DeployedText;
    [SerializeField] private AgentSkillsLayoutGroup m_AgentSingleSkillRowLayout;
    [SerializeField] private AgentSkillsMultipleRowsLayoutGroup m_AgentMultipleSkillRowsLayout;
    [SerializeField] private Image m_AgentImage;

    [Header("Equipment")]
    [SerializeField] private PanelEquipItem m_PanelEquipItemPrefab;
    [SerializeField] private RectTransform m_PanelEquipItemsContainer;

    [Header("Training")]
    [SerializeField] private TransactionButton m_SpeedUpButton;
    [SerializeField] private TextMeshProUGUI m_TrainingTimerText;
    [SerializeField] private RectTransform m_TrainingSkillContainer;
    [SerializeField] private ButtonSkill m_TrainingSkillPrefab;
    [SerializeField] private Slider m_TrainingProgressSlider;

    [Header("Hire")]
    [SerializeField] private HireAgentPanel m_HirePanel;

    [Header("Tutorial")]
    [SerializeField] private TutorialElement m_AgentTutorialElement;
    [SerializeField] private TutorialElement m_AgentSkillsTutorialElement;
    [SerializeField] private TutorialElement m_AgentPowerTutorialElement;
    [SerializeField] private TutorialElement[] m_AgentEquipTutorialElements;
    [SerializeField] private TutorialElement m_EmptySlotTutorialElement;
    [SerializeField] private TutorialElement m_UpgradeAgencyTutorialElement;

    /// <summary>
    /// Created on the first training display and destroyed when the training ends.
    /// </summary>
    private ButtonSkill m_CurrentTrainingSkill;

    /// <summary>
    /// Equipment slot panels are reused across agents and the list only grows; panels beyond the
    /// current agent's slot count are hidden.
    /// </summary>
    private List<PanelEquipItem> m_AvailableEquipPanels = new List<PanelEquipItem>();

    /// <summary>
    /// Tutorial highlights injected by SetupTutorial and destroyed in CleanTutorial. A non-empty
    /// list stops them being injected again.
    /// </summary>
    private List<TutorialElement> m_TutorialElements = new List<TutorialElement>();

    [HideInInspector]
    public PanelAgentAgencyDataEvent OnClick = new PanelAgentAgencyDataEvent();
    [HideInInspector]
    public AgentSkillSlotEvent OnSkillSlotClick = new AgentSkillSlotEvent();
    [HideInInspector]
    public AgentEquipSlotEvent OnEquipSlotClick = new AgentEquipSlotEvent();

    private bool m_ClickEnabled = true;

    //Getters/Setters
    public bool ClickEnabled { get { return m_ClickEnabled; } set { m_ClickEnabled = value; } }
    public Button PanelButton { get { return m_Button; } }
    public List<PanelEquipItem> EquipPanels { get { return m_AvailableEquipPanels; } }
    public HireAgentPanel HirePanel { get { return m_HirePanel; } }
    public TextMeshProUGUI PowerText { get { return m_PowerText; } }
    public AgentSkillsLayoutGroup SkillsLayout { get { return m_AgentSingleSkillRowLayout; } }

    /// <summary>
    /// Restores animator state from the bound data on re-enable, then registers for dispatches;
    /// OnDisable unregisters.
    /// </summary>
    void OnEnable()
    {
        if (Data != null)
        {
            SetState(Data.State);
            SetRarity(Data.Rarity);
        }
        if (Manager.CDCore != null)
        {
            Manager.CDCore.Register(this);
        }
    }

    private bool IsTrainingActionRunning()
    {
        return Data != null && Data.Agent != null && Data.Agent.TrainingAction != null;
    }

    public override void SetData(PanelAgentAgencyData aData)
    {
        // Clearing the data while a training runs removes the per-frame timer callback, which
        // reads Data.Agent.
        if (aData == null && IsTrainingActionRunning())
        {
            Manager.Update.Unregister(EUpdateType.Normal, TrainingStandardUpdate);
        }

        base.SetData(aData);

        if (Data != null)
        {
            // SortIndex follows the bound entry and falls back to 0 when there is no data.
            SortIndex = Data.SortIndex;
        }
        else
        {
            SortIndex = 0;
        }
    }

    public void Setup()
    {
        if (Data == null)
        {
            return;
        }

        // TrainAgent runs first because it may set Data.State to Training, which then takes the
        // FillAgentInfo branch below. Hire and Replace only switch the hire panel wording, Upgrade
        // shows no agent info, and every other state fills the card.
        TrainAgent();
        if (Data.State == EState.Replace)
        {
            HirePanel.DisplayReplaceMode();
        }
        else if (Data.State == EState.Hire)
        {
            HirePanel.DisplayHireMode();
        }
        else if (Data.State != EState.Upgrade)
        {
            FillAgentInfo();
        }

        ClickEnabled = Data.ClickEnabled;
        // A Busy agent's card is still shown, but its button cannot be pressed.
        PanelButton.interactable = Data.State != EState.Busy;

        SetState(Data.State);
        SetupTutorial();
    }

    private void SetupTutorial()
    {
        // Injection happens only while the list is empty; the list is emptied by CleanTutorial
        // when the panel is hidden under recycling.
        if (Data.IsTutorialPanel && m_TutorialElements.Count == 0)
        {
            switch (Data.State)
            {
                case EState.Normal:
                case EState.Busy:
                    m_TutorialElements.Add(PanelButton.InjectTutorialElement(m_AgentTutorialElement));
                    m_TutorialElements.Add(SkillsLayout.transform.InjectTutorialElement(m_AgentSkillsTutorialElement));
                    m_TutorialElements.Add(PowerText.transform.InjectTutorialElement(m_AgentPowerTutorialElement));
                    for (int i = 0; i < EquipPanels.Count; i++)
                    {
                        // Equipment highlights stop at whichever is shorter: the slot panels or
                        // the configured tutorial elements.
                        if (i >= m_AgentEquipTutorialElements.Length) break;
                        m_TutorialElements.Add(EquipPanels[i].Button.InjectTutorialElement(m_AgentEquipTutorialElements[i]));
                    }
                    break;
                case EState.Upgrade:
                    m_TutorialElements.Add(PanelButton.InjectTutorialElement(m_UpgradeAgencyTutorialElement));
                    break;
                case EState.Hire:
                case EState.Replace:
                    m_TutorialElements.Add(PanelButton.InjectTutorialElement(m_EmptySlotTutorialElement));
                    break;
            }
        }
    }

    private void CleanTutorial()
    {
        if(Data.IsTutorialPanel)
        {
            for (int i = 0; i < m_TutorialElements.Count; i++)
            {
                TutorialElement tutoElement = m_TutorialElements[i];
                // Each injected element is destroyed before the list is cleared, so a later Setup
                // can inject afresh.
                GameObject.Destroy(tutoElement);
            }
            m_TutorialElements.Clear();
        }
    }

    protected override void Show()
    {
        base.Show();

        Setup();
    }

    protected override void Hide()
    {
        base.Hide();
        // Only recycling carousels unbind on hide. The tutorial is cleaned while Data is still
        // set, because CleanTutorial reads Data.IsTutorialPanel.
        if (m_BaseCarousel.UseRecycling)
        {
            if (Data != null)
            {
                CleanTutorial();
            }
            SetData(null);
        }
    }

    public override void Refresh()
    {
        base.Refresh();

        Setup();
    }

    private void FillAgentInfo()
    {
        if (Data != null && Data.Agent != null)
        {
            SetInfo(Data.Agent);
            SetSkills(Data.Agent);
            SetEquipment(Data.Agent);
            // Rarity is taken from the agent's own data here and overwrites Data.Rarity.
            SetRarity(Data.Agent.GetData().Rarity);
            RefreshPower();

            // The card sprite is looked up once and cached on the data entry for later rebinds.
            if(Data.AgentCardSprite == null)
            {
                Data.AgentCardSprite = AssetDictionaryUtil.GetCardSprite(Data.Agent.GetData().AssetDictKey);
            }
            m_AgentImage.sprite = Data.AgentCardSprite;
        }
    }

    public void RefreshPower()
    {
        // Requires Data and its Agent to be non-null; shows the total of the Power characteristic.
        m_PowerText.text = Data.Agent.GetTotalStat(ECharacteristic.Power).Total.ToString();
    }

    private void SetAnimatorInteger(string aId, int aValue)
    {
        // Does nothing until the animator is initialized. Otherwise it sets the parameter and
        // advances the animator by one frame's delta, so the new value is evaluated immediately.
        if (m_StatesAnimator.isInitialized)
        {
            m_StatesAnimator.SetInteger(aId, aValue);
            m_StatesAnimator.Update(Time.deltaTime);
        }
    }

    public void SetState(EState aState)
    {
        // Writes the state back into the data (which must be non-null) so that it is restored on
        // the next OnEnable or rebind.
        Data.State = aState;
        SetAnimatorInteger("State", (int)aState);
    }

    public void SetRarity(ERarity aRarity)
    {
        Data.Rarity = aRarity;
        SetAnimatorInteger("Rarity", (int)aRarity);
    }

    /// <summary>
    /// Disables the skill buttons of the current layout, every equipment panel button and the
    /// card's own button component.
    /// </summary>
    public void Deactivate()
    {
        DeactivateSkills();
        for (int i = 0; i < m_AvailableEquipPanels.Count; i++)
        {
            m_AvailableEquipPanels[i].DisableButton();
        }
        m_Button.enabled = false;
    }

    public void DeactivateSkills()
    {
        AgentSkillsLayoutGroupAbs skillsLayout = GetSkillRowLayout();
        for (int i = 0; i < skillsLayout.SkillItems.Count; i++)
        {
            skillsLayout.SkillItems[i].Button.interactable = false;
        }
    }

    /// <summary>
    /// Removes the training callback in case the panel is destroyed mid-training; the null check
    /// covers teardown when the update manager is no longer present.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();
        if (Manager.Update != null)
        {
            Manager.Update.Unregister(EUpdateType.Normal, TrainingStandardUpdate);
        }
    }

    public void OnDisable()
    {
        if (Manager.CDCore != null)
        {
            Manager.CDCore.Unregister(this);
        }
    }

    private void SetInfo(Agent aAgent)
    {
        m_AgentNameText.text = aAgent.AgentName;

        if(Data.RaceName == null)
        {
            TRace agentRace = TemplateConfig.GetRace(aAgent.RaceId);
            Data.RaceName = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.content, agentRace.Name);
        }
        m_RaceIdText.text = Data.RaceName;

        // A Busy agent shows the shuttle it is deployed on: EquippedOnItem is cast to Shuttle and
        // its name is inserted into the localized format.
        if (Data.State == EState.Busy)
        {
            Shuttle deployedShuttle = (Shuttle)Data.Agent.EquippedOnItem;
            string deployedFormat = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general, "UI_PREFAB_AgentCard_DeployedTitle");
            m_DeployedText.text = string.Format(deployedFormat, deployedShuttle.ShuttleName);
        }
    }

    public AgentSkillsLayoutGroupAbs GetSkillRowLayout()
    {
        // The Equip state uses the multi-row skill layout and every other state uses the single
        // row. Skill clicks and deactivation use whichever layout matches the current state.
        if (Data != null && Data.State == EState.Equip)
        {
            return m_AgentMultipleSkillRowsLayout;
        }

        return m_AgentSingleSkillRowLayout;
    }

    private void SetSkills(Agent aAgent)
    {
        AgentSkillsLayoutGroupAbs skillsLayout = GetSkillRowLayout();
        skillsLayout.SetSkills(aAgent, OnSkillButtonClicked);
    }

    /// <summary>
    /// Example: with 3 slots and 5 panels, panels 0 to 2 are filled and shown and panels 3 to 4 are
    /// hidden. With 3 slots and 1 panel, two new panels are created first (at i = 1 and i = 2).
    /// </summary>
    public void SetEquipment(Agent aAgent)
    {
        int i = 0;
        for (; i < aAgent.AgentEquipmentSlotCount; i++)
        {
            if (i >= m_AvailableEquipPanels.Count)
            {
                CreateNewEquipPanel();
            }
            ShowEquipmentImage(i);
        }

        // i starts at the slot count here, so only the panels past the agent's slots are hidden.
        for (; i < m_AvailableEquipPanels.Count; i++)
        {
            m_AvailableEquipPanels[i].gameObject.SetActive(false);
        }
    }

    private void CreateNewEquipPanel()
    {
        PanelEquipItem equipItemPanel = Instantiate(m_PanelEquipItemPrefab, m_PanelEquipItemsContainer, false);
        m_AvailableEquipPanels.Add(equipItemPanel);
    }

    private void ShowEquipmentImage(int aSlotIndex)
    {
        PanelEquipItem selectedPanel = m_AvailableEquipPanels[aSlotIndex];
        // The slot index is also the index into the agent's EquippedItemArray, so that array needs
        // at least AgentEquipmentSlotCount entries.
        EquipableSlot equipSlot = Data.Agent.EquippedItemArray[aSlotIndex];
        if (equipSlot.Item != null)
        {
            Sprite equipSprite = AssetDictionaryUtil.GetCardSprite(equipSlot.Item.GetData().AssetDictKey);
            selectedPanel.Setup(PanelEquipItem.ESelection.Unselected, PanelEquipItem.EState.Normal, equipSlot.Item.GetData().Rarity, aSlotIndex, equipSprite, OnEquipButtonClicked);
        }
        else
        {
            // An empty slot shows the sprite of its allowed category, at Basic rarity, in the
            // Empty state.
            Sprite equipSprite = GetEquipCategorySprite(equipSlot.AllowedCategory);
            selectedPanel.Setup(PanelEquipItem.ESelection.Unselected, PanelEquipItem.EState.Empty, ERarity.Basic, aSlotIndex, equipSprite, OnEquipButtonClicked);
        }
        m_AvailableEquipPanels[aSlotIndex].gameObject.SetActive(true);
    }

    private void OnSkillButtonClicked(ButtonSkill aButtonSkill)
    {
        // The reported slot is the button's position among the current layout's items, or -1 if
        // the button is not among them.
        OnSkillSlotClick.Invoke(Data.Agent, GetSkillRowLayout().SkillItems.IndexOf(aButtonSkill));
    }

    public void UpdateSkill()
    {
        SetSkills(Data.Agent);
    }

    private void TrainAgent()
    {
        // The training display starts only while an action exists and has not finished.
        if (IsTrainingActionRunning() && Data.Agent.TrainingAction.IsFinished == false)
        {
            SetState(EState.Training);
            CreateTrainingSkill(Data.Agent.TrainingAction.SkillId);
            // Registers the per-frame update, then runs it once so the timer, cost and slider are
            // right before the next frame.
            Manager.Update.Register(EUpdateType.Normal, TrainingStandardUpdate);
            TrainingStandardUpdate();
        }
    }

    private void CreateTrainingSkill(string aSkillId)
    {
        // The training skill button is reused between setups; only its content is refreshed.
        if (m_CurrentTrainingSkill == null)
        {
            m_CurrentTrainingSkill = Instantiate(m_TrainingSkillPrefab);
            m_CurrentTrainingSkill.transform.SetParent(m_TrainingSkillContainer, false);
        }
        DSkill dSkill = Data.Agent.GetSkill(aSkillId);
        if (dSkill != null)
        {
            m_CurrentTrainingSkill.Setup(dSkill, ButtonSkill.EState.Normal, ButtonSkill.ELevel.NoLevel, ButtonSkill.EName.NoName, ButtonSkill.ESelection.Unselected, OnTrainingSkillClick, Data.Agent, true);
        }
    }

    private void OnTrainingSkillClick(ButtonSkill aButtonSkill)
    {
        // Maps the trained skill's id to the agent's skill slot index for the event.
        OnSkillSlotClick.Invoke(Data.Agent, Data.Agent.GetSkillSlotsIndex(aButtonSkill.Skill.Id));
    }

    private void TrainingStandardUpdate()
    {
        m_TrainingTimerText.text = Data.Agent.TrainingAction.GetTimeRemainingInText();
        TBracketCostTable speedUpBracketCost = TemplateConfig.GetBracketCostTable(TemplateConfig.GlobalConfig().DefaultSpeedUpCost.Id);
        // The speed-up price is the bracket cost table's interval function applied to the seconds
        // remaining, so it is recomputed every frame from the time left.
        int amountOfSpeedUpCost = speedUpBracketCost.MathIntervalFunction.GetValueInt(Data.Agent.TrainingAction.GetTimeRemaining().TotalSeconds);
        m_SpeedUpButton.Setup("Agency", "Speed up training", amountOfSpeedUpCost, TemplateConfig.GetCurrency(speedUpBracketCost.Currency.Id), OnSpeedUpButtonClick, IsSpeedUpInteractable);

        // The slider shows 1 minus the completion value; for example, 0.25 completion gives 0.75.
        m_TrainingProgressSlider.value = 1 - Data.Agent.TrainingAction.GetPercentageCompletion();
    }

    /// <summary>
    /// Passed to the speed-up button as its interactability check. It recomputes the same cost and
    /// tests whether the inventory holds that amount of the hard currency.
    /// </summary>
    private bool IsSpeedUpInteractable()
    {
        if (IsTrainingActionRunning() == false)
        {
            return false;
        }

        TBracketCostTable speedUpBracketCost = TemplateConfig.GetBracketCostTable(TemplateConfig.GlobalConfig().DefaultSpeedUpCost.Id);
        int amountOfSpeedUpCost = speedUpBracketCost.MathIntervalFunction.GetValueInt(Data.Agent.TrainingAction.GetTimeRemaining().TotalSeconds);

        return Manager.Inventory.HasItemLotConfigs(new TemplateItemLot(TemplateConfig.GetHardCurrency().TemplateId, amountOfSpeedUpCost));
    }

    /// <summary>
    /// Reached on both completion and cancellation dispatches. It stops per-frame updates, removes
    /// the training skill button, returns to Normal and redraws the skills.
    /// </summary>
    private void OnEndTraining()
    {
        Manager.Update.Unregister(EUpdateType.Normal, TrainingStandardUpdate);
        if (m_CurrentTrainingSkill != null)
        {
            Destroy(m_CurrentTrainingSkill.gameObject);
        }
        m_CurrentTrainingSkill = null;
        SetState(EState.Normal);
        UpdateSkill();
    }

    private void OnSpeedUpButtonClick()
    {
        // Asks the training action to finish immediately; the card leaves the training view only
        // when OnReport receives an end dispatch for this agent.
        Data.Agent.TrainingAction.ExecuteNow();
    }

    public void OnEquipButtonClicked(int aSlotNb)
    {
        OnEquipSlotClick.Invoke(Data.Agent, aSlotNb);
    }

    private Sprite GetEquipCategorySprite(EItemCategory aCategory)
    {
        return AssetDictionaryUtil.GetSprite(TemplateConfig.GetItemCategory(aCategory).AssetDictKey);
    }

    public void OnReport(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.AGENT_INCREASE_SKILL:
            case CDDispatchId.AGENT_INCREASE_SKILL_CANCEL:
                // Only the card whose agent is the dispatched one, compared by reference, ends its
                // training view.
                if(Data != null && Data.Agent != null && aCDDispatch.m_Params[0] is Agent && (Agent)aCDDispatch.m_Params[0] == Data.Agent)
                {
                    OnEndTraining();
                }
                break;
            case CDDispatchId.START_INCREASE_SKILL_AGENT:
                // Every start-training dispatch re-checks this card; TrainAgent does nothing
                // unless this card's agent has an unfinished action.
                TrainAgent();
                break;
            case CDDispatchId.AGENT_SKILL_UPDATE:
                if (Data != null && Data.Agent != null && aCDDispatch.m_Params[0] is Agent)
                {
                    Agent agent = aCDDispatch.m_Params[0] as Agent;
                    // Here agents are matched by UniqueId rather than by reference.
                    if (agent.UniqueId == Data.Agent.UniqueId)
                    {
                        UpdateSkill();
                    }
                }
                break;
            default:
                break;
        }
    }

    #region events
    public void OnAgentPanelClicked()
    {
        // Clicks are dropped while ClickEnabled is false; Setup copies this flag from the data.
        if (ClickEnabled)
        {
            OnClick.Invoke(Data);
        }
    }
    #endregion

    #region IPoolable
    public void OnEnterPool()
    {
        // Clears the skill layout for the current state and stops training updates before the
        // panel goes back to the pool.
        AgentSkillsLayoutGroupAbs skillsLayout = GetSkillRowLayout();
        skillsLayout.ClearItems();
        Manager.Update.Unregister(EUpdateType.Normal, TrainingStandardUpdate);
    }
    public void OnExitPool() { }

    #endregion
}
