/*
 * Shows one energy type as a panel. Setup writes the energy type to the animator, fills in the
 * localized name, adds an energy button and subscribes to culture changes, so that OnCultureChange
 * can read the name again from the stored config. OnDestroy removes that subscription.
 */
using allalor.common.patterns;
using allalor.localization.driver;
using TMPro;
using UnityEngine;

public class PanelRaceSelection : MonoBehaviour
{
    [SerializeField]
    private Animator m_Animator;

    [SerializeField]
    private ButtonEnergyType m_ButtonEnergyTypePrefab;

    [SerializeField]
    private RectTransform m_ButtonEnergyTypeContainer;

    [SerializeField]
    private TextMeshProUGUI m_EnergyText;

    /// <summary>
    /// Stored by Setup so the culture-change handler can look the name up again. It stays null
    /// until Setup runs.
    /// </summary>
    private TEnergy m_TEnergy;

    public void Setup(TEnergy aEnergyCfg)
    {
        m_Animator.SetInteger("EnergyType", (int)aEnergyCfg.EnergyType);
        m_EnergyText.text = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.content, aEnergyCfg.Name);
        if (Manager.Tutorial.IsTutorialPlaying)
        {
            // The tutorial element id is the fixed prefix followed by the enum name of the energy
            // type.
            m_EnergyText.transform.InjectTutorialElement("GRID_Race_Selection_Panel_" + aEnergyCfg.EnergyType.ToString());
        }
        m_TEnergy = aEnergyCfg;

        ButtonEnergyType lButtonEnergy = Instantiate(m_ButtonEnergyTypePrefab);
        lButtonEnergy.transform.SetParent(m_ButtonEnergyTypeContainer, false);
        lButtonEnergy.Setup(aEnergyCfg.EnergyType, ButtonEnergyType.EState.NormalEmpty);

        Singleton<LocalizationDriver>.Instance.OnCultureChanged += OnCultureChange;
    }

    private void OnDestroy()
    {
        // The singleton is checked before unsubscribing, so destroying the panel does not touch a
        // localization driver that no longer exists.
        if (Singleton<LocalizationDriver>.Instance != null)
        {
            Singleton<LocalizationDriver>.Instance.OnCultureChanged -= OnCultureChange;
        }
    }

    private void OnCultureChange(LanguageAndCulture aPreviousLanguage, LanguageAndCulture aNewLanguage)
    {
        m_EnergyText.text = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.content, m_TEnergy.Name); ;
    }
}
