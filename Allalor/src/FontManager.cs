/*
 * Chooses a TextMesh Pro font asset for the active language. Register publishes the instance as
 * Manager.Font and reports the end of registration. Init loads the default font from Resources,
 * subscribes to culture changes and reports that it is ready to run. On each change, the special
 * font configs are searched for the new language; a match is loaded with the default font as its
 * fallback, and OnFontAssetChanged is raised.
 */
using allalor.common.patterns;
using allalor.localization.driver;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class FontManager : AbstractManager
{
    [SerializeField]
    private string m_DefaultFontName;
    [SerializeField]
    private string m_FontAssetPath = "Fonts/";
    [SerializeField]
    private FontConfig[] m_SpecialFontConfigs;

    public Action<TMP_FontAsset> OnFontAssetChanged;

    public TMP_FontAsset CurrentSpecialFont => m_CurrentSpecialFont;

    TMP_FontAsset m_CurrentSpecialFont;
    TMP_FontAsset m_DefaultFont;

    public override void Register()
    {
        Manager.Font = this;

        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, this.gameObject.name);
    }

    public override IEnumerator Init()
    {
        yield return base.Init();

        // The asset path is the folder prefix plus the name, so the defaults give "Fonts/"
        // followed by m_DefaultFontName. The font is loaded before the culture subscription, so
        // every later change sees it already set, or null if nothing was found.
        m_DefaultFont = Resources.Load<TMP_FontAsset>(m_FontAssetPath + m_DefaultFontName);

        Singleton<LocalizationDriver>.Instance.OnCultureChanged += OnCultureChanged;

        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, this.gameObject.name);
    }

    [Serializable]
    public struct FontConfig
    {
        public string FontAssetName;
        public string[] Languages;
    }

    public void OnCultureChanged(LanguageAndCulture aPreviousLanguage, LanguageAndCulture aNewLanguage)
    {

        TMP_FontAsset tmpFontToUse = null;
        // The break below leaves only the inner language loop, so later configs are still scanned.
        // If two configs list the new language, the last one wins.
        for (int i = 0; i < m_SpecialFontConfigs.Length; i++)
        {
            var fontConfig = m_SpecialFontConfigs[i];
            for (int j = 0; j < fontConfig.Languages.Length; j++)
            {
                var language = fontConfig.Languages[j];
                if (language == aNewLanguage.Language)
                {
                    tmpFontToUse = Resources.Load<TMP_FontAsset>(m_FontAssetPath + fontConfig.FontAssetName);

                    if (m_DefaultFont != null)
                    {
                        // Replaces any fallback list on the loaded asset with the default font
                        // alone.
                        tmpFontToUse.fallbackFontAssets = new List<TMP_FontAsset> { m_DefaultFont };
                    }

                    break;
                }
            }
        }

        // The previous special font is unloaded after the new one is loaded, including when no
        // config matched, unless it is the same asset as the new one.
        if (m_CurrentSpecialFont != null && m_CurrentSpecialFont != tmpFontToUse)
        {
            Resources.UnloadAsset(m_CurrentSpecialFont);
        }

        m_CurrentSpecialFont = tmpFontToUse;

        // Listeners receive null when no config lists the new language.
        OnFontAssetChanged?.Invoke(tmpFontToUse);
    }
}
