/*
 * Keeps the loaded localization sections for the current language and culture in one process-wide
 * instance, looks strings up in them, and reloads them when the culture changes. Loading goes
 * through the pluggable Loader by way of Load, in one of two modes chosen by
 * Config.SingleFileMode: single-file (LoadFile, which remembers one file name) or multi-section
 * (LoadSection/LoadSections). Each entry point throws if used in the other mode. Setting
 * LanguageAndCulture stores the new value first and then reloads what was loaded before, keeping
 * CultureChangeInProgress true until every reload callback has arrived. Lookups fall back to
 * FailedResourceHandler and pass found strings through the replacement tags.
 */
namespace allalor.localization.driver
{
    using allalor.common.patterns;
    using allalor.common.log;
    using allalor.localization.driver.configuration;
    using allalor.localization.driver.handlers;
    using allalor.localization.driver.loaders;
    using allalor.localization.driver.messaging;
    using allalor.localization.driver.replacement;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading;

    /// <summary>
    /// Primary class for working with the Localization Driver, this is a singleton you access through <c>LocalizationDriver.Instance</c>.
    /// </summary>
    public sealed class LocalizationDriver : Singleton<LocalizationDriver>
    {
        [Obsolete("Use 'OnCultureChangeDelegate' instead.")]
        public delegate void OnLanguageChangeDelegate(string previousLanguage, string newLanguage);

        public delegate void OnCultureChangeDelegate(LanguageAndCulture previousLanguageAndCulture, LanguageAndCulture newLanguageAndCulture);

        [Obsolete("Use 'OnCultureChangeFailedDelegate' instead.")]
        public delegate void OnLanguageChangeFailedDelegate(string previousLanguage, string newLanguage, string failedSectionOrFileName);

        /// <summary>
        /// failedSectionOrFileName is the section name in multi-section mode and the remembered
        /// file name in single-file mode.
        /// </summary>
        public delegate void OnCultureChangeFailedDelegate(LanguageAndCulture previousLanguageAndCulture, LanguageAndCulture newLanguageAndCulture, string failedSectionOrFileName);

        public delegate void OnSectionLoadedDelegate(LocalizationSection loadedSection);

        public delegate void OnSectionRemovedDelegate(string removedSectionName);

        /// <summary>
        /// Receives one entry per requested section name, mapped to whether that section's load
        /// succeeded.
        /// </summary>
        public delegate void OnMultiSectionLoadComplete(Dictionary<string, bool> successBySectionName);

        /// <summary>
        /// The language used when no other is selected.
        /// </summary>
        [Obsolete("Use 'DefaultLanguageAndCulture' instead.")]
        public const string DefaultLanguage = "en";

        /// <summary>
        /// Built from the same "en" code through CultureInfo.CreateSpecificCulture, and used as the
        /// starting value of the current culture.
        /// </summary>
        public static readonly LanguageAndCulture DefaultCulture = new LanguageAndCulture(DefaultLanguage, CultureInfo.CreateSpecificCulture(DefaultLanguage));

        /// <summary>
        /// Set by LoadFile before the load starts, so a later culture change reloads this file even
        /// if that first load failed.
        /// </summary>
        private string _loadedSingleFileName;

        private FailedResourceSearchHandler _failedResourceSearchHandler;

        [Obsolete("Use 'OnCultureChangeInProgress' instead.")]
        public event Action OnLanguageChangeInProgress = () => { };

        /// <summary>
        /// Every event starts with an empty handler, so it can be raised without a null check even
        /// when nobody has subscribed.
        /// </summary>
        public event Action OnCultureChangeInProgress = () => { };

        [Obsolete("Use 'OnCultureChanged' instead.")]
        public event OnLanguageChangeDelegate OnLanguageChanged = (previousLanguage, newLanguage) => { };

        public event OnCultureChangeDelegate OnCultureChanged = (previousLanguageAndCulture, newLanguageAndCulture) => { };

        [Obsolete("Use 'OnCultureChangeFailure' instead.")]
        public event OnLanguageChangeFailedDelegate OnLanguageChangeFailure = (previousLanguage, newLanguage, failedSectionOrFileName) => { };

