/*
 * Exercises LocalizationDriver through the calls game code makes: remote class registration,
 * loading a language's sections from Resources, lookups by key, id and prefix, replacement tags,
 * language switches with OnCultureChanged, and the handler for misses. Most tests start from
 * TestGame.Loaded, which resets the singleton driver and loads every ELocSections section. Tests
 * therefore share one driver instance but start from fresh state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using allalor.common.typeregistry;
using allalor.localization.driver;
using allalor.localization.driver.handlers;
using allalor.localization.driver.messaging;
using allalor.localization.driver.replacement;
using Xunit;

namespace Localization.Tests
{
    /// <summary>The localization driver as the game uses it.</summary>
    public class LocalizationJobTests
    {
        [Fact]
        public void Initialize_RegistersTheRemoteClassesOnce()
        {
            LocalizationDriverAssembly.Initialize();
            // Called twice to show that repeated initialization neither throws nor breaks the
            // mappings checked below.
            LocalizationDriverAssembly.Initialize();

            Assert.Equal(typeof(LocalizationSection), TypeRegistry.GetType("com.garrarel.snowstorm.core.resource.amf.LocalizationSection"));
            Assert.Equal(typeof(LocalizationId), TypeRegistry.GetType("com.garrarel.snowstorm.localization.messaging.LocalizationId"));
        }

        [Fact]
        public void LoadSections_ReadsTheLanguageFolderFromResources()
        {
            LocalizationDriver driver = TestGame.Loaded(ELanguage.English);

            // Sorted because the load order isn't asserted. The names come back lower-cased
            // ("predownload") although Loaded passes enum names such as PreDownload.
            Assert.Equal(new[] { "content", "general", "predownload" }, driver.LoadedSectionNames.OrderBy(n => n));
            Assert.Equal("en", driver.LanguageAndCulture.Language);
            Assert.Equal("Save error", driver.GetString(ELocSections.PreDownload, "UI_POPUP_Save_Title"));
        }

        [Fact]
        public void GetString_ByKeyByIdAndByPrefix()
        {
            LocalizationDriver driver = TestGame.Loaded(ELanguage.English);

            Assert.Equal("Cancel", driver.GetString(ELocSections.general, "UI_BTN_Cancel"));
            Assert.Equal("Interceptor", driver.GetString("content", "Shuttle_Type_Interceptor"));

            // The prefix matches case-insensitively and includes the trailing space, giving the 8
            // strings below in sort order.
            LocalizerIndexRange range = driver.GetStringIndexRange("general", "NEW ");
            Assert.Equal(new[] { "New agent", "New blueprint", "New district unlocked", "New habitat at level {0}", "New item", "New sector unlocked", "New shuttle", "New zone unlocked" },
                driver.GetString(range));

            // Index 4 inside the range is the fifth string, "New item", whose id then maps back to
            // the same text.
            long id = driver.GetResourceId("general", range, 4);
            Assert.Equal("New item", driver.GetString("general", id));
            // Every string in the range has its own id.
            Assert.Equal(range.Length, driver.GetResourceIds("general", range).Distinct().Count());
        }

        [Fact]
        public void ReplacementTags_ApplyToEveryReturnedString()
        {
            LocalizationDriver driver = TestGame.Loaded(ELanguage.English);
            // Tags are applied to every returned string, range results included; the regex escapes
            // the braces to match a literal "{0}".
            driver.AddReplacementTag(new StringReplacementTag("Alpha", "Omega"));
            driver.AddReplacementTag(new RegExpReplacementTag(new Regex(@"\{0\}"), "3"));

            Assert.Equal("Omega station", driver.GetString(ELocSections.general, "UI_POPUP_BuySellResource_LocationAlpha"));
            Assert.Equal("Day 3", driver.GetString(ELocSections.general, "UI_POPUP_DailyReward_Title"));
            // The prefix search runs on the stored text, and the tags are applied only to the
            // strings it returns.
            Assert.Equal(new[] { "New habitat at level 3" }, driver.GetString(driver.GetStringIndexRange("general", "new habitat")));
        }

        [Fact]
        public void ChangeLanguage_ReloadsTheSectionsAndRaisesOnCultureChanged()
        {
            LocalizationDriver driver = TestGame.Loaded(ELanguage.English);
            List<string> changes = new List<string>();
            // The handler receives the previous and the next culture. It is removed in finally so
            // the singleton keeps no handler from this test.
            LocalizationDriver.OnCultureChangeDelegate onChanged = (previous, next) => changes.Add(previous.Language + ">" + next.Language);
            driver.OnCultureChanged += onChanged;
            try
            {
                driver.ChangeLanguage(ELanguage.French);
            }
            finally
            {
                driver.OnCultureChanged -= onChanged;
            }

            Assert.Equal(new[] { "en>fr" }, changes);
            // The change is expected to have finished by the time ChangeLanguage returns.
            Assert.False(driver.CultureChangeInProgress);
            Assert.Equal("fr-FR", driver.LanguageAndCulture.CultureInfo.Name);
            // The French strings are available without calling LoadSections again, so the change
            // itself reloads the loaded sections.
            Assert.Equal("Annuler", driver.GetString(ELocSections.general, "UI_BTN_Cancel"));
            Assert.Equal("Réessayer", driver.GetString(ELocSections.PreDownload, "UI_POPUP_Save_BTN_Retry"));
            Assert.Equal("Mastodonte", driver.GetString(ELocSections.content, "Shuttle_Type_Juggernaut"));
        }

        /// <summary>
        /// Records each miss as section/key or section/id and returns "#" plus the key, so fallback
        /// output can be told apart from real text.
        /// </summary>
        private sealed class RecordingHandler : FailedResourceSearchHandler
        {
            public readonly List<string> Misses = new List<string>();

            public override string Handle(string sectionName, string stringGuid)
            {
                Misses.Add(sectionName + "/" + stringGuid);
                return "#" + stringGuid;
            }

            public override string Handle(string sectionName, long resourceId)
            {
                Misses.Add(sectionName + "/" + resourceId);
                return "#" + resourceId;
            }
        }

        [Fact]
        public void MissingKey_GoesThroughTheFailedResourceSearchHandler()
        {
            LocalizationDriver driver = TestGame.Loaded(ELanguage.English);
            RecordingHandler handler = new RecordingHandler();
            // Replaces the default handler that TestGame.Driver installs.
            driver.FailedResourceHandler = handler;

            Assert.Equal("#UI_NOT_THERE", driver.GetString(ELocSections.general, "UI_NOT_THERE"));
            Assert.Equal("#999999", driver.GetString("general", 999999L));
            // A lookup in an unloaded section also goes through the handler, and in addition logs
            // an error that Errors captures.
            List<string> errors = TestGame.Errors(() => Assert.Equal("#UI_BTN_Ok", driver.GetString("shop", "UI_BTN_Ok")));

            Assert.Equal(new[] { "general/UI_NOT_THERE", "general/999999", "shop/UI_BTN_Ok" }, handler.Misses);
            Assert.Equal(new[] { "Section 'shop' is not loaded." }, errors);
        }
    }
}
