/*
 * Fills one recipe requirement row for an energy or race requirement: an animator state for
 * fulfilment, a button in a container and a localized instruction naming the energy or race. Setup
 * builds the row and then subscribes to culture changes. OnCultureChange rewrites only the
 * instruction text from the stored requirement, and OnDestroy removes the subscription.
 */
using TMPro;
using UnityEngine;
using allalor.localization.driver;

public class PanelRecipeItemNormal : MonoBehaviour
{
    public enum EState
    {
        Sufficient,
        Insufficient,
    }

    private static readonly string INSTRUCTION_SECTOR       = "RECIPERACE_Instruction_Sector";
    private static readonly string UNDISCOVERED_RACE        = "RACE_Undiscovered_Name";
    [SerializeField] private Animator m_Animator            = null;
    [SerializeField] private ButtonRace m_ButtonRacePrefab  = null;
    [SerializeField] private ButtonEnergyType m_ButtonEnergyPrefab = null;
    [SerializeField] private RectTransform m_ButtonContainer= null;
    [SerializeField] private TextMeshProUGUI m_TxtInfo      = null;

    /// <summary>
    /// Stored by Setup so that OnCultureChange can rebuild the text; culture-change events only
    /// arrive after it is set, because the subscription is made at the end of Setup.
    /// </summary>
    private RecipeRequirement                               m_RecipeRequirement = null;

    public void Setup( RecipeRequirement aRequirement )
    {
        // The animator state reflects fulfilment, while the buttons below are always drawn in
        // their normal look.
        m_Animator.SetInteger( "State", aRequirement.IsFulfilled ? (int)EState.Sufficient : (int)EState.Insufficient );

        m_RecipeRequirement                 = aRequirement;
        string                              aInstructionText    = LocalizationDriver.Instance.GetString(ELocSections.content, INSTRUCTION_SECTOR );
        // Only Energy and Race categories fill the row; for any other category the text and
        // container stay as they were, and the subscription is still made.
        if ( aRequirement.Template.Category == EItemCategory.Energy )
        {
            ButtonEnergyType                    aButtonEnergyType = Instantiate(m_ButtonEnergyPrefab);
            aButtonEnergyType.transform.SetParent( m_ButtonContainer, false );
            aButtonEnergyType.Setup(((TEnergy)aRequirement.Template).EnergyType, ButtonEnergyType.EState.NormalFilled);
            // The energy template's Name is itself a key in the content section, not display text.
            string                              aEnergyName         = LocalizationDriver.Instance.GetString(ELocSections.content, ((TEnergy)aRequirement.Template).Name);
            m_TxtInfo.text                      = string.Format( aInstructionText, aEnergyName );
        }
        else if ( aRequirement.Template.Category == EItemCategory.Race )
        {
            ButtonRace                          aButtonRace = Instantiate(m_ButtonRacePrefab);
            aButtonRace.transform.SetParent( m_ButtonContainer, false );
            Race                                aRace = Manager.Race.GetRace(((TRaceEnergy)aRequirement.Template).RaceId.Id);
            aButtonRace.Setup(aRace, ButtonRace.EName.NoName, ButtonRace.EQty.NoQty, ButtonRace.EState.Normal, ButtonRace.EIsReputation.No);
            // Discovery is checked against the runtime race so the name can be hidden while the
            // button still shows the race.
            bool                                aIsRaceDiscovered = Manager.Race.IsRaceDiscovered(aRace.Data.Id);
            // An undiscovered race shows the shared placeholder name key instead of its own name
            // key.
            string                              aRaceName         = LocalizationDriver.Instance.GetString(ELocSections.content, aIsRaceDiscovered ? aRace.Data.Name : UNDISCOVERED_RACE);
            m_TxtInfo.text                      = string.Format( aInstructionText, aRaceName );
        }

        // Paired with the unsubscribe in OnDestroy.
        LocalizationDriver.Instance.OnCultureChanged += OnCultureChange;
    }

    private void                            OnDestroy()
    {
        if(LocalizationDriver.Instance != null)
        {
            LocalizationDriver.Instance.OnCultureChanged -= OnCultureChange;
        }
    }

    /// <summary>
    /// Repeats the text part of Setup in the new language without recreating the buttons or
    /// touching the animator.
    /// </summary>
    private void                            OnCultureChange( LanguageAndCulture aPreviousLanguage, LanguageAndCulture aNewLanguage )
    {
        string                              aInstructionText    = LocalizationDriver.Instance.GetString(ELocSections.content, INSTRUCTION_SECTOR );

        if ( m_RecipeRequirement.Template.Category == EItemCategory.Energy )
        {
            string                              aEnergyName = LocalizationDriver.Instance.GetString(ELocSections.content, ((TEnergy)m_RecipeRequirement.Template).Name);
            m_TxtInfo.text                      = string.Format( aInstructionText, aEnergyName );
        }
        else if ( m_RecipeRequirement.Template.Category == EItemCategory.Race )
        {
            Race                                aRace = Manager.Race.GetRace(((TRaceEnergy)m_RecipeRequirement.Template).RaceId.Id);
            bool                                aIsRaceDiscovered = Manager.Race.IsRaceDiscovered(aRace.Data.Id);
            string                              aRaceName         = LocalizationDriver.Instance.GetString(ELocSections.content, aIsRaceDiscovered ? aRace.Data.Name : UNDISCOVERED_RACE);
            m_TxtInfo.text                      = string.Format( aInstructionText, aRaceName );
        }
    }
}
