/*
 * Shows one agent's name, race, power and portrait, the agent's own skill slots, and a grid of all
 * its race's skills sorted by rarity. From there the player can rename the agent, acquire or
 * reroll a skill through a timed lottery animation, train a skill to its next level, speed up or
 * cancel that training, and delete the agent. Actions go out as Manager.CDCore command broadcasts,
 * and outcomes come back through OnReport, which updates the display. m_IsRolling blocks most
 * input while a lottery runs. The slot selection and the race-grid selection are kept in step.
 * Setup must run first because it sets m_Agent.
 */
using System;
using System.Collections.Generic;
using Allalor.Igloo.AssetBundleUtil;
using allalor.common.patterns;
using allalor.localization.driver;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Registered with Manager.CDCore in Setup and unregistered in OnDestroy, so OnReport and OnCommand
/// receive dispatches for as long as the screen exists.
/// </summary>
public class AgentSkillsScreen : BaseScreen
{
    /// <summary>
    /// The acquire, reroll, increase and speed-up buttons are each configured through Setup with a
    /// price, a click callback and an interactability predicate, and those predicates read
    /// m_IsRolling and the training state.
    /// </summary>
    [SerializeField]
    private TransactionButton m_AquireButton;

    [SerializeField]
    private TransactionButton m_RerollButton;

    [SerializeField]
    private TransactionButton m_IncreaseButton;

    [SerializeField]
    private TransactionButton m_SpeedUpButton;

    /// <summary>
    /// SetupButtons rewires this button's listener and greys it out, together with
    /// m_DeleteButtonImage, when the inventory holds at most one agent.
    /// </summary>
    [SerializeField]
    private Button m_DeleteButton;

    [SerializeField]
    private Image m_DeleteButtonImage;

    [SerializeField]
    private TMP_InputField m_AgentNameInput;

    [SerializeField]
    private TextMeshProUGUI m_RaceText;

    [SerializeField]
    private TextMeshProUGUI m_PowerNumberText;

    [SerializeField]
    private RawImage m_AgentImage;

    [Header("Skills display")]
    [SerializeField]
    private ButtonSkill m_SkillPrefab;

    /// <summary>
    /// These containers are the parents for race-skill buttons. GetSkillContainer maps Legendary to
    /// the epic container and throws for any rarity other than Common, Rare or Legendary.
    /// </summary>
    [SerializeField]
    private GameObject m_CommonSkillContainer;

    [SerializeField]
    private GameObject m_RareSkillContainer;

    [SerializeField]
    private GameObject m_EpicSkillContainer;

    [SerializeField]
    private AgentSkillsSubContentInfo m_SubContentInfoDisplayer;

    [SerializeField]
    private TextMeshProUGUI m_SelectedSkillNameText;

    [SerializeField]
    private TextMeshProUGUI m_SelectedSkillDescText;

    [SerializeField]
    private GameObject m_SelectedSkillDescContainer;

    [SerializeField]
    private TextMeshProUGUI m_TrainingTimerText;

    [SerializeField]
    private GameObject m_InTrainingTimerContainer;

    /// <summary>
    /// Holds the agent's own skill slots, including the add slot. Setup uses its index parameter to
    /// pick from SkillItems.
    /// </summary>
    [SerializeField]
    private AgentSkillsLayoutGroup m_AgentSkillsLayoutGroup;

    /// <summary>
    /// Assigned in DisplayAgentInfo during Setup and read by most methods afterwards, so none of
    /// them may run before Setup.
    /// </summary>
    private Agent m_Agent;

    /// <summary>
    /// Filled by DisplaySkills with one button per race skill. Every lookup by skill id scans this
    /// list linearly.
    /// </summary>
    private List<ButtonSkill> m_ButtonSkills = new List<ButtonSkill>();

    /// <summary>
    /// Total lottery length in seconds. StandardUpdateRollSkill finishes the roll once m_RollTimer
    /// reaches this value.
    /// </summary>
    [SerializeField]
    private float m_RollTime;

    /// <summary>
    /// Gives the gap before the next highlight as a function of how many highlights have already
    /// happened; see CalculateNextHighlightedTIme.
    /// </summary>
    [SerializeField]
    private Quadratic m_TimeBetweenHighlight;

    private float m_RollTimer;

    /// <summary>
    /// Accumulated m_RollTimer value at which the next random highlight fires. It starts at 0, so
    /// the first highlight fires on the first frame of a roll.
    /// </summary>
    private float m_NextHighlightedSKillTime;
    private int m_NbOfSkillHighlighted;

    /// <summary>
    /// True while the lottery runs. The back, reroll, delete and increase handlers and both
    /// skill-click handlers return early while it is set, and the acquire, increase and reroll
    /// predicates return false.
    /// </summary>
    private bool m_IsRolling;
    /// <summary>
    /// Stops the lottery from highlighting the same race skill twice in a row while more than one
    /// skill is still missing.
    /// </summary>
    private string m_LastSkillHighlightedForRoll;

    /// <summary>
    /// Only assigned from an AGENT_ROLL_SKILL report for this agent in OnReport, and cleared by
    /// ResetRollTimer.
    /// </summary>
    private string m_RolledSkill;

    /// <summary>
    /// Set by OnRerollButtonClicked to the id of the removed skill, and sent with AGENT_ROLL_SKILL
    /// when the lottery ends.
    /// </summary>
    private string m_RerolledSkill;

