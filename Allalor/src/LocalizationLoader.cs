using System;
using System.Collections;
using System.Collections.Generic;
using allalor.localization.driver;
using allalor.localization.driver.loaders;
using UnityEngine;

/// <summary>
/// The game's side of the localization driver: the languages the player may choose, and the
/// sections of the game (ELocSections) loaded from Resources/Localization/&lt;language&gt; in the
/// player's language.
/// </summary>
public class LocalizationLoader : AbstractManager
{
    [SerializeField]
    private List<ELanguage> m_AvailablesLanguages = new List<ELanguage>((ELanguage[])Enum.GetValues(typeof(ELanguage)));

    public List<ELanguage> AvailablesLanguages
    {
        get { return m_AvailablesLanguages; }
    }

    public override void Register()
    {
        Manager.LocalizationLoader = this;
        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, gameObject.name);
    }

    public override IEnumerator Init()
    {
        yield return base.Init();

        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, "LocalizationLoader");
    }

    /// <summary>
    /// Coroutine: drops what the driver held, switches it to the player's language and loads every
    /// section; ends once each one has answered. A section that fails is logged.
    /// </summary>
    public IEnumerator LoadSections()
    {
        LocalizationDriverAssembly.Initialize();
        LocalizationDriver l_Driver = LocalizationDriver.Instance;
        l_Driver.Reset();
        l_Driver.Loader = new UnityResourcesLocalizationLoader();
        l_Driver.ChangeLanguage(LocalizationDriverExtension.Language);

        HashSet<string> l_Sections = new HashSet<string>();
        foreach (ELocSections l_Section in Enum.GetValues(typeof(ELocSections)))
        {
            l_Sections.Add(l_Section.ToString());
        }

        Dictionary<string, bool> l_Results = null;
        l_Driver.LoadSections(l_Sections, aResults => l_Results = aResults);
        while (l_Results == null)
        {
            yield return null;
        }

        foreach (KeyValuePair<string, bool> l_Result in l_Results)
        {
            if (!l_Result.Value)
            {
                Debug.LogError("LocalizationLoader :: the section " + l_Result.Key + " could not be loaded in " + l_Driver.LanguageAndCulture.Language);
            }
        }
    }
}