        public event OnCultureChangeFailedDelegate OnCultureChangeFailure = (previousLanguageAndCulture, newLanguageAndCulture, failedSectionOrFileName) => { };

        public event OnSectionLoadedDelegate OnSectionLoaded = (loadedSection) => { };

        public event OnSectionRemovedDelegate OnSectionRemoved = sectionName => { };

        /// <summary>
        /// Constructor.
        /// </summary>
        protected LocalizationDriver()
        {
            // Defaults so the instance can load and look up strings without any setup; Loader and
            // Config stay replaceable afterwards.
            Config = LocalizationDriverConfiguration.Default;
            Loader = new UnityResourcesLocalizationLoader();

            // Assigned through the property rather than the field so the null check applies here
            // too.
            FailedResourceHandler = new DefaultFailedResourceSearchHandler();
        }

        /// <summary>
        /// ExecuteReplacement chains these tags in the set's enumeration order. Adding a tag the
        /// set already holds has no effect.
        /// </summary>
        private readonly HashSet<AbstractReplacementTag> _replacementTags = new HashSet<AbstractReplacementTag>();

        /// <summary>
        /// Keyed by the exact name passed to AddSection, using the default case-sensitive string
        /// comparer.
        /// </summary>
        private readonly Dictionary<string, StringSection> _loadedSectionsByName = new Dictionary<string, StringSection>();

        private LanguageAndCulture _currentLanguageAndCulture = DefaultCulture;

        [Obsolete("Use 'CultureChangeInProgress' instead.")]
        public bool LanguageChangeInProgress { get { return CultureChangeInProgress; } }

        /// <summary>
        /// Whether or not a Language Change is in progress.<br />
        /// It's in progress when it has been requested, but not all the sections are <c>Loaded</c> yet.<br />
        /// In our usecases, we only set this to true when we are in this situation.<br />
        /// When this property becomes false it means that either the Language Change has been completed, or it has failed.<br />
        /// You can test for Failure or Success in the OnLanguageChanged/OnLanguageChangeFailure events.
        /// </summary>
        public bool CultureChangeInProgress { get; private set; }

        /// <summary>
        /// Read-only collection of the active <c>ReplacementTags</c>.
        /// </summary>
        public IEnumerable<AbstractReplacementTag> ReplacementTags { get { return _replacementTags; } }

        public LocalizationLoader Loader { get; set; }

        /// <summary>
        /// The language currently being used.  "en" is the default value if none is specified.<br />
        /// Changing this value automatically reloads the strings from the new language, but you need to check if this language change request succeeded or not by testing
        /// the 'OnLanguageChanged' or 'OnLanguageChangeFailure' events.<br />
        /// </summary>
        [Obsolete("Use 'LanguageAndCulture' instead.")]
        public string Language
        {
            get { return _currentLanguageAndCulture.Language; }
            // The culture is derived from the language code alone, so this setter always produces
            // a specific culture for that code.
            set { LanguageAndCulture = new LanguageAndCulture(value, CultureInfo.CreateSpecificCulture(value)); }
        }

        public LanguageAndCulture LanguageAndCulture
        {
            get { return _currentLanguageAndCulture; }

            set
            {
                // The null check comes before Equals is called on the current value.
                if (value == null) throw new ArgumentNullException("value");

                // Equality here is whatever LanguageAndCulture.Equals defines.
                if (_currentLanguageAndCulture.Equals(value))
                {
                    Log.Debug("Attempting to change to same culture, nothing to do.");
                    // Re-requesting the current culture raises the changed events with identical
                    // previous and new values and reloads nothing, so code waiting on
                    // OnCultureChanged still gets a callback.
                    OnLanguageChanged(_currentLanguageAndCulture.Language, _currentLanguageAndCulture.Language);
                    OnCultureChanged(_currentLanguageAndCulture, _currentLanguageAndCulture);
                }
                else
                {
                    // Only a real change is blocked while another is running; re-setting the same
                    // culture is allowed at any time.
                    if (CultureChangeInProgress) throw new InvalidOperationException("Cannot change the language when another language change is in progress.");

                    var previousLanguageAndCulture = _currentLanguageAndCulture;
                    // The new value is stored before reloading, so the reload and every event it
                    // raises already report it as current. It stays stored even if nothing is
                    // reloaded or the reload fails.
                    _currentLanguageAndCulture = value;

                    ReloadSectionsForLanguageChange(previousLanguageAndCulture);

                    // If the loader finished every callback synchronously inside
                    // ReloadSectionsForLanguageChange, the flag is already false again and the
                    // in-progress events are skipped. They are also skipped when nothing was
                    // loaded.
                    if (CultureChangeInProgress)
                    {
                        Log.Trace("Dispatching language change in progress.");
                        OnLanguageChangeInProgress();
                        OnCultureChangeInProgress();
                    }
                }
            }
        }