    /// <summary>
    /// Makes the first highlight of a roll play the start tick and every later one play the middle
    /// tick.
    /// </summary>
    private bool m_PlayedInitialLotterySound;
    /// <summary>
    /// The Select methods unselect the previously stored button before storing the new one, so at
    /// most one race button and one slot button show as selected.
    /// </summary>
    private ButtonSkill m_SelectedRaceButtonSkill;

    private ButtonSkill m_SelectedAgentButtonSkill;

    /// <summary>
    /// aInfo must be an object array whose index 0 holds the Agent and index 1 a boxed int slot
    /// index. The index is only unboxed when the agent is not training.
    /// </summary>
    public override void Setup( object aInfo )
    {
        base.Setup( aInfo );

        Manager.CDCore.Register( this );

        object[] paramArray = aInfo as object[];
        var charac        = paramArray[ 0 ] as Agent;
        // Sets m_Agent and builds both button sets. The selection steps below depend on those
        // buttons already existing.
        DisplayAgentInfo( charac );

        // While training, the selection and panel follow the trained skill instead of the passed
        // index, and the timer and speed-up button start.
        if (IsTraining())
        {
            // Note: StartTraining marks m_SelectedRaceButtonSkill, and this call sets it through
            // SelectButtonSkill when a race button matches the trained skill.
            SelectAgentButtonSkill( m_Agent.TrainingAction.SkillId );
            ShowSkillInfoPanel( m_SelectedAgentButtonSkill.Skill );
            StartTraining();
        }
        else
        {
            // Must be a valid index into SkillItems; the count check below only guards the empty
            // case.
            var buttonIndexSelected = (int) paramArray[ 1 ];
            if (m_AgentSkillsLayoutGroup.SkillItems.Count > 0)
            {
                var buttonSkillSelected = m_AgentSkillsLayoutGroup.SkillItems[buttonIndexSelected];
                SelectAgentButtonSkill( buttonSkillSelected );
                DisplayButtonSkillPanel();

                SetTrainingTimeDisplayed( false );
            }
            else
            {
                Debug.LogWarning( "AgentSkillsScreen::Setup with no skills to show" );
            }
        }

        // OnNameChangedEnd ignores an empty string, so clearing the field keeps the old name.
        m_AgentNameInput.onEndEdit.AddListener( OnNameChangedEnd );
        SetupButtons();
    }

    protected override void OnIntroCompleted()
    {
        base.OnIntroCompleted();
        // Sends the values 0, 0.9, 1, 0.1 once the intro has ended. Close sends 0, 0, 1, 1 before
        // calling base.Close.
        Manager.CDCore.BroadcastCommand( CDDispatchId.CAMERA_VIEWPORT_UPDATE, 0f, 0.9f, 1f, 0.1f );
    }

    public override void Close()
    {
        Manager.CDCore.BroadcastCommand( CDDispatchId.CAMERA_VIEWPORT_UPDATE, 0f, 0f, 1f, 1f );
        base.Close();
    }

    /// <summary>
    /// An Add or Empty slot shows the acquire panel, and an Empty slot first moves the selection to
    /// the add slot. An equipment skill shows the equipment panel, and any other slot with a skill
    /// shows the skill panel. A null selection leaves the panel as it was.
    /// </summary>
    private void DisplayButtonSkillPanel()
    {
        if (m_SelectedAgentButtonSkill == null)
        {
            return;
        }

        var skill                  = m_SelectedAgentButtonSkill.Skill;
        ButtonSkill.EState state    = m_SelectedAgentButtonSkill.State;
        var               isEquipmentSkill = m_SelectedAgentButtonSkill.IsEquipmentButtonSkill();

        if (state == ButtonSkill.EState.Add || state == ButtonSkill.EState.Empty)
        {
            if (state == ButtonSkill.EState.Empty)
            {
                SelectAgentAddButtonSkill();
            }

            ShowAquireSkillPanel();
        }
        else if (isEquipmentSkill)
        {
            DisplaySkillEquipmentPanel();
            FillSelectedSkillInfo( skill );
        }
        else if (skill != null)
        {
            ShowSkillInfoPanel( skill );
        }
    }

    /// <summary>
    /// A null skill hides the name and description block. Otherwise both texts are looked up as
    /// keys in the content localization section.
    /// </summary>
    private void FillSelectedSkillInfo( DSkill aSkill )
    {
        if (aSkill != null)
        {
            m_SelectedSkillDescContainer.gameObject.SetActive( true );
            m_SelectedSkillNameText.text =  LocalizationDriver.Instance.GetString( ELocSections.content.ToString(), aSkill.Name );
            m_SelectedSkillDescText.text = LocalizationDriver.Instance.GetString( ELocSections.content.ToString(), aSkill.Description );
        }
        else
        {
            m_SelectedSkillDescContainer.gameObject.SetActive( false );
        }
    }

    /// <summary>
    /// Both update callbacks are unregistered whether or not a training or a roll is running. Only
    /// CDCore is null-checked here.
    /// </summary>
    private void OnDestroy()
    {
        Manager.Update.Unregister( EUpdateType.Normal, UpdateStandardTimer );
        Manager.Update.Unregister( EUpdateType.Normal, StandardUpdateRollSkill );
        if (Manager.CDCore != null)
        {
            Manager.CDCore.Unregister( this );
        }
    }

