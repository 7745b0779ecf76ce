/*
 * Shows the name of one race and a reputation progress bar for it, and keeps the name in step with
 * the active language. SetRaceInfo fills both. It also subscribes to the localization driver's
 * culture-change event, whose handler reloads the name from the stored race. OnDestroy removes
 * that subscription.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using allalor.common.patterns;
using allalor.localization.driver;

public class HabitatRaceInfoDisplayer : MonoBehaviour {
  [SerializeField] private ProgressBarReputation m_ProgressBarReputationPrefab;
  [SerializeField] private TextMeshProUGUI m_RaceNameText;
  [SerializeField] private Transform m_ProgressBarReputationContainer;
  private ProgressBarReputation m_ProgressBarReputation;
  private Race m_Race;

  public void SetRaceInfo(string aRaceId) {
    // The progress bar is created from the prefab on the first call only and reused after that.
    // Passing false to SetParent keeps the prefab's local layout instead of its world position.
    if (m_ProgressBarReputation == null) {
      m_ProgressBarReputation = Instantiate(m_ProgressBarReputationPrefab);
      m_ProgressBarReputation.transform.SetParent(m_ProgressBarReputationContainer, false);
    }

    m_Race = Manager.Race.GetRace(aRaceId);
    m_RaceNameText.text = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.content, m_Race.Data.Name);

    m_ProgressBarReputation.Setup(aRaceId, ProgressBarReputation.EState.Visit, false);

    // Removing the handler before adding it keeps a single subscription, however many times
    // SetRaceInfo runs.
    Singleton<LocalizationDriver>.Instance.OnCultureChanged -= OnCultureChange;
    Singleton<LocalizationDriver>.Instance.OnCultureChanged += OnCultureChange;
  }

  private void OnDestroy() {
    // The cast to object makes this a plain reference check, so no overloaded equality operator is
    // involved.
    if ((object)Singleton<LocalizationDriver>.Instance != null) {
      Singleton<LocalizationDriver>.Instance.OnCultureChanged -= OnCultureChange;
    }
  }

  private void OnCultureChange(allalor.localization.driver.LanguageAndCulture aPreviousLanguage, allalor.localization.driver.LanguageAndCulture aNewLanguage) {
    m_RaceNameText.text = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.content, m_Race.Data.Name); // update the current race name
  }
}