        /// <summary>
        /// The currently loaded <see cref="StringSection">Sections</see>.<br />
        /// You should make sure that a Language Change in not in progress before using these.
        /// </summary>
        public IEnumerable<StringSection> LoadedSections { get { return _loadedSectionsByName.Values; } }

        /// <summary>
        /// The currently loaded <c>Section</c> names.<br />
        /// You should make sure that a Language Change in not in progress before using these.
        /// </summary>
        public IEnumerable<string> LoadedSectionNames
        {
            // Names come from each section's own data, not from the dictionary keys that the
            // reload uses.
            get { return LoadedSections.Select(section => section.SectionData.sectionName); }
        }

        /// <summary>
        /// The Driver's configuration.
        /// </summary>
        public LocalizationDriverConfiguration Config { get; set; }

        /// <summary>
        /// The handler for an unknown section/resource lookup.
        /// </summary>
        public FailedResourceSearchHandler FailedResourceHandler
        {
            get { return _failedResourceSearchHandler; }
            set
            {
                // Rejecting null lets every lookup call Handle without its own check.
                if (value == null) throw new ArgumentNullException();
                _failedResourceSearchHandler = value;
            }
        }

        private void ReloadSectionsForLanguageChange(LanguageAndCulture previousLanguageAndCulture)
        {
            // The mode is read at change time, so switching Config between loads changes which of
            // the two reload paths runs.
            Log.Trace("Reloading for language change, single file ? {0}", Config.SingleFileMode);

            if (Config.SingleFileMode)
            {
                ChangeLanguageSingleFile(previousLanguageAndCulture);
            }
            else
            {
                ChangeLanguageMultiSection(previousLanguageAndCulture);
            }
        }

        private void ChangeLanguageSingleFile(LanguageAndCulture previousLanguageAndCulture)
        {
            // With no file loaded yet, the culture has already switched but no events are raised
            // and the flag stays false.
            if (string.IsNullOrEmpty(_loadedSingleFileName))
            {
                Log.Error("No previous single file loaded, nothing to do.");
                return;
            }

            // The flag is set before LoadFile, so a synchronous callback can clear it before the
            // setter checks it.
            CultureChangeInProgress = true;

            Log.Debug("Loading '{0}'", _loadedSingleFileName);

            // Goes through LoadFile, which re-checks the mode and stores the same name again.
            LoadFile(_loadedSingleFileName, success =>
            {
                Log.Trace("Single file reload done, success ? {0}", success);
                // Cleared before the events are raised, so a handler may start another culture
                // change immediately.
                CultureChangeInProgress = false;

                if (success)
                {
                    OnLanguageChanged(previousLanguageAndCulture.Language, _currentLanguageAndCulture.Language);
                    OnCultureChanged(previousLanguageAndCulture, _currentLanguageAndCulture);
                }
                else
                {
                    OnLanguageChangeFailure(previousLanguageAndCulture.Language, _currentLanguageAndCulture.Language, _loadedSingleFileName);
                    OnCultureChangeFailure(previousLanguageAndCulture, _currentLanguageAndCulture, _loadedSingleFileName);
                }
            });
        }

