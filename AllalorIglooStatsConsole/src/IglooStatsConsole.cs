using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// At the very end of your Unity project, add this script in the first scene instantiated
/// This way, it can stay consistent concerning the other references of monobehaviours.
///
/// This script will allow the creation of modules that will be displayed sorted in a stackpanel.
/// Those modules will be ordered like they where Add to the list
/// </summary>
namespace Allalor.Igloo.StatsConsole {
	/// <summary>
	/// The main class for the Igloo stat ui.
	/// </summary>
	public class IglooStatsConsole : MonoBehaviour {

		private const string DEFAULT_CUSTOM_STRING_TAG = "CustomString_";

		public static bool IsInstantiated {
			get { return m_Instance != null; }
		}

		public static IglooStatsConsole Instance {
			get {
				if (m_Instance == null) {
					// Logs but still returns null, so callers must check IsInstantiated or handle
					// null themselves.
					Debug.LogError("The MonoSingleton '" + (typeof(IglooStatsConsole)).Name + "' was not found in the scene.");
				}
				return m_Instance;
			}
		}

		/// <summary>
		/// The pair of platform-config
		/// Tell the corresponding config data depending of the platform.
		/// </summary>
		public List<IglooStatsConsoleConfig> m_PlatformConfigList;

		/// <summary>
		/// If a config isn't defined for a specific platform,
		/// this one will be used.
		/// </summary>
		public IglooStatsConsoleConfig.Config m_DefaultConfig;

		private readonly Dictionary<string, AbstractIglooStatsModule> m_ModulesList = new Dictionary<string, AbstractIglooStatsModule>();

		private RectTransform m_MainParent;

		private IglooStatsConsoleConfig.Config m_CurrentConfig;

		private Text m_MainLabel;
		private StringBuilder m_ComputedString;
		private RectTransform m_MainLabelTransform;

		private RectTransform m_BackgroundTransform;

		private static IglooStatsConsole m_Instance;

		private IIglooStatsConsoleReporter m_CsvReporter;

		// Manage the state of the console.
		private bool m_IsActive = true;
		public bool Visible {
			get { return m_IsActive; }
			set {
				m_IsActive = value;
				if (m_MainParent != null) {
					m_MainParent.gameObject.SetActive(m_IsActive);
				}
			}
		}

		// init and prepare unity references
		protected virtual void Awake() {
			if (m_Instance != null && m_Instance != this) {
				Destroy(gameObject);
				return;
			}
			// Survives scene loads, so the console and its log file persist across the whole
			// session.
			DontDestroyOnLoad(gameObject);
			m_CurrentConfig = GetConfig();
			// In release builds the whole object is destroyed unless the chosen config allows it,
			// so no UI or log file is created.
			if (Debug.isDebugBuild || m_CurrentConfig.m_ShowInRelease) {
                InitStatsConsole();
                // The reporter depends on modules already being registered, since it reads them
                // through GetModuleList at snapshot time.
                if (m_CurrentConfig.m_UseLogFile) {
                    InitReporter();
                }
			}
			else {
				Destroy(gameObject);
			}
		}

        /// <summary>
        /// Sets the singleton before building UI so modules initialised below can reach Instance.
        /// </summary>
        protected virtual void InitStatsConsole() {
            // Singleton initialization
            m_Instance = this;
            // Create the base of the string where we sill append all our modules strings
            m_ComputedString = new StringBuilder(1000);
            // Instanciate the UI
            CreateStatsConsoleBaseUi();
            // Add modules
            InitModulesFromComponents();
            // Show or not
            Visible = m_CurrentConfig.m_AutoShow;
        }

        protected virtual void InitReporter() {
            m_CsvReporter = new IglooStatsConsoleCsvReport();
            // Passes a getter rather than a copy, so modules added or removed later are seen by
            // later snapshots.
            m_CsvReporter.Init(m_CurrentConfig.m_LogFilePath, GetModuleList, m_CurrentConfig.m_MaxLogSessionRecorded);
        }

