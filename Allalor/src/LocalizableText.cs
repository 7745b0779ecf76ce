using allalor.localization.driver;
using TMPro;
using UnityEngine;

/// <summary>
/// A text showing the string of a key of the general section, shown again in the new language
/// when the culture changes.
/// </summary>
public class LocalizableText : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI m_Text;
    [SerializeField] private string m_LocId;

    public string LocId { get { return m_LocId; } }

    private void Awake()
    {
        LocalizationDriver.Instance.OnCultureChanged += OnCultureChange;
    }

    private void OnDestroy()
    {
        if (LocalizationDriver.Instance != null)
        {
            LocalizationDriver.Instance.OnCultureChanged -= OnCultureChange;
        }
    }

    public void SetLocId(string aLocId)
    {
        m_LocId = aLocId;
        RefreshText();
    }

    private void OnCultureChange(LanguageAndCulture aPreviousLanguage, LanguageAndCulture aNewLanguage)
    {
        RefreshText();
    }

    private void RefreshText()
    {
        if (m_Text != null && !string.IsNullOrEmpty(m_LocId))
        {
            m_Text.text = LocalizationDriver.Instance.GetString(ELocSections.general, m_LocId);
        }
    }
}
