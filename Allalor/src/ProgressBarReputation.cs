/*
 * Shows one race's reputation progress: current and next level, two sliders animated with DOTween,
 * a reward button, the next habitat level, a description and a reputation count. Setup stores the
 * race id, sets the animator state, creates the reward button in Reputation mode, refreshes with
 * the sliders snapped, sets the energy type and registers for dispatch reports. OnReport refreshes
 * the bar when a report names this race, and re-localizes texts on a culture change. Animator
 * values are kept in fields so that OnEnable can apply them again. The race's TaggedProgression
 * holds the last progression shown, so each refresh animates from it and then updates it.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using allalor.localization.driver;

public class ProgressBarReputation : MonoBehaviour, ICDReportListener
{
    /// <summary>
    /// Cast to int for the Animator "Reward" parameter; MaxLevel replaces Shown or Hidden once the
    /// race reaches its top level.
    /// </summary>
    private enum EReward
    {
        Hidden,
        Shown,
        MaxLevel,
    }

    /// <summary>
    /// Cast to int for the Animator "State" parameter; only Reputation mode creates a reward
    /// button.
    /// </summary>
    public enum EState
    {
        Reputation,
        Visit,
    }

    /// <summary>
    /// Localization keys passed to the reward button for its popup title and claim button while a
    /// reward is claimable.
    /// </summary>
    private static readonly string REWARD_POPUP_TITLE_LOCKEY    = "UI_POPUP_ReputationReward_Title";
    private static readonly string REWARD_POPUP_BUTTON_LOCKEY   = "UI_BTN_Claim";
    private static readonly string NEXT_HABITAT_LOCKEY          = "UI_SCREEN_Reputation_NextHabitat";

    [SerializeField] private Animator                   m_Animator                              = null;
    [SerializeField] private TextMeshProUGUI            m_CurrentLevelText                      = null;
    [SerializeField] private TextMeshProUGUI            m_NextLevelText                         = null;
    [SerializeField] private Slider                     m_FrontSlider                           = null;
    [SerializeField] private Slider                     m_BackSlider                            = null;
    [SerializeField] private ButtonItemGeneric          m_ButtonItemGenericPrefab               = null;
    [SerializeField] private Transform                  m_ButtonItemGenericContainer            = null;
    [SerializeField] private TextMeshProUGUI            m_NextHabitatInfo                       = null;
    [SerializeField] private TextMeshProUGUI            m_DescText                              = null;
    [SerializeField] private TextMeshProUGUI            m_ReputationQty                         = null;
    /// <summary>
    /// The first duration moves the leading slider and the second the trailing one, as UpdateBar
    /// appends them in sequence.
    /// </summary>
    [SerializeField] private float                      m_FirstSliderTweenDuration              = 0.0f;
    [SerializeField] private float                      m_SecondSliderTweenDuration             = 0.0f;

    /// <summary>
    /// These three fields mirror the animator parameters, so OnEnable can apply them again after
    /// the object is re-enabled.
    /// </summary>
    private EState                                      m_State                                 = EState.Reputation;
    private EEnergyTypeUI                               m_EnergyType                            = EEnergyTypeUI.Neutral;
    private EReward                                     m_Reward                                = EReward.Hidden;
    private ButtonItemGeneric                           m_ButtonItemGeneric                     = null;
    private string                                      m_RaceId                                = null;
    /// <summary>
    /// Set by Setup; rewards are only offered when this is true and the race's progression is full,
    /// as CanReward checks.
    /// </summary>
    private bool                                        m_CanReward                             = false;
    /// <summary>
    /// Killed before each new sequence and on destroy, so two tweens never drive the sliders at
    /// once.
    /// </summary>
    private Sequence                                    m_TweenSequence                         = null;

    private float                                       m_TargetValue                           = 0;

    /// <summary>
    /// True only when rewards were enabled in Setup and LevelProgression is 1 or more; for example,
    /// progression 0.8 gives false even when rewards are enabled.
    /// </summary>
    private bool                                        CanReward
    {
        get
        {
            return m_CanReward && Manager.Race.GetRace(m_RaceId).LevelProgression >= 1;
        }
    }

    public Slider                                       Slider
    {
        get
        {
            return m_FrontSlider;
        }
    }

    public ButtonItemGeneric                            RewardButton
    {
        get
        {
            return m_ButtonItemGeneric;
        }
    }

    public TextMeshProUGUI                              NextHabitatText
    {
        get
        {
            return m_NextHabitatInfo;
        }
    }
    
    /// <summary>
    /// Must run before Refresh, OnReport or the culture handler can work, since they look the race
    /// up by m_RaceId. Rewards are off unless aCanReward is passed.
    /// </summary>
    public void                                         Setup( string aRaceId, EState aState, bool aCanReward = false )
    {
        m_RaceId            = aRaceId;
        SetState( aState );
        m_CanReward         = aCanReward;
        Race                aRace = Manager.Race.GetRace(m_RaceId);

        if ( m_TweenSequence != null )
        {
            m_TweenSequence.Kill();
        }

        // The reward button is created once and only in Reputation mode; in Visit mode it stays
        // null, and Refresh skips all reward button work.
        if ( aState == EState.Reputation && m_ButtonItemGeneric == null )
        {
            // Instantiated straight into the container with worldPositionStays false.
            m_ButtonItemGeneric = Instantiate(m_ButtonItemGenericPrefab, m_ButtonItemGenericContainer, false );
        }

        // Initial refresh: both sliders snap to the race's TaggedProgression before the bar
        // animates towards LevelProgression.
        Refresh( aRace, true );
        
        TRace               aRaceTemplate   = TemplateConfig.GetRace( aRace.Data.Id );
        // The energy type comes from the energy template referenced by the race template, not from
        // the race's runtime data.
        SetEnergy( TemplateConfig.GetEnergy( aRaceTemplate.Energy.Id ).EnergyType );

        // Paired with Unregister in OnDestroy.
        Manager.CDCore.Register( this );
    }

    private void                                        OnEnable()
    {
        //This is needed because animators work in a weird way where if you set the value on disabled game object, it will revert back after being enabled
        SetState( m_State );
        SetEnergy( m_EnergyType );
        SetReward( m_Reward );
    }

    private void                                        SetState( EState aState )
    {
        // The field is written even when the animator cannot take the value yet, so OnEnable can
        // apply it later.
        m_State             = aState;
        SetAnimatorInteger( "State", (int)aState );
    }

    private void                                        SetEnergy( EEnergyTypeUI aEnergyType )
    {
        m_EnergyType        = aEnergyType;
        SetAnimatorInteger("EnergyType", (int)aEnergyType );
    }

    private void                                        SetReward( EReward aReward )
    {
        m_Reward            = aReward;
        SetAnimatorInteger( "Reward", (int)aReward );
    }

    private void                                        SetAnimatorInteger( string aParam, int aValue )
    {
        //Disabled animator throws an error, hence this method is needed
        //Reference: https://issuetracker.unity3d.com/issues/enabling-animator-component-happens-to-be-throwing-an-unassigned-reference-exception-error
        if ( m_Animator.isInitialized == true )
        {
            m_Animator.SetInteger( aParam, aValue );
        }
    }

    /// <summary>
    /// With aInitialSetup true, both sliders first jump to TaggedProgression; UpdateBar then
    /// animates from TaggedProgression to LevelProgression. Afterwards TaggedProgression takes the
    /// new value, so the next refresh starts from what is now shown.
    /// </summary>
    private void                                        Refresh( Race aRace, bool aInitialSetup = false )
    {
        m_DescText.text     = LocalizationDriver.Instance.GetString(ELocSections.content, aRace.Data.Description);

        //Current Level and slider values
        m_CurrentLevelText.text                     = aRace.Data.Level.ToString();

        if ( aInitialSetup == true )
        {
            // Both sliders are set to the same value so the animation starts with no gap between
            // them.
            m_FrontSlider.value                     = aRace.TaggedProgression;
            m_BackSlider.value                      = aRace.TaggedProgression;
        }
        
        // Starts as Shown only when rewards are enabled and progression is full; the max-level
        // branch below overrides it.
        EReward             aReward                 = m_CanReward && aRace.LevelProgression >= 1 ? EReward.Shown : EReward.Hidden;
        
        if ( aRace.IsMaxLevelReach == true )
        {
            //this is max level
            m_NextLevelText.text                    = LocalizationDriver.Instance.GetString(ELocSections.general, "UI_SCREEN_Reputation_MaxLevel");
            
            UpdateBar( aRace.TaggedProgression, aRace.LevelProgression );

            aReward                                 = EReward.MaxLevel;

            if ( m_ButtonItemGeneric != null )
            {
                // At max level there is nothing to claim, so the reward button is hidden.
                m_ButtonItemGeneric.gameObject.SetActive( false );
            }
        }
        else
        {
            //this is not max Level
            m_NextLevelText.text                    = (aRace.Data.Level + 1).ToString();

            UpdateBar( aRace.TaggedProgression, aRace.LevelProgression );
        }

        // Records the progression just animated to, so the next RACE_REPUTATION_CHANGE animates
        // only the difference.
        aRace.TaggedProgression                     = aRace.LevelProgression;
        
        SetReward( aReward );

        // Below max level the button is shown again, since it may have been hidden while at max
        // level.
        if ( m_ButtonItemGeneric != null && aRace.IsMaxLevelReach == false )
        {
            m_ButtonItemGeneric.gameObject.SetActive( true );
            ButtonItemGeneric.EStatus               aRewardStatus = CanReward ? ButtonItemGeneric.EStatus.Claimable : ButtonItemGeneric.EStatus.Unclaimed;
            // The cast gives the conditional a delegate type; a method group and a bare null have
            // none. A non-claimable button gets no click action.
            Action                                  aAction = CanReward ? OnRewardButtonClicked : (Action)null;
            // Claimable rewards use this bar's popup keys; otherwise the button's default keys are
            // restored, so a refresh never keeps the keys from an earlier state.
            if ( CanReward )
            {
                m_ButtonItemGeneric.SetPopupLocKeys( REWARD_POPUP_TITLE_LOCKEY, REWARD_POPUP_BUTTON_LOCKEY );
            }
            else
            {
                m_ButtonItemGeneric.ResetPopupLocKeys();  
            }

            m_ButtonItemGeneric.Refresh(aRace.Data.NextReward, aRace.Data.QtyNextReward, aRewardStatus, aAction);
        }

        string                                              aNextHabitatLocText     = LocalizationDriver.Instance.GetString(ELocSections.general, NEXT_HABITAT_LOCKEY );
        // int.MaxValue means no further habitat level, and the text is then cleared.
        int                                                 aNextLevelProgressionHabitat  = CalculateNextLevelRequiredForNewHabitat(aRace);
        
        m_NextHabitatInfo.text                      = aNextLevelProgressionHabitat != int.MaxValue ? string.Format(aNextHabitatLocText, aNextLevelProgressionHabitat) : string.Empty;

        // At max level both numbers come from the previous level's reward threshold, so the text
        // reads like "500/500". Otherwise it shows the current reputation over the current level's
        // threshold, like "120/300".
        float                               aReputationProgressNeeded = aRace.IsMaxLevelReach ? aRace.GetReputationRewardByLevel(aRace.Data.Level-1).ReputationNeeded : aRace.Data.Reputation;
        float                               aReputationTotalNeeded   = aRace.IsMaxLevelReach ? aReputationProgressNeeded : aRace.GetCurrentReputLevelReward().ReputationNeeded;
        m_ReputationQty.text = aReputationProgressNeeded + "/" + aReputationTotalNeeded;
    }

    /// <summary>
    /// Public, so callers can animate the bar directly; the running sequence is killed first, so
    /// only the latest call drives the sliders.
    /// </summary>
    public void                                             UpdateBar( float aStart, float aEnd )
    {
        if ( m_TweenSequence != null )
        {
            m_TweenSequence.Kill();
        }
        
        m_TweenSequence = DOTween.Sequence();

        // On a drop the front slider falls first and the back one follows; on a gain the back
        // slider rises first and the front one follows. In both cases the second slider lags
        // behind the first during the animation.
        if ( aEnd < aStart )
        {
            m_TweenSequence.Append( m_FrontSlider.DOValue(aEnd, m_FirstSliderTweenDuration).SetEase(Ease.InOutQuad) );
            m_TweenSequence.Append( m_BackSlider.DOValue(aEnd, m_SecondSliderTweenDuration).SetEase(Ease.InOutQuad).OnUpdate(()=>UpdateDisplayedRep(m_BackSlider)));
        }
        else
        {
            m_TweenSequence.Append( m_BackSlider.DOValue(aEnd, m_FirstSliderTweenDuration).SetEase(Ease.InOutQuad) );
            m_TweenSequence.Append( m_FrontSlider.DOValue(aEnd, m_SecondSliderTweenDuration).SetEase(Ease.InOutQuad).OnUpdate(()=> UpdateDisplayedRep(m_FrontSlider)));
        }
    }

    private void                                            UpdateDisplayedRep( Slider aSlider )
    {
        
    }
    
    /// <summary>
    /// The race decides the level; int.MaxValue from it means no further habitat.
    /// </summary>
    private int                                             CalculateNextLevelRequiredForNewHabitat( Race aRace )
    {
        return aRace.GetNextHabitatLevel();
    }

    /// <summary>
    /// Reports carry the race id as the first parameter; reports for other races and other dispatch
    /// ids are ignored.
    /// </summary>
    public void                                             OnReport(CDDispatch aCDDispatch)
    {
        switch ( aCDDispatch.m_DispatchID )
        {
            case CDDispatchId.RACE_REPUTATION_LEVEL_UP:
            {
                // A level-up refreshes with the sliders snapped to TaggedProgression before
                // animating, while a plain reputation change below only animates from the value
                // already shown.
                if ( string.CompareOrdinal((string)aCDDispatch.m_Params[0], m_RaceId ) == 0 )
                {
                    Refresh( Manager.Race.GetRace(m_RaceId), true );
                }
                break;
            }

            case CDDispatchId.RACE_REPUTATION_CHANGE:
            {
                if ( string.CompareOrdinal((string)aCDDispatch.m_Params[0], m_RaceId ) == 0 )
                {
                    Refresh( Manager.Race.GetRace(m_RaceId), false );
                }
                break;
            }

            case CDDispatchId.CULTURE_CHANGE:
            {
                OnCultureChange();
                break;
            }
        }
    }

    private void                                            OnDestroy()
    {
        // Unregistering is skipped when no dispatch core exists.
        if ( Manager.CDCore != null )
        {
            Manager.CDCore.Unregister(this );
        }

        if ( m_TweenSequence != null )
        {
            m_TweenSequence.Kill();
        }
    }

    private void                                            OnRewardButtonClicked()
    {
        // The claim sound only plays when the reward button has no preview.
        if ( m_ButtonItemGeneric != null && m_ButtonItemGeneric.HasPreview() == false)
        {
            Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND, SoundStringHolder.WOW_MOMENT_CLAIM_REWARD);   
        }

        // Broadcasts the same dispatch id that OnReport handles for this race.
        Manager.CDCore.BroadcastCommand(CDDispatchId.RACE_REPUTATION_LEVEL_UP, m_RaceId );
    }

    /// <summary>
    /// Only localized texts are rebuilt; numbers, sliders and the reward button are left as they
    /// are. The next-level text is only replaced at max level, since below it the text is a plain
    /// number.
    /// </summary>
    private void                                            OnCultureChange()
    {
        if ( Manager.Race.GetRace(m_RaceId).IsMaxLevelReach == true )
        {
            m_NextLevelText.text                    = LocalizationDriver.Instance.GetString(ELocSections.general, "UI_SCREEN_Reputation_MaxLevel");
        }
        m_DescText.text                             = LocalizationDriver.Instance.GetString(ELocSections.content, Manager.Race.GetRace(m_RaceId).Data.Description);
        string                                      aNextHabitatLocText                       = LocalizationDriver.Instance.GetString(ELocSections.general, NEXT_HABITAT_LOCKEY );
        int                                         aNextLevelProgressionHabitat              = CalculateNextLevelRequiredForNewHabitat(Manager.Race.GetRace(m_RaceId));
        m_NextHabitatInfo.text                      = aNextLevelProgressionHabitat != int.MaxValue ? string.Format(aNextHabitatLocText, aNextLevelProgressionHabitat) : string.Empty;
    }
    
    /// <summary>
    /// Needs the reward button, which exists only after Setup has run in Reputation mode.
    /// </summary>
    public void                                             SetupTutorialButton(string aId)
    {
        m_ButtonItemGeneric.AttachTutorialButtonElement(aId);
    }
}