    /// <summary>
    /// The portrait comes from the random-agent template when one exists for the agent id, and
    /// otherwise from the fixed agent template.
    /// </summary>
    private void DisplayAgentInfo( Agent aAgent )
    {
        m_Agent = aAgent;

        m_AgentNameInput.text = aAgent.AgentName;
        m_PowerNumberText.text = aAgent.GetTotalStat( ECharacteristic.Power ).Total.ToString();

        TRace race = TemplateConfig.GetRace( aAgent.RaceId );
        m_RaceText.text = LocalizationDriver.Instance.GetString(ELocSections.content, race.Name);

        TAgentRandom charac = TemplateConfig.GetAgentRandom( aAgent.Id );
        if (charac != null)
        {
            m_AgentImage.texture = AssetDictionaryUtil.GetBigTexture( charac.AssetDictKey );
        }
        else
        {
            TAgent agentConfig = TemplateConfig.GetAgent( aAgent.Id );
            m_AgentImage.texture = AssetDictionaryUtil.GetBigTexture( agentConfig.AssetDictKey );
        }

        DisplayAgentButtonSkills( aAgent );

        DisplaySkills( aAgent );
    }

    private void OnNameChangedEnd( string aNewString )
    {
        if (!string.IsNullOrEmpty( aNewString ))
        {
            m_Agent.AgentName = aNewString;
        }
    }

    /// <summary>
    /// Rebuilds the slot buttons, wiring each to OnAgentButtonSkillClicked. It is called again
    /// after removals and rolls so the slots match the agent's current skills.
    /// </summary>
    private void DisplayAgentButtonSkills( Agent aAgentRandom )
    {
        m_AgentSkillsLayoutGroup.SetSkills( aAgentRandom, OnAgentButtonSkillClicked );
    }

    private void RefreshButtonSkill( string aSkillId )
    {
        ButtonSkill button = GetButtonSkill( aSkillId );
        if (button != null)
        {
            button.Refresh();
        }
    }

