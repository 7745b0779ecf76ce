/*
 * Sets up the localization driver over game resource files found by walking up the directory tree,
 * then loads three sections. It prints a fixed set of keys and a prefix search, switches to French
 * and prints them again, then adds a plain-text and a regex replacement tag and prints two lookups
 * through them. The resources root is added before Initialize and LoadSections, so the sections
 * are read from that folder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using allalor.localization.driver;
using allalor.localization.driver.replacement;
using UnityEngine;

namespace Examples
{
    /// <summary>
    /// The localization driver set up as the game sets it up (default configuration, Unity
    /// Resources loader, the sections PreDownload, general and content from
    /// Allalor/Resources/Localization). Prints the same keys in English and in French, a prefix
    /// search and the replacement tags.
    /// </summary>
    public static class LocalizationExample
    {
        /// <summary>
        /// Each row is a section name and a key; Print walks the first dimension, so each row gives
        /// one printed lookup.
        /// </summary>
        static readonly string[,] KEYS =
        {
            { "PreDownload", "UI_POPUP_Save_Title" },
            { "PreDownload", "UI_POPUP_Save_BTN_Retry" },
            { "general", "UI_BTN_Cancel" },
            { "general", "UI_POPUP_LeaveGame_Desc" },
            { "general", "UI_POPUP_DailyReward_Title" },
            { "content", "Shuttle_Type_Juggernaut" },
        };

        public static void Run(string[] args)
        {
            EngineLoop.Reset();
            Resources.AddRoot(FindResources());

            LocalizationDriverAssembly.Initialize();
            LocalizationDriver driver = LocalizationDriver.Instance;
            // Prints the language before and after each culture switch, such as the switch to
            // French below.
            driver.OnCultureChanged += (previous, next) => Console.WriteLine("OnCultureChanged: {0} -> {1}", previous.Language, next.Language);
            // The callback gets one entry per section, keyed by section name with a success flag,
            // and prints it as, for example, "PreDownload ok".
            driver.LoadSections(new HashSet<string> { "PreDownload", "general", "content" },
                results => Console.WriteLine("Loaded: " + string.Join(", ", results.Select(r => r.Key + (r.Value ? " ok" : " FAILED")))));
            Print(driver);

            // What LocalizationDriverExtension.ChangeLanguage(ELanguage.French) does in the game.
            driver.LanguageAndCulture = new LanguageAndCulture("fr", CultureInfo.CreateSpecificCulture("fr"));
            // The same keys are printed again, now in French, because the assignment above changed
            // the driver's language.
            Print(driver);

            Console.WriteLine("Replacement tags \"Alpha\" -> \"Omega\" and /\\{0\\}/ -> \"7\":");
            driver.AddReplacementTag(new StringReplacementTag("Alpha", "Omega"));
            // Both braces are escaped, so the pattern matches the literal text {0} and a
            // placeholder such as "Day {0}" would read "Day 7".
            driver.AddReplacementTag(new RegExpReplacementTag(new Regex(@"\{0\}"), "7"));
            Console.WriteLine("  general/UI_POPUP_BuySellResource_LocationAlpha = " + driver.GetString("general", "UI_POPUP_BuySellResource_LocationAlpha"));
            Console.WriteLine("  general/UI_POPUP_DailyReward_Title = " + driver.GetString("general", "UI_POPUP_DailyReward_Title"));
        }

        static void Print(LocalizationDriver aDriver)
        {
            Console.WriteLine("Language '{0}' ({1}):", aDriver.LanguageAndCulture.Language, aDriver.LanguageAndCulture.CultureInfo.Name);
            for (int i = 0; i < KEYS.GetLength(0); i++)
            {
                Console.WriteLine("  {0}/{1} = {2}", KEYS[i, 0], KEYS[i, 1], aDriver.GetString(KEYS[i, 0], KEYS[i, 1]));
            }
            // The prefix follows the current language: "nouv" under "fr", "new" under any other
            // language.
            string prefix = aDriver.LanguageAndCulture.Language == "fr" ? "nouv" : "new";
            // The range found for the prefix in section general is passed whole to GetString,
            // which returns the strings it covers, joined with " | " below.
            LocalizerIndexRange range = aDriver.GetStringIndexRange("general", prefix);
            Console.WriteLine("  general strings starting with '{0}': {1}", prefix, string.Join(" | ", aDriver.GetString(range)));
        }

        static string FindResources()
        {
            // The working directory is tried first, then the binary's directory; from each, every
            // ancestor up to the root is checked and the first Allalor/Resources found wins.
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    string candidate = Path.Combine(dir.FullName, "Allalor", "Resources");
                    if (Directory.Exists(candidate)) { return candidate; }
                }
            }
            // Reached only when neither walk finds the folder.
            throw new DirectoryNotFoundException("Allalor/Resources");
        }
    }
}
