/*
 * Shared setup for the localization tests. It finds the shipped Resources folder, makes unique
 * temp folders, resets the engine and the LocalizationDriver singleton to its default loader,
 * handler and culture, loads a language's sections, and captures logged errors. The driver is a
 * singleton and the engine state is static, so the assembly attribute turns off parallel test runs
 * to keep tests from interleaving on that state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using allalor.localization.driver;
using allalor.localization.driver.handlers;
using allalor.localization.driver.loaders;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Localization.Tests
{
    /// <summary>
    /// Sets the engine stand-in and the driver singleton up the way the game starts them.
    /// </summary>
    internal static class TestGame
    {
        public static readonly string ResourcesRoot = FindResources();

        static string FindResources()
        {
            // Walks up from the test output folder toward the root and stops at the first
            // Allalor/Resources; this runs once, while the static field is initialized.
            for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string candidate = Path.Combine(dir.FullName, "Allalor", "Resources");
                if (Directory.Exists(candidate)) { return candidate; }
            }
            throw new DirectoryNotFoundException("Allalor/Resources");
        }

        public static string NewTempDir()
        {
            // The "N" format gives 32 hex digits without hyphens, so each call makes a new folder;
            // folders are left on disk.
            string dir = Path.Combine(Path.GetTempPath(), "loc-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>A fresh engine and an empty driver in its default configuration and culture.</summary>
        public static LocalizationDriver Driver()
        {
            EngineLoop.Reset();
            // A new persistent data path per driver keeps files from earlier tests out of this
            // one.
            Application.SetPersistentDataPath(NewTempDir());
            Resources.AddRoot(ResourcesRoot);
            LocalizationDriverAssembly.Initialize();

            LocalizationDriver driver = LocalizationDriver.Instance;
            // Reset comes before the assignments below so it can't clear the loader, handler or
            // culture.
            driver.Reset();
            driver.Loader = new UnityResourcesLocalizationLoader();
            driver.FailedResourceHandler = new DefaultFailedResourceSearchHandler();
            driver.LanguageAndCulture = LocalizationDriver.DefaultCulture;
            return driver;
        }

        /// <summary>The game's sections loaded in aLanguage.</summary>
        public static LocalizationDriver Loaded(ELanguage aLanguage)
        {
            LocalizationDriver driver = Driver();
            // The language is set before loading so the sections come from that language's folder.
            driver.ChangeLanguage(aLanguage);
            Dictionary<string, bool> results = null;
            driver.LoadSections(new HashSet<string>(Enum.GetNames(typeof(ELocSections))), r => results = r);
            // The callback receives each section name with its success flag; if it never ran,
            // results stays null and this line throws.
            Assert.Equal(new[] { true, true, true }, results.Values);
            return driver;
        }

        /// <summary>Error messages logged while aAction runs.</summary>
        public static List<string> Errors(Action aAction)
        {
            List<string> errors = new List<string>();
            // Only Error-level messages are kept, as their condition text.
            Application.LogCallback callback = (condition, stackTrace, type) => { if (type == LogType.Error) { errors.Add(condition); } };
            Application.logMessageReceived += callback;
            try { aAction(); }
            finally { Application.logMessageReceived -= callback; }
            return errors;
        }
    }
}
