using System;
using System.Globalization;
using System.Linq;
using allalor.localization.driver;
using UnityEngine;

/// <summary>
/// The game's side of the localization driver: sections by ELocSections, languages by ELanguage,
/// and the player's language, kept in PlayerPrefs (save converter V8 moved it out of the save).
/// </summary>
public static class LocalizationDriverExtension
{
    private const string LANGUAGE_PREFS_KEY = "Language";

    /// <summary>
    /// The player's language; until one is chosen, French on a French device, else English.
    /// </summary>
    public static ELanguage Language
    {
        get
        {
            ELanguage l_Language;
            if (Enum.TryParse(PlayerPrefs.GetString(LANGUAGE_PREFS_KEY), true, out l_Language) && Enum.IsDefined(typeof(ELanguage), l_Language))
            {
                return l_Language;
            }
            return Application.systemLanguage == SystemLanguage.French ? ELanguage.French : ELanguage.English;
        }
        set
        {
            PlayerPrefs.SetString(LANGUAGE_PREFS_KEY, value.ToString());
        }
    }

    public static string GetString(this LocalizationDriver aDriver, ELocSections aSection, string aKey)
    {
        return aDriver.GetString(aSection.ToString(), aKey);
    }

    /// <summary>
    /// The localized text when the section holds aKey, or else aKey itself (callers pass either a
    /// key or a text already shown as is), without going through the failed-search handler.
    /// </summary>
    public static string GetStringOrElse(this LocalizationDriver aDriver, string aSection, string aKey)
    {
        if (string.IsNullOrEmpty(aKey))
        {
            return aKey;
        }

        string l_SectionName = aSection.ToLower();
        StringSection l_Section = aDriver.LoadedSections.FirstOrDefault(aLoaded => aLoaded.SectionData.sectionName == l_SectionName);
        string l_Text;
        return l_Section != null && l_Section.TryGetString(aKey, out l_Text) ? aDriver.GetString(aSection, aKey) : aKey;
    }

    /// <summary>
    /// Switches the driver to aLanguage: the loaded sections are reloaded from its folder and
    /// OnCultureChanged is raised.
    /// </summary>
    public static void ChangeLanguage(this LocalizationDriver aDriver, ELanguage aLanguage)
    {
        string l_ShortCode = aLanguage.ToShortCode();
        aDriver.LanguageAndCulture = new LanguageAndCulture(l_ShortCode, CultureInfo.CreateSpecificCulture(l_ShortCode));
    }

    /// <summary>
    /// The language's folder name under Resources/Localization, also the prefix of its flag texture.
    /// </summary>
    public static string ToShortCode(this ELanguage aLanguage)
    {
        switch (aLanguage)
        {
            case ELanguage.English:
                return "en";
            case ELanguage.French:
                return "fr";
            default:
                throw new ArgumentOutOfRangeException("aLanguage", aLanguage, null);
        }
    }
}
