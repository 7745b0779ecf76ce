/*
 * Lists discovered races grouped by energy type, with one tab button per energy. Start builds the
 * tabs from the energies of discovered races and selects the first one. Selecting an energy
 * reuses, adds or destroys race displayers until their count matches the races discovered for that
 * energy, then refreshes the tab states and the localized title. On a culture change the title is
 * rebuilt from the selected energy.
 */
using System;
using System.Collections.Generic;
using allalor.common.patterns;
using allalor.localization.driver;
using TMPro;
using UnityEngine;

public class ReputationPanel : MonoBehaviour
{
    [SerializeField]
    private ReputationRaceDisplayer m_RaceItemPrefab = null;

    [SerializeField]
    private Transform m_ReputationListContainer = null;

    [SerializeField]
    private ButtonReputationMenu m_ButtonReputationMenuPrefab = null;

    [SerializeField]
    private Transform m_ButtonReputationMenuContainer = null;

    [SerializeField]
    private TextMeshProUGUI m_TitleText = null;

    [Header("Tutorial")]
    [SerializeField]
    private TutorialElement m_EnergyTutorialElement = null;

    /// <summary>
    /// Displayers are reused across energy selections, and the list grows and shrinks with the race
    /// count.
    /// </summary>
    private List<ReputationRaceDisplayer> m_ReputationRaceDisplayers = new List<ReputationRaceDisplayer>();

    private EEnergyTypeUI m_SelectedEnergy;
    /// <summary>
    /// Holds one tab per energy type, filled once in CreateMenu. Dictionary.Add throws on a
    /// duplicate key, so the energies are deduplicated first.
    /// </summary>
    private readonly Dictionary<EEnergyTypeUI, ButtonReputationMenu> m_MenuButtons = new Dictionary<EEnergyTypeUI, ButtonReputationMenu>();

    /// <summary>
    /// Stays true until the first UpdateDisplay. CreateMenu selects the first energy only while it
    /// is still true, so a SelectEnergy call made before Start keeps its selection.
    /// </summary>
    private bool defaultDisplay = true;

    private void Start()
    {
        CreateMenu();

        Singleton<LocalizationDriver>.Instance.OnCultureChanged += OnCultureChange;
    }

    private void UpdateDisplay()
    {
        System.Collections.Generic.List<Race> lRaces = Manager.Race.GetRaceDiscoveredByEnergy(m_SelectedEnergy);

        // Existing displayers are pointed at the new races by index, and any extra races get new
        // instances.
        for (int i = 0; i < lRaces.Count; i++)
        {
            if (m_ReputationRaceDisplayers.Count > i)
            {
                m_ReputationRaceDisplayers[i].DisplayRace(lRaces[i]);
            }
            else
            {
                ReputationRaceDisplayer lNewDisplayer = Instantiate(m_RaceItemPrefab, m_ReputationListContainer, false);
                lNewDisplayer.DisplayRace(lRaces[i]);
                m_ReputationRaceDisplayers.Add(lNewDisplayer);
            }
        }
        // Trims from the end down to lRaces.Count. Example: with 5 displayers and 3 races, i=5
        // removes index 4, i=4 removes index 3, and the loop stops at 3.
        for (int i = m_ReputationRaceDisplayers.Count; i > lRaces.Count; i--)
        {
            Destroy(m_ReputationRaceDisplayers[i - 1].gameObject);
            m_ReputationRaceDisplayers.Remove(m_ReputationRaceDisplayers[i - 1]);
        }
        UpdateEnergyTabsState();

        string lEnergyAlienName = Manager.Race.GetEnergyLocText(m_SelectedEnergy);
        // The title template receives the energy's localized name as {0}.
        string lTitle = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general, "UI_SCREEN_Reputation_Title");
        if (m_TitleText != null)
        {
            m_TitleText.text = string.Format(lTitle, lEnergyAlienName);
        }

        defaultDisplay = false;
    }

    private void UpdateEnergyTabsState()
    {
        foreach (KeyValuePair<EEnergyTypeUI, ButtonReputationMenu> lMenuButton in m_MenuButtons)
        {
            // Only the tab whose key matches the selected energy is set active; every other tab
            // gets false.
            lMenuButton.Value.UpdateState(lMenuButton.Key == m_SelectedEnergy);
        }
    }

    private void CreateMenu()
    {
        System.Collections.Generic.List<Race> lRaceDiscovered = Manager.Race.GetRaceByDiscovery();
        System.Collections.Generic.List<TEnergy> lEnergy = new System.Collections.Generic.List<TEnergy>();

        // Energies are collected in discovery order and deduplicated with List.Contains.
        for (int i = 0; i < lRaceDiscovered.Count; i++)
        {
            if (!lEnergy.Contains(lRaceDiscovered[i].Energy))
            {
                lEnergy.Add(lRaceDiscovered[i].Energy);
            }
        }

        for (int i = 0; i < lEnergy.Count; i++)
        {
            ButtonReputationMenu lButton = Instantiate(m_ButtonReputationMenuPrefab, m_ButtonReputationMenuContainer, false);
            lButton.Setup(lEnergy[i].EnergyType, OnMenuButtonClicked);
            m_MenuButtons.Add(lEnergy[i].EnergyType, lButton);

            if (Manager.Tutorial.IsTutorialPlaying)
            {
                // The tutorial element id is a format string filled with the energy name localized
                // at the time the tab is created.
                lButton.Button.InjectTutorialElement(string.Format(m_EnergyTutorialElement.Id, Singleton<LocalizationDriver>.Instance.GetString(ELocSections.content, lEnergy[i].Name)));
            }
        }

        // The default selection is the first energy in discovery order.
        if (defaultDisplay)
        {
            SelectEnergy(lEnergy[0].EnergyType);
        }
        else
        {
            UpdateEnergyTabsState();
        }
    }

    public void SelectEnergy(EEnergyTypeUI aEnergyType)
    {
        m_SelectedEnergy = aEnergyType;

        UpdateDisplay();
    }

    private void OnMenuButtonClicked(EEnergyTypeUI aEnergyType)
    {
        SelectEnergy(aEnergyType);
    }

    private void OnDestroy()
    {
        if (Singleton<LocalizationDriver>.Instance != null)
        {
            Singleton<LocalizationDriver>.Instance.OnCultureChanged -= OnCultureChange;
        }
    }

    /// <summary>
    /// Only the title is localized again here; this handler does not refresh the race displayers or
    /// the tabs.
    /// </summary>
    private void OnCultureChange(LanguageAndCulture aPreviousLanguage, LanguageAndCulture aNewLanguage)
    {
        if (m_TitleText != null)
        {
            m_TitleText.text = string.Format(Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general, "UI_SCREEN_Reputation_Title"), Manager.Race.GetEnergyLocText(m_SelectedEnergy));
        }
    }
}