		// Select the config target for the current platform
		protected IglooStatsConsoleConfig.Config GetConfig() {
			// The first matching platform entry wins; duplicates for the same platform are
			// ignored.
			for(int i = 0 ; i < m_PlatformConfigList.Count ; i++) {
				if(Application.platform == m_PlatformConfigList[i].m_RuntimePlatform) {
					return m_PlatformConfigList[i].m_Config;
				}
			}
			// Used when no entry matches, including when the list is empty.
			return m_DefaultConfig;
		}

		// Instantiate module from specific component
		protected virtual void InitModulesFromComponents() {
			// Module components on this same object are picked up in component order, which
			// becomes their display order.
			AbstractIglooStatsModule[] componentModuleList = GetComponents<AbstractIglooStatsModule>();
			int nbOfCustomString = 0;
			for (int i = 0; i < componentModuleList.Length; i++) {
				AbstractIglooStatsModule currentModule = componentModuleList[i];
				// Init runs before the tag is read because modules may set their tag inside Init.
				currentModule.Init();
				if (String.IsNullOrEmpty(currentModule.ModuleTag)) {
					// Untagged modules get numbered keys such as "CustomString_0",
					// "CustomString_1" so several can coexist.
					m_ModulesList.Add(DEFAULT_CUSTOM_STRING_TAG + nbOfCustomString, currentModule);
					Debug.LogWarning("A customString has no tag set. Will use \"" + DEFAULT_CUSTOM_STRING_TAG + nbOfCustomString + "\".", currentModule);
					nbOfCustomString++;
					continue;
				}
				// Dictionary.Add throws if two components share a tag, which aborts the remaining
				// registrations.
				m_ModulesList.Add(currentModule.ModuleTag, currentModule);
			}
		}

		/// <summary>
		/// Create 3 basic ui element.
		/// Background : a img2d (square), used as a container
		/// MainLabel : a text element containing all modules info.
		/// </summary>
		protected virtual void CreateStatsConsoleBaseUi() {
			// Create the scene canvas that will contains this UI prefab
			GameObject canvasObject = UGuiFactory.CreateBaseCanvas("StatsConsoleScreen", m_CurrentConfig.m_ConsoleCameraDepth);
			// Parenting the canvas under this persistent object keeps it alive across scene loads
			// too.
			canvasObject.transform.SetParent(transform);

			// The sub-canvas created by the factory is the first child and holds every console
			// element.
			m_MainParent = canvasObject.transform.GetChild (0).GetComponent<RectTransform>();

			// Draw a colored rectangle that will be the background of our Stat UI.
			Texture2D background = new Texture2D(1, 1, TextureFormat.RGBA32, false);
			// A single white pixel lets the Image color alone set the tint.
			background.SetPixels(0, 0, 1, 1, new[] { Color.white });
			background.Apply();
			Sprite backgroundSprite = Sprite.Create(background, new Rect(0f, 0f, 1f, 1f), Vector2.zero);

			// Created before the label so the background draws behind the text.
			Image backgroundImage = UGuiFactory.CreateImage2D("Background", m_MainParent, backgroundSprite, null);
			// Both elements ignore raycasts so the overlay never blocks game input.
			backgroundImage.raycastTarget = false;
			backgroundImage.color = m_CurrentConfig.m_BackgroundColor;

			m_BackgroundTransform = backgroundImage.rectTransform;

			//  Main label is a label containing all modules strings
			SetupMainLabel();

			// Set the general console position on the screen
			PositionConsoleElement();
		}

		protected virtual void SetupMainLabel() {

			m_MainLabel = UGuiFactory.CreateLabel("MainLabel", "", m_CurrentConfig.m_FontSize, m_MainParent);

			m_MainLabel.supportRichText = true;
			// Best fit is switched off because the factory turns it on, and the size must come
			// from the text for the fitter to work.
			m_MainLabel.resizeTextForBestFit = false;

			m_MainLabelTransform = m_MainLabel.GetComponent<RectTransform>();
			m_MainLabel.raycastTarget = false;

			// So it can be automatically resized.
			ContentSizeFitter fitter = m_MainLabel.gameObject.AddComponent<ContentSizeFitter>();
			// Preferred size in both axes makes the label grow with its text, which
			// UpdateBackgroundSize then reads.
			fitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
			fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

			if(m_CurrentConfig.m_Font != null) {
				m_MainLabel.font = m_CurrentConfig.m_Font;
			}
		}