        private void ChangeLanguageMultiSection(LanguageAndCulture previousLanguageAndCulture)
        {
            // Names are copied to an array before the dictionary is cleared. They are the keys the
            // sections were added under (their names as loaded, e.g. "PreDownload"), not the
            // lower-cased LoadedSectionNames, so the reload reads the same files.
            var loadedSectionNames = _loadedSectionsByName.Keys.ToArray();

            // With nothing loaded, the culture switch completes silently, with no events and no
            // in-progress flag.
            if (loadedSectionNames.Length == 0)
            {
                Log.Debug("No current sections loaded, nothing to do.");
                return;
            }

            CultureChangeInProgress = true;

            // we have sections loaded, so reload them with the new resources
            foreach (var kvp in _loadedSectionsByName)
            {
                // Old sections are disposed and the dictionary emptied before reloading, so
                // lookups made during the change find no section and go to FailedResourceHandler.
                kvp.Value.Dispose();
            }
            _loadedSectionsByName.Clear();

            var loadedCount = 0;
            foreach (var name in loadedSectionNames)
            {
                Log.Trace("Reloading '{0}' section.", name);

                // Each reload counts toward the total whether it succeeds or not.
                LoadSection(name, success =>
                {
                    // A failure event is raised for each section that fails, as soon as it fails.
                    // For example, with three sections where one fails, there is one failure
                    // event, and the changed events still follow after the third callback.
                    if (!success)
                    {
                        OnLanguageChangeFailure(previousLanguageAndCulture.Language, _currentLanguageAndCulture.Language, name);
                        OnCultureChangeFailure(previousLanguageAndCulture, _currentLanguageAndCulture, name);
                    }

                    // Only the last callback to arrive, when loadedCount reaches the number of
                    // names, ends the change and raises the changed events.
                    if (++loadedCount == loadedSectionNames.Length)
                    {
                        Log.Trace("All sections reloaded.");
                        CultureChangeInProgress = false;
                        OnLanguageChanged(previousLanguageAndCulture.Language, _currentLanguageAndCulture.Language);
                        OnCultureChanged(previousLanguageAndCulture, _currentLanguageAndCulture);
                    }
                });
            }
        }

        /// <summary>
        /// Restores the default config and drops all tags and sections. The current culture,
        /// Loader, FailedResourceHandler, the remembered single-file name and
        /// CultureChangeInProgress are left as they are.
        /// </summary>
        public void Reset()
        {
            Config = LocalizationDriverConfiguration.Default;
            _replacementTags.Clear();

            foreach (var kvp in _loadedSectionsByName)
            {
                kvp.Value.Dispose();
            }
            _loadedSectionsByName.Clear();
        }

        public void AddSection(LocalizationSection localizationSection)
        {
            if (localizationSection == null) throw new ArgumentNullException("localizationSection");

            // An existing section with the same name is replaced, with a warning, rather than
            // rejected.
            if (_loadedSectionsByName.ContainsKey(localizationSection.sectionName))
            {
                Log.Warning("Replacing existing LocalizationSection with name '{0}'.", localizationSection.sectionName);
                _loadedSectionsByName.Remove(localizationSection.sectionName);
            }

            // The raw section is wrapped in a StringSection, which handles all lookups.
            // OnSectionLoaded still receives the raw section.
            _loadedSectionsByName.Add(localizationSection.sectionName, new StringSection(localizationSection));

            Log.Info("Loaded '{0}' section.", localizationSection.sectionName);

            OnSectionLoaded(localizationSection);
        }

        public bool RemoveSection(LocalizationSection section)
        {
            if (section == null) throw new ArgumentNullException("section");
            return RemoveSection(section.sectionName);
        }

        public bool RemoveSection(string sectionName)
        {
            // An empty name is rejected with ArgumentNullException as well as a null one.
            if (string.IsNullOrEmpty(sectionName)) throw new ArgumentNullException("sectionName");
            // Removal is refused during a culture change, because the reload is rebuilding the
            // dictionary.
            if (CultureChangeInProgress) throw new InvalidOperationException("Cannot remove a section while a language change is in progress.");

            var success = _loadedSectionsByName.Remove(sectionName);

            // OnSectionRemoved fires only when a section was actually removed, but the Info line
            // is logged either way. The result is false when the name was not loaded.
            if (success) OnSectionRemoved(sectionName);

            Log.Info("Removed '{0}' section.", sectionName);
            return success;
        }
        