    private GameObject GetSkillContainer( ERarity aRarity )
    {
        switch (aRarity)
        {
            case ERarity.Common:
                return m_CommonSkillContainer;
            case ERarity.Rare:
                return m_RareSkillContainer;
            case ERarity.Legendary:
                return m_EpicSkillContainer;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Skills the agent owns are replaced by the agent's own DSkill, which carries its level, and
    /// shown in Normal state. The others keep the race's entry and the None state.
    /// </summary>
    private void DisplaySkills( Agent aAgent )
    {
        List<DSkill> skills = Manager.Race.GetRace( aAgent.RaceId ).Skills;
        for (int i = 0; i < skills.Count; ++i)
        {
            var buttonSkill = Instantiate( m_SkillPrefab );
            var parityValue = false;
            GameObject container = GetSkillContainer( skills[i].Rarity );
            buttonSkill.transform.SetParent( container.transform, false );
            // Parity is read after parenting. The first child gives a count of 1, which is odd, so
            // OddRow; the second gives 2, so EvenRow.
            parityValue = (container.transform.childCount % 2 == 0) ? false : true;

            var state           = ButtonSkill.EState.None;
            var itemRowParity = parityValue ? ButtonSkill.EName.OddRow : ButtonSkill.EName.EvenRow;

            if (aAgent.HasSkill( skills[i].Id, false ))
            {
                skills[i] = aAgent.GetSkill( skills[i].Id, false );
                state    = ButtonSkill.EState.Normal;
            }

            // A level of 0 or less gets the NoLevel style.
            buttonSkill.Setup( skills[i], state, skills[i].Level <= 0 ? ButtonSkill.ELevel.NoLevel : ButtonSkill.ELevel.Level, itemRowParity, ButtonSkill.ESelection.Unselected, OnRaceButtonSkillClicked);
            m_ButtonSkills.Add( buttonSkill );
        }
    }

    private void SetSkillInfoState( AgentSkillsSubContentInfo.ESkillInfoState aSkillInfoState )
    {
        m_SubContentInfoDisplayer.SetSkillInfoState( aSkillInfoState );
    }

    private AgentSkillsSubContentInfo.ESkillInfoState GetSkillInfoState()
    {
        return m_SubContentInfoDisplayer.SkillInfoState;
    }

    /// <summary>
    /// If this skill is the one in training, the panel shows the training state. Otherwise increase
    /// and reroll are shown and their interactable flags are refreshed from the buttons' own
    /// predicates.
    /// </summary>
    private void ShowSkillInfoPanel( DSkill aSkill )
    {
        FillSelectedSkillInfo( aSkill );

        if (IsTraining() && aSkill.Id == m_Agent.TrainingAction.SkillId)
        {
            SetSkillInfoState( AgentSkillsSubContentInfo.ESkillInfoState.Training );
        }
        else
        {
            m_IncreaseButton.gameObject.SetActive( true );
            m_IncreaseButton.Button.interactable = m_IncreaseButton.IsInteractable;

            m_RerollButton.gameObject.SetActive( true );
            m_RerollButton.Button.interactable = m_RerollButton.IsInteractable;

            SetSkillInfoState( AgentSkillsSubContentInfo.ESkillInfoState.Skill );
        }
    }

    /// <summary>
    /// Only refreshes the interactable flag. The acquire price is set in SetupButtons and
    /// OnAquireButtonClicked.
    /// </summary>
    private void ShowAquireSkillPanel()
    {
        SetSkillInfoState( AgentSkillsSubContentInfo.ESkillInfoState.NoSkill );
        m_AquireButton.Button.interactable = m_AquireButton.IsInteractable;
    }

    /// <summary>
    /// Searches only the race buttons, not the agent slots, and returns null when no race skill
    /// matches the id.
    /// </summary>
    private ButtonSkill GetButtonSkill( string aSkillId )
    {
        for (int i = 0; i < m_ButtonSkills.Count; ++i)
        {
            if (m_ButtonSkills[i].Skill.Id == aSkillId)
            {
                return m_ButtonSkills[i];
            }
        }

        return null;
    }

    private ButtonSkill GetButtonSkill( DSkill aSkill )
    {
        return aSkill == null ? null : GetButtonSkill( aSkill.Id );
    }

    /// <summary>
    /// An agent counts as training while it holds a TrainingAction that is not finished.
    /// </summary>
    private bool IsTraining()
    {
        return m_Agent.TrainingAction != null && !m_Agent.TrainingAction.IsFinished;
    }

    /// <summary>
    /// Requires that no roll or training is running and that the inventory holds the configured
    /// reroll price.
    /// </summary>
    private bool IsRerollInteractable()
    {
        return !m_IsRolling && !IsTraining() && Manager.Inventory.HasItemLotConfigs( TemplateConfig.AgencyConfig.RerollSkillPrice );
    }

    /// <summary>
    /// The price is the remaining training seconds passed through the bracket cost table of the
    /// default speed-up cost, paid in hard currency. Without a training action this returns false.
    /// </summary>
    private bool IsSpeedUpInteractable()
    {
        if (m_Agent.TrainingAction == null)
        {
            return false;
        }

        TBracketCostTable tableCost = TemplateConfig.GetBracketCostTable( TemplateConfig.GlobalConfig().DefaultSpeedUpCost.Id );
        var               price     = tableCost.MathIntervalFunction.GetValueInt( m_Agent.TrainingAction.GetTimeRemaining().TotalSeconds );

        return Manager.Inventory.HasItemLotConfigs( new TemplateItemLot( TemplateConfig.GetHardCurrency().TemplateId, price ) );
    }

    /// <summary>
    /// Requires m_SelectedRaceButtonSkill to be set. Registers the per-frame timer, marks that race
    /// button as training, and configures the speed-up button with the current price.
    /// </summary>
    private void StartTraining()
    {
        Manager.Update.Register( EUpdateType.Normal, UpdateStandardTimer );

        SetTrainingTimeDisplayed( true );

        m_SelectedRaceButtonSkill.SetTrainingState( ButtonSkill.ETrainingState.Training );
        SetSkillInfoState( AgentSkillsSubContentInfo.ESkillInfoState.Training );

        // Go to TrainingPanel
        TBracketCostTable tableCost = TemplateConfig.GetBracketCostTable( TemplateConfig.GlobalConfig().DefaultSpeedUpCost.Id );
        var               price     = tableCost.MathIntervalFunction.GetValueInt( m_Agent.TrainingAction.GetTimeRemaining().TotalSeconds );

        m_SpeedUpButton.Setup( "AgentSkill Screen", "Speed up training", price, TemplateConfig.GetCurrency( tableCost.Currency.Id), OnSpeedUpButtonClick, IsSpeedUpInteractable );
    }

    /// <summary>
    /// Undoes StartTraining: drops the timer callback, clears the training mark on the trained
    /// skill's race button, hides the timer, and rebuilds the panel for the current slot selection
    /// (or shows the no-skill panel without one). It then reconfigures the buttons.
    /// </summary>
    private void StopTraining( TrainingAction aTrainingAction )
    {
        Manager.Update.Unregister( EUpdateType.Normal, UpdateStandardTimer );

        ButtonSkill button = GetButtonSkill( aTrainingAction.SkillId );
        if (button != null)
        {
            button.SetTrainingState( ButtonSkill.ETrainingState.NotTraining );
        }

        SetTrainingTimeDisplayed( false );

        if (m_SelectedAgentButtonSkill == null)
        {
            SetSkillInfoState( AgentSkillsSubContentInfo.ESkillInfoState.NoSkill );
        }
        else
        {
            DisplayButtonSkillPanel();
        }

        SetupButtons();
    }

    /// <summary>
    /// Runs every frame while training. The price is recomputed from the shrinking remaining time,
    /// so the speed-up cost shown follows it.
    /// </summary>
    private void UpdateStandardTimer()
    {
        m_TrainingTimerText.text = m_Agent.TrainingAction.GetTimeRemainingInText();

        TBracketCostTable tableCost = TemplateConfig.GetBracketCostTable( TemplateConfig.GlobalConfig().DefaultSpeedUpCost.Id );
        var               price     = tableCost.MathIntervalFunction.GetValueInt( m_Agent.TrainingAction.GetTimeRemaining().TotalSeconds );

        m_SpeedUpButton.UpdatePrice( price, TemplateConfig.GetCurrency( tableCost.Currency.Id) );
    }

    private void SetTrainingTimeDisplayed( bool aDisplayed )
    {
        m_InTrainingTimerContainer.SetActive( aDisplayed );
    }

    /// <summary>
    /// Only starts the animation. The outcome is requested when StandardUpdateRollSkill reaches
    /// m_RollTime.
    /// </summary>
    private void RollNewSkill()
    {
        Manager.Update.Register( EUpdateType.Normal, StandardUpdateRollSkill );

        m_IsRolling = true;
    }

    /// <summary>
    /// Once m_RollTimer reaches m_RollTime the roll is finalized. Before that, each time the timer
    /// passes m_NextHighlightedSKillTime, a random missing race skill is highlighted and the next
    /// highlight time is pushed further out.
    /// </summary>
    private void StandardUpdateRollSkill()
    {
        m_RollTimer += Time.deltaTime;

        if (m_RollTimer >= m_RollTime)
        {
            // UpdateVisualForNewSkill below reads m_RolledSkill, which is only set when an
            // AGENT_ROLL_SKILL report for this agent reaches OnReport.
            Manager.CDCore.BroadcastCommand( CDDispatchId.AGENT_ROLL_SKILL, m_Agent, m_RerolledSkill );

            Manager.Update.Unregister( EUpdateType.Normal, StandardUpdateRollSkill );
            m_IsRolling = false;
            UpdateVisualForNewSkill();
            // ResetRollTimer clears m_RolledSkill, so it must run after UpdateVisualForNewSkill
            // has used that value.
            ResetRollTimer();

            Manager.CDCore.BroadcastCommand( CDDispatchId.PLAYSOUND, new object[]{ SoundStringHolder.LOTTERY_END_TICK} );
            return;
        }

        if (m_RollTimer >= m_NextHighlightedSKillTime)
        {
            ButtonSkill randomSkill = GetRandomRaceButtonSkill();
            // randomSkill is null when the agent already has every race skill, and
            // SelectRaceButtonSkill then only clears the current race selection.
            SelectRaceButtonSkill( randomSkill );
            CalculateNextHighlightedTIme();
            PlayLotteryNonFinalStepSound();
        }
    }

    private void PlayLotteryNonFinalStepSound()
    {
        if (!m_PlayedInitialLotterySound)
        {
            m_PlayedInitialLotterySound = true;
            Manager.CDCore.BroadcastCommand( CDDispatchId.PLAYSOUND, new object[]{ SoundStringHolder.LOTTERY_START_TICK} );
        }
        else
        {
            Manager.CDCore.BroadcastCommand( CDDispatchId.PLAYSOUND, new object[]{ SoundStringHolder.LOTTERY_MIDDLE_TICK} );
        }
    }

    private void ResetRollTimer()
    {
        m_IsRolling = false;
        m_RolledSkill = string.Empty;
        m_RollTimer = 0;
        m_NbOfSkillHighlighted = 0;
        m_NextHighlightedSKillTime = 0;
        m_PlayedInitialLotterySound = false;
    }

    private ButtonSkill GetRandomRaceButtonSkill()
    {
        var skillsRace = Manager.Race.GetRace( m_Agent.RaceId ).Skills;
        // This first draw is kept only if it passes the redraw loop below.
        int index = UnityEngine.Random.Range( 0, skillsRace.Count );

        // Counting the missing skills first lets the method return null instead of looping forever
        // when the agent lacks none of them.
        int missingCount = 0;
        for (int i = 0; i < skillsRace.Count; ++i)
        {
            if (!m_Agent.HasSkill( skillsRace[i].Id, false ))
            {
                ++missingCount;
            }
        }

        if (missingCount == 0)
        {
            return null;
        }

        // Redraws until it hits a race skill the agent lacks that is not the one just highlighted,
        // so two highlights in a row show the same button only when a single skill is missing.
        while (m_Agent.HasSkill( skillsRace[index].Id, false ) || (missingCount > 1 && m_LastSkillHighlightedForRoll == skillsRace[index].Id))
        {
            index = UnityEngine.Random.Range( 0, skillsRace.Count );
        }

        m_LastSkillHighlightedForRoll = skillsRace[index].Id;

        return GetButtonSkill( skillsRace[index].Id );
    }

    /// <summary>
    /// Example: if the curve gave 0.1, 0.15 and 0.2 for counts 1, 2 and 3, the highlights after the
    /// first one would fire at 0.1, 0.25 and 0.45 seconds of m_RollTimer.
    /// </summary>
    private void CalculateNextHighlightedTIme()
    {
        ++m_NbOfSkillHighlighted;
        m_NextHighlightedSKillTime += m_TimeBetweenHighlight.GetValueFloat( m_NbOfSkillHighlighted );
    }

    /// <summary>
    /// The slots are rebuilt before the rolled skill is selected so the new skill has a slot to
    /// select. The race button then takes the agent's copy of the skill and is marked Won.
    /// m_RolledSkill must match a race button, or newButtonSkill is null here.
    /// </summary>
    private void UpdateVisualForNewSkill()
    {
        var newButtonSkill = GetButtonSkill( m_RolledSkill );

        SelectRaceButtonSkill( newButtonSkill );
        ShowSkillInfoPanel( newButtonSkill.Skill );
        DisplayAgentButtonSkills( m_Agent );
        SelectAgentButtonSkill( m_RolledSkill );
        SetupButtons();

        DSkill skillGot = m_Agent.GetSkill( m_RolledSkill, false );
        newButtonSkill.SetSkill( skillGot );
        newButtonSkill.SetState( ButtonSkill.EState.Normal );
        newButtonSkill.SetLevelStyle( ButtonSkill.ELevel.Level );
        newButtonSkill.SetSelection( ButtonSkill.ESelection.Won );
    }

    /// <summary>
    /// The acquire price is indexed by the agent's current skill count. The delete listener is
    /// removed before it is added, so repeated calls leave a single listener.
    /// </summary>
    private void SetupButtons()
    {
        m_RerollButton.Setup("AgentSkill Screen", "Rerolled skill", new List<TemplateItemLot>(){TemplateConfig.AgencyConfig.RerollSkillPrice }, OnRerollButtonClicked, IsRerollInteractable);
        m_AquireButton.Setup("AgentSkill Screen", "Acquire new skill", TemplateConfig.AgencyConfig.AcquireSkillPrice.GetValueInt( m_Agent.NumberOfSkill ), TemplateConfig.AgencyConfig.AquireSkillCurrency.GetTemplate<TCurrency>(), OnAquireButtonClicked, IsAcquireBtnInteractable);
        SetupIncreaseButton();

        m_DeleteButton.onClick.RemoveListener( OnDeleteButtonClicked );
        m_DeleteButton.onClick.AddListener( OnDeleteButtonClicked );
        var inventoryList = Manager.Inventory.TryGetItems( EItemCategory.Agent );
        var amount = inventoryList == null ? 0 : inventoryList.Count;

        // With one agent or fewer in the inventory, delete is disabled and its image greyed.
        if (amount <= 1)
        {
            m_DeleteButton.interactable =  false;
            m_DeleteButtonImage.color = Color.gray;
        }
    }

    /// <summary>
    /// Ignored during the 0.2-second global cooldown and while rolling. Otherwise it asks to switch
    /// to the agency screen with this agent's unique id.
    /// </summary>
    public void OnBackButtonClick()
    {
        if (GlobalCooldown.IsOnCooldown( 0.2f ))
        {
            return;
        }

        if(m_IsRolling)
        {
            return;
        }
        
        Manager.CDCore.BroadcastCommand( CDDispatchId.SCREEN_CHANGE_CURRENT, EScreen.AgencyScreen, m_Agent.UniqueId );
    }

    private void SelectAgentAddButtonSkill()
    {
        ButtonSkill addButtonSkill = m_AgentSkillsLayoutGroup.GetAddButton();
        if (addButtonSkill != null)
        {
            SelectAgentButtonSkill( addButtonSkill );
        }
    }

    private void SelectAgentButtonSkill( DSkill aSkill )
    {
        if (aSkill != null)
        {
            SelectAgentButtonSkill( aSkill.Id );
        }
    }

    /// <summary>
    /// If no slot matches the id, the call still runs with null and so clears the slot selection.
    /// </summary>
    private void SelectAgentButtonSkill( string aSkillId )
    {
        ButtonSkill buttonSkill = null;
        for (int i = 0; i < m_AgentSkillsLayoutGroup.SkillItems.Count; ++i)
        {
            ButtonSkill currentButton = m_AgentSkillsLayoutGroup.SkillItems[i];
            if (currentButton != null && currentButton.Skill != null && currentButton.Skill.Id == aSkillId)
            {
                buttonSkill = currentButton;
                break;
            }
        }

        SelectAgentButtonSkill( buttonSkill );
    }

    /// <summary>
    /// Selecting a slot also selects the matching race button through SelectButtonSkill. A null
    /// argument clears the slot selection but leaves the race selection unchanged.
    /// </summary>
    private void SelectAgentButtonSkill( ButtonSkill aButtonSkill )
    {
        if (m_SelectedAgentButtonSkill != null)
        {
            m_SelectedAgentButtonSkill.SetSelection( ButtonSkill.ESelection.Unselected );
        }

        if (aButtonSkill != null)
        {
            aButtonSkill.SetSelection( ButtonSkill.ESelection.Selected );
            SelectButtonSkill( aButtonSkill.Skill );
        }

        m_SelectedAgentButtonSkill = aButtonSkill;
    }

    /// <summary>
    /// The race selection changes only when a race button with the same id exists; otherwise the
    /// previous race selection stays.
    /// </summary>
    private void SelectButtonSkill( DSkill aSkill )
    {
        // Should be more efficient to use a dictionary
        ButtonSkill newSelectedSkill = null;
        for (int i = 0; i < m_ButtonSkills.Count; ++i)
        {
            ButtonSkill button = m_ButtonSkills[i];
            if (button.Skill != null && aSkill != null && button.Skill.Id == aSkill.Id)
            {
                newSelectedSkill = button;
                break;
            }
        }

        if (newSelectedSkill != null)
        {
            SelectRaceButtonSkill( newSelectedSkill );
        }
    }

    private void SelectRaceButtonSkill( ButtonSkill aButtonSkill )
    {
        if (m_SelectedRaceButtonSkill != null)
        {
            m_SelectedRaceButtonSkill.SetSelection( ButtonSkill.ESelection.Unselected );
        }

        if (aButtonSkill != null)
        {
            aButtonSkill.SetSelection( ButtonSkill.ESelection.Selected );
        }

        m_SelectedRaceButtonSkill = aButtonSkill;
    }

    private void DisplaySkillEquipmentPanel()
    {
        SetSkillInfoState( AgentSkillsSubContentInfo.ESkillInfoState.SkillEquipment );
    }

    /// <summary>
    /// Clicking a race skill selects it and, if the agent owns that skill, the slot with the same
    /// id. For a skill that is not in training, the state is set to Skill even when the agent does
    /// not own it.
    /// </summary>
    private void OnRaceButtonSkillClicked( ButtonSkill aButtonSkill )
    {
        if (m_IsRolling)
        {
            return;
        }

        SelectRaceButtonSkill( aButtonSkill );
        SelectAgentButtonSkill( aButtonSkill.Skill );

        DSkill current = aButtonSkill.Skill;
        ShowSkillInfoPanel( current );

        if (IsTraining() && current.Id == m_Agent.TrainingAction.SkillId)
        {
            SetSkillInfoState( AgentSkillsSubContentInfo.ESkillInfoState.Training );
        }
        else
        {
            SetSkillInfoState( AgentSkillsSubContentInfo.ESkillInfoState.Skill );

            SetupIncreaseButton();
        }
    }

    /// <summary>
    /// Mirrors the slot selection onto the race grid, clearing the race selection when no race
    /// button matches, and rebuilds the panel.
    /// </summary>
    private void OnAgentButtonSkillClicked( ButtonSkill aButtonSkill )
    {
        if (m_IsRolling)
        {
            return;
        }

        SelectAgentButtonSkill( aButtonSkill );
        ButtonSkill raceButtonSkill = GetButtonSkill( aButtonSkill.Skill );
        SelectRaceButtonSkill( raceButtonSkill );
        DisplayButtonSkillPanel();

        SetupIncreaseButton();
    }

    /// <summary>
    /// Requires a selected slot. Broadcasts UNEQUIP_ITEM when the agent is equipped, then queues a
    /// TrainingAction timed by TrainingSkillTime at the next level; for example, a level-2 skill
    /// uses TrainingSkillTime(3). The screen starts training when the TIMED_ACTION_ADD report for
    /// this agent arrives in OnReport.
    /// </summary>
    public void OnIncreaseButtonClick()
    {
        if (m_IsRolling)
        {
            return;
        }
        SetupIncreaseButton();
        if (m_Agent.EquippedOnItem != null)
        {
            Manager.CDCore.BroadcastCommand( CDDispatchId.UNEQUIP_ITEM, m_Agent.EquippedOnItem, m_Agent );
        }

        DSkill skill = m_Agent.GetSkill( m_SelectedAgentButtonSkill.Skill.Id, false );
        var tTimedAction = new TTimedAction( 0, 0, 0, TemplateConfig.AgencyConfig.TrainingSkillTime.GetValueInt( skill.Level+1 ), 0, false, true );
        Manager.CDCore.BroadcastCommand( CDDispatchId.TIMED_ACTION_ADD, new TrainingAction( tTimedAction, m_Agent, m_SelectedAgentButtonSkill.Skill.Id ) );
    }

    /// <summary>
    /// There is no rolling guard here. The button is set up with IsAcquireBtnInteractable, which is
    /// false while rolling, and is re-priced for one skill more than the agent's current count.
    /// </summary>
    public void OnAquireButtonClicked()
    {
        RollNewSkill();
        m_AquireButton.Setup("AgentSkill Screen", "Acquire new skill", TemplateConfig.AgencyConfig.AcquireSkillPrice.GetValueInt( m_Agent.NumberOfSkill + 1 ), TemplateConfig.AgencyConfig.AquireSkillCurrency.GetTemplate<TCurrency>(), OnAquireButtonClicked, IsAcquireBtnInteractable);
    }

    /// <summary>
    /// Removes the selected slot's skill, resets its race button to level 0 with no level style,
    /// stores its id in m_RerolledSkill, and starts a lottery.
    /// </summary>
    public void OnRerollButtonClicked()
    {
        if(m_IsRolling)
        {
            return;
        }

        if (m_SelectedAgentButtonSkill == null || m_SelectedAgentButtonSkill.Skill == null)
        {
            return;
        }

        DSkill selectedSkill = m_SelectedAgentButtonSkill.Skill;
        RemoveSkill( selectedSkill );

        m_RerolledSkill = selectedSkill.Id;
        ButtonSkill rerolledButtonSkill = GetButtonSkill( selectedSkill.Id );
        if (rerolledButtonSkill != null)
        {
            rerolledButtonSkill.SetLevel( 0 );
            rerolledButtonSkill.SetLevelStyle( ButtonSkill.ELevel.NoLevel );
        }

        RollNewSkill();

        m_RerollButton.Setup("AgentSkill Screen", "Reroll skill", new List<TemplateItemLot>(){TemplateConfig.AgencyConfig.RerollSkillPrice }, OnRerollButtonClicked, IsRerollInteractable);
        m_IncreaseButton.Button.interactable = m_IncreaseButton.IsInteractable;
    }

    /// <summary>
    /// Only opens a confirm popup. The agent is removed in OnDeleteAgentPopupClose, and only on
    /// Okay.
    /// </summary>
    public void OnDeleteButtonClicked()
    {
        if (m_IsRolling)
        {
            return;
        }

        PopupConfig popupConfig = new PopupConfig();
        popupConfig.TitleLocKey = LocalizationDriver.Instance.GetString( ELocSections.general, "UI_POPUP_DeleteAgent_Title" );
        popupConfig.TextLocKey = LocalizationDriver.Instance.GetString( ELocSections.general, "UI_POPUP_DeleteAgent_Desc" );
        popupConfig.CancelButtonLocKey = LocalizationDriver.Instance.GetString( ELocSections.general, "UI_BTN_Cancel" );
        popupConfig.ConfirmButtonLocKey = LocalizationDriver.Instance.GetString( ELocSections.general, "UI_BTN_Ok" );
        popupConfig.OnClose += OnDeleteAgentPopupClose;

        Manager.CDCore.BroadcastCommand( CDDispatchId.SCREEN_OPEN, EScreen.PopupGeneric, popupConfig );
    }

    /// <summary>
    /// OnBackButtonClick may return early on cooldown or while rolling, and the ITEM_REMOVE
    /// broadcast still goes out in that case.
    /// </summary>
    private void OnDeleteAgentPopupClose( EScreenResponse aReponse )
    {
        if (aReponse == EScreenResponse.Okay)
        {
            OnBackButtonClick();
            Manager.CDCore.BroadcastCommand( CDDispatchId.ITEM_REMOVE, new DispatchRemoveItemContent( m_Agent, 1, EventReasons.ItemSold, "Agent Skill Screen", "User deletes his agent" ) );
        }
    }

    /// <summary>
    /// Rebuilds the slots right after the removal broadcast and sets the skill's race button back
    /// to the None state.
    /// </summary>
    private void RemoveSkill( DSkill aSkill )
    {
        Manager.CDCore.BroadcastCommand( CDDispatchId.AGENT_REMOVE_SKILL, m_Agent, aSkill.Id );

        DisplayAgentButtonSkills( m_Agent );
        ButtonSkill button = GetButtonSkill( aSkill );

        if (button != null)
        {
            button.SetState( ButtonSkill.EState.None );
        }
    }

    /// <summary>
    /// OnReport handles a TIMED_ACTION_REMOVE report for this agent's training by calling
    /// StopTraining.
    /// </summary>
    public void OnCancelButtonClicked()
    {
        Manager.CDCore.BroadcastCommand( CDDispatchId.TIMED_ACTION_REMOVE, m_Agent.TrainingAction );
    }

    /// <summary>
    /// OnReport treats a TIMED_ACTION_COMPLETE report for this agent's training the same way as a
    /// removal.
    /// </summary>
    private void OnSpeedUpButtonClick()
    {
        m_Agent.TrainingAction.ExecuteNow();
    }

    public bool IsAcquireBtnInteractable()
    {
        return !m_IsRolling && !IsTraining();
    }

    public bool IsIncreaseBtnInteractable()
    {
        return !m_IsRolling && !IsTraining();
    }

    /// <summary>
    /// Increase is shown only for a selected non-equipment skill below SkillMaxLevel, priced by
    /// IncreaseSkillPrice at the next level (a level-3 skill uses index 4). Reroll is shown for any
    /// selected non-equipment skill. With no selection or an equipment skill, both are hidden.
    /// </summary>
    private void SetupIncreaseButton()
    {
        DSkill selected = null;
        if (m_SelectedAgentButtonSkill != null && m_SelectedAgentButtonSkill.Skill != null)
        {
            selected = m_SelectedAgentButtonSkill.Skill;
        }

        if (selected != null && !selected.IsFromEquipment)
        {
            if (selected.Level < TemplateConfig.AgencyConfig.SkillMaxLevel)
            {
                m_IncreaseButton.gameObject.SetActive( true );
                var incIndex = selected.Level+1;
                
                var levelUpCost = TemplateConfig.AgencyConfig.IncreaseSkillPrice.GetValueInt( incIndex );
                m_IncreaseButton.Setup("AgentSkill Screen", "Increase skill level", levelUpCost, TemplateConfig.AgencyConfig.IncreaseSkillCurrency.GetTemplate<TCurrency>(), OnIncreaseButtonClick, IsIncreaseBtnInteractable);
            }
            else
            {
                m_IncreaseButton.gameObject.SetActive( false );
            }

            m_RerollButton.gameObject.SetActive( true );
        }
        else
        {
            m_IncreaseButton.gameObject.SetActive( false );
            m_RerollButton.gameObject.SetActive( false );
        }
    }

    /// <summary>
    /// Handles four reports. An increase refreshes the slots, the race button and the increase
    /// button. A roll stores the rolled id. Removal or completion of this agent's training stops
    /// it. A new training action for this agent reports START_INCREASE_SKILL_AGENT and starts it.
    /// </summary>
    override public void OnReport( CDDispatch aCDDispatch )
    {
        base.OnReport( aCDDispatch );

        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.AGENT_INCREASE_SKILL:
                var character = (Agent) aCDDispatch.m_Params[0];
                // Agents are compared by reference here, but by UniqueId in the timed-action cases
                // below.
                if (character == m_Agent)
                {
                    string skillId = (string) aCDDispatch.m_Params[1];
                    m_AgentSkillsLayoutGroup.RefreshAllButtons();
                    RefreshButtonSkill( skillId );
                    SetupIncreaseButton();
                }

                break;
            case CDDispatchId.AGENT_ROLL_SKILL:
                var charac = (Agent) aCDDispatch.m_Params[0];
                if (charac == m_Agent)
                {
                    m_RolledSkill = (string) aCDDispatch.m_Params[1];
                }

                break;
            case CDDispatchId.TIMED_ACTION_REMOVE:
            case CDDispatchId.TIMED_ACTION_COMPLETE:
                BaseTimedAction actionRemove = (BaseTimedAction) aCDDispatch.m_Params[0];
                if (actionRemove is TrainingAction && m_Agent != null && ((TrainingAction) actionRemove).Agent.UniqueId == m_Agent.UniqueId)
                {
                    StopTraining( (TrainingAction) actionRemove );
                }
                break;
            case CDDispatchId.TIMED_ACTION_ADD:
                BaseTimedAction actionAdd = (BaseTimedAction) aCDDispatch.m_Params[0];
                if (actionAdd is TrainingAction && m_Agent != null && ((TrainingAction) actionAdd).Agent.UniqueId == m_Agent.UniqueId)
                {
                    Manager.CDCore.BroadcastReport( CDDispatchId.START_INCREASE_SKILL_AGENT, m_Agent );
                    StartTraining();
                }
                break;
        }
    }


    /// <summary>
    /// A back-button command with the AgentSkillScreen handle acts like the on-screen back button.
    /// Every command is still passed on to the base class.
    /// </summary>
    public override void OnCommand(CDDispatch aCDDispatch)
    {
        if (aCDDispatch.m_DispatchID == CDDispatchId.EXECUTE_BACK_BUTTON_CODE)
            ManageSubMenuBackButtonAction( (EBackButtonHandle)aCDDispatch.m_Params[0] );

        base.OnCommand(aCDDispatch);
    }

    /* --- BACK BUTTON MANAGEMENT --- */
    private void ManageSubMenuBackButtonAction(EBackButtonHandle aBackButtonId)
    {
        if(aBackButtonId == EBackButtonHandle.AgentSkillScreen)
        {
            OnBackButtonClick();
        }
    }
}
