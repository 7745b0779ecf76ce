/*
 * Shows one energy's logo, background color and localized name. DisplayEnergy builds the energy's
 * data object from the config to get the sprite key and color, stores the config, and subscribes
 * to culture changes so the name can be localized again. OnDestroy unsubscribes when the
 * localization singleton still exists.
 */
using allalor.common.patterns;
using allalor.localization.driver;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ReputationEnergyDisplayer : MonoBehaviour
{
    [SerializeField]
    private Image m_Logo;

    [SerializeField]
    private Image m_BackgroundImage;

    [SerializeField]
    private TextMeshProUGUI m_EnergyName;

    /// <summary>
    /// DisplayEnergy also sets this field. The culture handler reads its Name, so assigning it
    /// through the property changes which name a later culture change shows.
    /// </summary>
    private TEnergy m_DisplayedEnergy;
    public TEnergy DisplayedEnergy
    {
        get => m_DisplayedEnergy;
        set => m_DisplayedEnergy = value;
    }

    public void DisplayEnergy(TEnergy aEnergyConfig)
    {
        // The generated data supplies the asset key for the sprite and the background color.
        DEnergy lEnergyData = aEnergyConfig.GenerateData() as DEnergy;
        m_Logo.sprite = AssetDictionaryUtil.GetSprite(lEnergyData.AssetDictKey);
        m_BackgroundImage.color = lEnergyData.Color;
        // Here the section is passed as the enum's string name rather than as the enum value.
        m_EnergyName.text = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.content.ToString(), aEnergyConfig.Name);
        m_DisplayedEnergy = aEnergyConfig;

        Singleton<LocalizationDriver>.Instance.OnCultureChanged += OnCultureChange;
    }

    private void OnDestroy()
    {
        if (Singleton<LocalizationDriver>.Instance != null)
        {
            Singleton<LocalizationDriver>.Instance.OnCultureChanged -= OnCultureChange;
        }
    }

    private void OnCultureChange(LanguageAndCulture aPreviousLanguage, LanguageAndCulture aNewLanguage)
    {
        m_EnergyName.text = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.content.ToString(), m_DisplayedEnergy.Name);
    }
}