        /// <summary>
        /// Every lookup below goes through here, so a null or empty section name throws instead of
        /// reaching FailedResourceHandler.
        /// </summary>
        private bool TryGetSection(string sectionName, out StringSection section)
        {
            if (string.IsNullOrEmpty(sectionName)) throw new ArgumentNullException("sectionName");
            return _loadedSectionsByName.TryGetValue(sectionName, out section);
        }

        public string GetString(LocalizationId localizationId)
        {
            if (localizationId == null) throw new ArgumentNullException("localizationId");
            return GetString(localizationId.sectionName, localizationId.stringGuid);
        }

        /// <summary>
        /// A missing section and a missing string both return FailedResourceHandler's result. Only
        /// strings found in a section go through the replacement tags.
        /// </summary>
        public string GetString(string sectionName, string stringGuid)
        {
            StringSection section;

            if (!TryGetSection(sectionName, out section))
            {
                Log.Error("Section '{0}' is not loaded.", sectionName);
                return FailedResourceHandler.Handle(sectionName, stringGuid);
            }

            string localizedString;

            if (section.TryGetString(stringGuid, out localizedString))
            {
                return ExecuteReplacement(localizedString);
            }

            return FailedResourceHandler.Handle(sectionName, stringGuid);
        }

        /// <summary>
        /// Same flow as the string-GUID overload, but keyed by a numeric resource ID and passed to
        /// the handler's long overload.
        /// </summary>
        public string GetString(string sectionName, long resourceId)
        {
            StringSection section;

            if (!TryGetSection(sectionName, out section))
            {
                Log.Error("Section '{0}' is not loaded.", sectionName);
                return FailedResourceHandler.Handle(sectionName, resourceId);
            }

            string localizedString;

            if (section.TryGetString(resourceId, out localizedString))
            {
                return ExecuteReplacement(localizedString);
            }

            return FailedResourceHandler.Handle(sectionName, resourceId);
        }

        /// <summary>
        /// A missing section gives an empty sequence rather than calling the handler.
        /// </summary>
        public IEnumerable<string> GetString(LocalizerIndexRange indexRange)
        {
            StringSection section;

            if (!TryGetSection(indexRange.SectionName, out section))
            {
                Log.Error("Section '{0}' is not loaded.", indexRange.SectionName);
                return Enumerable.Empty<string>();
            }

            var strings = section.GetString(indexRange);
            // Select is deferred, so the tags run when the caller enumerates the result, using
            // whichever tags are registered at that moment.
            return strings.Select(ExecuteReplacement);
        }

        public LocalizerIndexRange GetStringIndexRange(string sectionName, string prefix)
        {
            StringSection section;

            if (!TryGetSection(sectionName, out section))
            {
                Log.Error("Section '{0}' is not loaded.", sectionName);
                // The not-found range uses -1 for Start and End, with IsFound false, and keeps the
                // section name so callers can still tell which section was asked for.
                return new LocalizerIndexRange
                {
                    Start = -1,
                    End = -1,
                    IsFound = false,
                    SectionName = sectionName
                };
            }

            return section.GetStringIndexRange(prefix);
        }

        public string GetStringGuid(string sectionName, string localizedString)
        {
            StringSection section;

            if (!TryGetSection(sectionName, out section))
            {
                Log.Error("Section '{0}' is not loaded.", sectionName);
                // A missing section gives an empty string, not FailedResourceHandler's result.
                return string.Empty;
            }

            return section.GetStringGuid(localizedString);
        }