		protected virtual void PositionConsoleElement() {
			// The names are crossed: consoleYOffset holds the X offset and is applied
			// horizontally, so the screen result follows the config names.
			int consoleYOffset = m_CurrentConfig.m_XPositionOffset;
			int consoleXOffset = m_CurrentConfig.m_YPositionOffset;

			// Each corner sets pivot and anchor to the same point, and the offset sign pushes the
			// label inward from that edge.
			switch(m_CurrentConfig.m_ConsolePosition) {
				case IglooStatsConsoleConfig.EConsolePosition.TopLeft:
					m_MainLabel.alignment = TextAnchor.UpperLeft;
					m_MainLabelTransform.pivot = Vector2.up;
					UGuiFactory.SnapToAnchorBounds(m_MainLabelTransform, new Vector2(0f, 1f), new Vector2(0f, 1f));
					m_MainLabelTransform.anchoredPosition = new Vector2(consoleYOffset, -consoleXOffset);
					break;
				case IglooStatsConsoleConfig.EConsolePosition.TopRight:
					m_MainLabel.alignment = TextAnchor.UpperRight;
					m_MainLabelTransform.pivot = Vector2.one;
					UGuiFactory.SnapToAnchorBounds(m_MainLabelTransform, new Vector2(1f, 1f), new Vector2(1f, 1f));
					m_MainLabelTransform.anchoredPosition = new Vector2(-consoleYOffset, -consoleXOffset);
					break;
				case IglooStatsConsoleConfig.EConsolePosition.BottomLeft:
					m_MainLabel.alignment = TextAnchor.LowerLeft;
					m_MainLabelTransform.pivot = Vector2.zero;
					UGuiFactory.SnapToAnchorBounds(m_MainLabelTransform, new Vector2(0f, 0f), new Vector2(0f, 0f));
					m_MainLabelTransform.anchoredPosition = new Vector2(consoleYOffset, consoleXOffset);
					break;
				case IglooStatsConsoleConfig.EConsolePosition.BottomRight:
					m_MainLabel.alignment = TextAnchor.LowerRight;
					m_MainLabelTransform.pivot = Vector2.right;
					UGuiFactory.SnapToAnchorBounds(m_MainLabelTransform, new Vector2(1f, 0f), new Vector2(1f, 0f));
					m_MainLabelTransform.anchoredPosition = new Vector2(-consoleYOffset, consoleXOffset);
					break;
				default:
					// Unlisted values fall back to upper right anchoring with a top-left pivot.
					m_MainLabel.alignment = TextAnchor.UpperRight;
					m_MainLabelTransform.pivot = Vector2.up;
					UGuiFactory.SnapToAnchorBounds(m_MainLabelTransform, new Vector2(1f, 1f), new Vector2(1f, 1f));
					m_MainLabelTransform.anchoredPosition = new Vector2(-consoleYOffset, -consoleXOffset);
					break;
			}
		}

		// Manage modules updates and assign the computed string to the label
		protected virtual void Update() {
			if (m_IsActive && m_ComputedString != null) {
				// Clearing the length reuses the builder's buffer each frame instead of allocating
				// a new one.
				m_ComputedString.Length = 0;
				UpdateModules();
				// remove the last \n (useless)
				if (m_ComputedString.Length > 0) {
					// Each module's text is assumed to end with a newline; only the final one is
					// trimmed.
					m_ComputedString.Remove(m_ComputedString.Length - 1, 1);
				}
				m_MainLabel.text = m_ComputedString.ToString();
				UpdateBackgroundSize();
			}
		}