        /// <summary>
        /// Gets the resource ID for the string at the given stringIndex, within the indexRange.<br />
        /// This method is guaranteed not to return '0', '-1', or 'long.MinValue'.  'long.MinValue' is the only value that signifies a failure.<br />
        /// If no LocalizedString instances are loaded this will return <c>long.MinValue</c>.<br />
        /// When data validation is on, an error will also be logged.<br />
        /// </summary>
        /// <returns>The resource ID.</returns>
        /// <param name="sectionName">The section name.</param>
        /// <param name="indexRange">The index range to search with.</param>
        /// <param name="stringIndex">String index to find the resource ID for.</param>
        public long GetResourceId(string sectionName, LocalizerIndexRange indexRange, int stringIndex)
        {
            StringSection section;

            if (!TryGetSection(sectionName, out section))
            {
                Log.Error("Section '{0}' is not loaded.", sectionName);
                // long.MinValue is the failure value for an unloaded section, matching the failure
                // value documented above.
                return long.MinValue;
            }

            return section.GetResourceId(indexRange, stringIndex);
        }
        
        /// <summary>
        /// Gets all the valid resource IDs within a certain <see cref="LocalizerIndexRange">Index Range</see>.
        /// </summary>
        /// <returns>The resource identifiers within the index range.</returns>
        /// <param name="indexRange">Index range.</param>
        public IEnumerable<long> GetResourceIds(string sectionName, LocalizerIndexRange indexRange)
        {
            StringSection section;

            if (!TryGetSection(sectionName, out section))
            {
                Log.Error("Section '{0}' is not loaded.", sectionName);
                // A missing section gives an empty sequence.
                return Enumerable.Empty<long>();
            }

            return section.GetResourceIds(indexRange);
        }

        private string ExecuteReplacement(string stringToReplace)
        {
            // Each tag receives the previous tag's output. With tags A then B, the result is
            // B.Execute(A.Execute(s)); with no tags, the input comes back unchanged.
            return _replacementTags.Aggregate(stringToReplace, (curr, tag) => tag.Execute(curr));
        }

        public bool AddReplacementTag(AbstractReplacementTag tag)
        {
            // Returns false when an equal tag is already registered.
            return _replacementTags.Add(tag);
        }

        public bool RemoveReplacementTag(AbstractReplacementTag tag)
        {
            return _replacementTags.Remove(tag);
        }

        public void LoadSection(string sectionName, Action<bool> onLoadComplete = null)
        {
            if (Config.SingleFileMode) throw new InvalidOperationException("Cannot load specific sections when running in 'SingleFileMode', check your configs.");
            Load(sectionName, onLoadComplete);
        }

        /// <summary>
        /// The single callback fires once, after every section has reported. An empty set means no
        /// load starts and the callback is never called.
        /// </summary>
        public void LoadSections(HashSet<string> sections, OnMultiSectionLoadComplete onLoadComplete = null)
        {
            if (Config.SingleFileMode) throw new InvalidOperationException("Cannot load specific sections when running in 'SingleFileMode', check your configs.");

            var successBySectionName = new Dictionary<string, bool>();
            var loaded = 0;

            foreach (var section in sections)
            {
                LoadSection(section, success =>
                {
                    // Keys are the requested names, so, for example, {"A", "B"} yields both
                    // entries, with A's and B's success flags, after the second callback.
                    successBySectionName[section] = success;

                    // Interlocked.Increment makes sure the counter reaches sections.Count exactly
                    // once, even if loader callbacks arrive on different threads.
                    if (Interlocked.Increment(ref loaded) == sections.Count && onLoadComplete != null)
                    {
                        onLoadComplete(successBySectionName);
                    }
                });
            }
        }

        public void LoadFile(string fileName, Action<bool> onLoadComplete = null)
        {
            if (!Config.SingleFileMode) throw new InvalidOperationException("Cannot load single file when not running in 'SingleFileMode', check your configs.");
            // The name is stored before loading, so it is the file that ChangeLanguageSingleFile
            // reloads.
            _loadedSingleFileName = fileName;
            Load(fileName, onLoadComplete);
        }

        private void Load(string sectionOrFileName, Action<bool> onLoadComplete)
        {
            if (string.IsNullOrEmpty(sectionOrFileName)) throw new ArgumentNullException("sectionOrFileName");
            if (Loader == null) throw new InvalidOperationException("'Loader' needs to be set in order to load files/sections.");

            // A null callback is replaced with a no-op, so the loader can always invoke it. The
            // driver passes itself to the loader.
            Loader.StartLoad(this, sectionOrFileName, onLoadComplete ?? (b => { }));
        }
    }
}