		// Iterate on every modules, ask them to update if needed
		// and retrive the string they created, to concatenate them in a globaleString.
		protected void UpdateModules() {
			foreach (KeyValuePair<string, AbstractIglooStatsModule> pair in m_ModulesList) {
				// Modules not updated every frame still contribute their last built text.
				if (pair.Value.UpdatedEveryFrames) {
					pair.Value.UpdateInfoString();
				}
				m_ComputedString.Append(pair.Value.InfoStrBuilder);
			}
		}

		// Adapt the back size depending on the text size.
		protected virtual void UpdateBackgroundSize() {
			// The background copies the label's anchoring each frame so moving the label keeps the
			// two aligned.
			m_BackgroundTransform.pivot = m_MainLabelTransform.pivot;
			m_BackgroundTransform.anchorMax = m_MainLabelTransform.anchorMax;
			m_BackgroundTransform.anchorMin = m_MainLabelTransform.anchorMin;
			Vector2 bgSizeDelta = m_MainLabelTransform.sizeDelta;
			// The border is added on both sides, e.g. a 100x40 label with border 10 gives a 120x60
			// background.
			bgSizeDelta.x += m_CurrentConfig.m_BackgroundBorderOffset * 2;
			bgSizeDelta.y += m_CurrentConfig.m_BackgroundBorderOffset * 2;
			m_BackgroundTransform.sizeDelta = bgSizeDelta;
			Vector2 bgAnchorPos = m_MainLabelTransform.anchoredPosition;
			// The background shifts toward the anchored edge by one border; with label at x 10 and
			// border 10 it sits at x 0. A zero position gets no shift.
			int bgXBorderSign = bgAnchorPos.x == 0 ? 0 : bgAnchorPos.x >= 0 ? -1 : 1;
			int bgYBorderSign = bgAnchorPos.y == 0 ? 0 : bgAnchorPos.y >= 0 ? -1 : 1;
			bgAnchorPos.x += m_CurrentConfig.m_BackgroundBorderOffset * bgXBorderSign;
			bgAnchorPos.y += m_CurrentConfig.m_BackgroundBorderOffset * bgYBorderSign;
			m_BackgroundTransform.anchoredPosition = bgAnchorPos;
		}

		/// <summary>
		/// Adds the module.
		/// Used to add specific module programmatically.
		/// aModule needs to have a moduleTag, since its our dictionary key for future manipulation.
		/// </summary>
		/// <param name="aModule">A module.</param>
		public void AddModule(AbstractIglooStatsModule aModule) {
			// Init runs first because the tag may only be set there.
			aModule.Init();
			if (String.IsNullOrEmpty(aModule.ModuleTag)) {
				Debug.LogWarning("Your custom module needs to have a moduleTag (aModule.ModuleTag can't be null or empty)");
				return;
			}
			// Duplicate tags are rejected with a warning rather than replacing the existing
			// module.
			if (m_ModulesList.ContainsKey(aModule.ModuleTag)) {
				Debug.LogWarning("There is already a module with this id");
				return;
			}
			m_ModulesList.Add(aModule.ModuleTag, aModule);
		}

		/// <summary>
		/// Create a module dedided of just displaying a string that never change during runtime.
		/// </summary>
		/// <param name="aModuleTag">A module tag.</param>
		/// <param name="aCustomString">A custom string.</param>
		/// <param name="aFontColor">A font color.</param>
		/// <returns></returns>
		public CustomStringModule AddCustomString(string aModuleTag, string aCustomString, Color aFontColor, bool aIsLogged = false) {
			if (m_ModulesList.ContainsKey(aModuleTag)) {
				Debug.LogWarning("There is already a module with this id");
				return null;
			}
			// The module is added as a component on the console, so it is destroyed together with
			// it.
			CustomStringModule module = gameObject.AddComponent<CustomStringModule>();
			CustomStringModule.CustomStringParam customStringParam = new CustomStringModule.CustomStringParam {
				m_ModuleTag = aModuleTag,
				m_CustomString = aCustomString,
				m_FontColor = aFontColor,
			};
			// Set after the initializer because the log settings are a member of the parameter
			// object, not a direct field.
			customStringParam.m_LogViewSettings.m_LogToFile = aIsLogged;
			module.Init(customStringParam);

			m_ModulesList.Add(aModuleTag, module);

			return module;
		}

		/// <summary>
		/// Create a module for string, a updatable string that will need to be updated after X seconds.
		/// </summary>
		/// <param name="aModuleTag">A module tag.</param>
		/// <param name="aUpdateFunction">A update function.</param>
		/// <param name="aRefreshTime">A refresh time.</param>
		/// <param name="aFontColor">A font color.</param>
		/// <returns></returns>
		public CustomStringModule AddUpdatedCustomString(string aModuleTag, Func<string> aUpdateFunction,
                float aRefreshTime, Color aFontColor, bool aIsLogged = false) {
			if (m_ModulesList.ContainsKey(aModuleTag)) {
				Debug.LogWarning("There is already a module with this id");
				return null;
			}
			CustomStringModule module = gameObject.AddComponent<CustomStringModule>();
			CustomStringModule.CustomStringParam customStringParam = new CustomStringModule.CustomStringParam {
				m_ModuleTag = aModuleTag,
				m_FontColor = aFontColor,
				m_RefreshTime = aRefreshTime,
				m_UpdateInfoFunc = aUpdateFunction,
			};
			customStringParam.m_LogViewSettings.m_LogToFile = aIsLogged;
			module.Init(customStringParam);

			m_ModulesList.Add(aModuleTag, module);

			return module;
		}

		[Obsolete("use GetModule instead")]
		public AbstractIglooStatsModule GetCustomModule(string aModuleId) {
			return GetModule(aModuleId);
		}

		public AbstractIglooStatsModule GetModule(string aModuleTag) {
			// Returns null for unknown tags rather than throwing.
			if (m_ModulesList.ContainsKey(aModuleTag)) {
				return m_ModulesList[aModuleTag];
			}

			return null;
		}

		[Obsolete("use RemoveModule instead")]
		public void RemoveCustomModule(string aModuleId) {
			RemoveModule(aModuleId);
		}

		public void RemoveModule(string aModuleTag) {
			if (m_ModulesList.ContainsKey(aModuleTag)) {
				// Destroy is deferred to frame end, while the dictionary entry goes immediately,
				// so the module stops showing at once.
				Destroy(m_ModulesList[aModuleTag]);
				m_ModulesList.Remove(aModuleTag);
			}
		}

		[Obsolete("use RemoveAllModule instead")]
		public void RemoveAllCustomModule() {
			RemoveAllModule();
		}

		public void RemoveAllModule() {
			foreach(KeyValuePair<string, AbstractIglooStatsModule> kvp in m_ModulesList) {
				Destroy(kvp.Value);
			}
			
			// Cleared after the loop because modifying the dictionary while enumerating it would
			// throw.
			m_ModulesList.Clear();
		}

		public T GetModuleByType<T>() where T : AbstractIglooStatsModule {
			foreach (var pair in m_ModulesList) {
				// Matches the exact type only; subclasses of T are not returned.
				if (pair.Value.GetType() == typeof(T)) {
					return (T)pair.Value;
				}
			}
			return null;
		}

		private Dictionary<string, AbstractIglooStatsModule> GetModuleList() {
			return m_ModulesList;
		}

		/// <summary>
		/// Will take a snapshot of gui's iglooStatsConsole content and save it in a csv file
		/// </summary>
		public virtual void TakeSnapShot(string aHeader, bool aResetStats = false) {
			// Null when logging is off in the config or in builds where the console was destroyed.
			if (m_CsvReporter != null) {
				m_CsvReporter.TakeSnapshot(aHeader, aResetStats);
			}
			else {
				Debug.LogWarning("TakeSnapShot: CsvReporter wasn't initialized");
			}
		}

		protected virtual void OnDestroy() {
			if (m_CsvReporter != null) {
				m_CsvReporter.Dispose();
				m_CsvReporter = null;
			}
			// Only clears the singleton if it still points here, so a second destroyed instance
			// cannot wipe the live one.
			if (m_Instance == this) {
				m_Instance = null;
			}
		}
	}
}
