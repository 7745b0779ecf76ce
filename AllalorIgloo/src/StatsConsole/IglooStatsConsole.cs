/*
 * Runs a single on-screen stats console. On Awake it picks a per-platform config, builds a uGUI
 * canvas with a background image and a rich-text label, and registers every stats module component
 * on its own GameObject under that module's tag. Each frame, while visible, it concatenates the
 * modules' builders into one string, refreshing per-frame modules first, trims the final
 * character, and resizes the background around the label. Modules can be added or removed at
 * runtime. When log files are enabled, a CSV reporter reads the same module dictionary through
 * GetModuleList to write rows on TakeSnapShot.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Allalor.Igloo.StatsConsole
{
	public class IglooStatsConsole : MonoBehaviour
	{
		public List<IglooStatsConsoleConfig> m_PlatformConfigList;
		public IglooStatsConsoleConfig.Config m_DefaultConfig;

		private RectTransform m_MainParent;
		private IglooStatsConsoleConfig.Config m_CurrentConfig;
		private Text m_MainLabel;
		private StringBuilder m_ComputedString;
		private RectTransform m_MainLabelTransform;
		private RectTransform m_BackgroundTransform;

		private static IglooStatsConsole m_Instance;
		private IIglooStatsConsoleReporter m_CsvReporter;

		/// <summary>
		/// Keys are module tags and must be unique, because Dictionary.Add throws on a duplicate.
		/// The Add* methods check for this before adding.
		/// </summary>
		private readonly Dictionary<string, AbstractIglooStatsModule> m_ModulesList = new Dictionary<string, AbstractIglooStatsModule>();
		private bool m_IsActive = true;
		/// <summary>
		/// Prefix for fallback keys given to untagged component modules, numbered from 0 and
		/// counting only untagged ones.
		/// </summary>
		private const string DEFAULT_CUSTOM_STRING_TAG = "CustomString_";

		#region Properties

		public static bool IsInstantiated { get { return m_Instance != null; } }

		public static IglooStatsConsole Instance
		{
			get
			{
				// Logs an error but still returns null when no console has initialized;
				// IsInstantiated tests this without logging.
				if (m_Instance == null)
				{
					Debug.LogError(string.Format("The MonoSingleton '{0}' was not found in the scene.", typeof(IglooStatsConsole).Name));
				}
				return m_Instance;
			}
		}

		public bool Visible
		{
			get { return m_IsActive; }
			set
			{
				m_IsActive = value;
				// Before the UI exists only the flag is stored. Update also checks the flag, so a
				// hidden console skips all module work.
				if (m_MainParent != null)
				{
					m_MainParent.gameObject.SetActive(m_IsActive);
				}
			}
		}

		#endregion

		#region Init

		protected virtual void Awake()
		{
			// Any later console destroys its own GameObject, leaving the registered one in place
			// across scene loads.
			if (m_Instance != null && m_Instance != this)
			{
				Destroy(gameObject);
				return;
			}
			DontDestroyOnLoad(gameObject);
			m_CurrentConfig = GetConfig();

			// In a release build without m_ShowInRelease the GameObject is destroyed, m_Instance
			// is never set, and Instance returns null.
			if (Debug.isDebugBuild || m_CurrentConfig.m_ShowInRelease)
			{
				InitStatsConsole();

				// The reporter is created only after the console is set up, since it reads modules
				// through GetModuleList.
				if (m_CurrentConfig.m_UseLogFile)
				{
					InitReporter();
				}
			}
			else
			{
				Destroy(gameObject);
			}
		}

		protected virtual void InitStatsConsole()
		{
			// The base UI must exist before Visible is set, so that the setter can toggle
			// m_MainParent.
			m_Instance = this;
			m_ComputedString = new StringBuilder(1000);
			CreateStatsConsoleBaseUi();
			InitModulesFromComponents();
			Visible = m_CurrentConfig.m_AutoShow;
		}

		protected virtual void InitReporter()
		{
			m_CsvReporter = new IglooStatsConsoleCsvReport();
			m_CsvReporter.Init(m_CurrentConfig.m_LogFilePath, GetModuleList, m_CurrentConfig.m_MaxLogSessionRecorded);
		}

		protected IglooStatsConsoleConfig.Config GetConfig()
		{
			// The first entry whose platform matches wins; m_DefaultConfig is used when none
			// matches.
			for (var i = 0; i < m_PlatformConfigList.Count; i++)
			{
				if (Application.platform == m_PlatformConfigList[i].m_RuntimePlatform)
				{
					return m_PlatformConfigList[i].m_Config;
				}
			}
			return m_DefaultConfig;
		}

		protected virtual void InitModulesFromComponents()
		{
			int index = 0;
			// Each module's Init runs before its tag is read, so modules that set their tag there
			// are keyed correctly. Two untagged modules become CustomString_0 and CustomString_1.
			var moduleList = GetComponents<AbstractIglooStatsModule>();
			foreach (var module in moduleList)
			{
				module.Init();
				if (string.IsNullOrEmpty(module.ModuleTag))
				{
					m_ModulesList.Add(DEFAULT_CUSTOM_STRING_TAG + index, module);
					Debug.LogWarning("A customString has no tag set. Will use \"" +DEFAULT_CUSTOM_STRING_TAG + index + "\".", module);
					index++;
				}
				else
				{
					m_ModulesList.Add(module.ModuleTag, module);
				}
			}
		}
		#endregion

		#region Display stuff

		protected virtual void CreateStatsConsoleBaseUi()
		{
			GameObject screen = UGuiFactory.CreateBaseCanvas("StatsConsoleScreen", m_CurrentConfig.m_ConsoleCameraDepth);
			screen.transform.SetParent(transform);
			// The canvas's first child is the parent of all console UI and is the object Visible
			// turns on and off.
			m_MainParent = screen.transform.GetChild(0).GetComponent<RectTransform>();

			// A 1x1 white sprite lets the configured background color tint the image directly.
			var backgroundTexture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
			backgroundTexture.SetPixels(0, 0, 1, 1, new Color[] { Color.white });
			backgroundTexture.Apply();
			var backgroundSprite = Sprite.Create(backgroundTexture, new Rect(0, 0, 1, 1), Vector2.zero);
			Image background = UGuiFactory.CreateImage2D("Background", m_MainParent, backgroundSprite);

			// Turning off raycastTarget keeps the overlay from catching pointer input.
			background.raycastTarget = false;
			background.color = m_CurrentConfig.m_BackgroundColor;
			m_BackgroundTransform = background.rectTransform;

			SetupMainLabel();
			PositionConsoleElement();
		}

		protected virtual void SetupMainLabel()
		{
			m_MainLabel = UGuiFactory.CreateLabel("MainLabel", string.Empty, m_CurrentConfig.m_FontSize, m_MainParent);
			m_MainLabel.supportRichText = true;
			m_MainLabel.resizeTextForBestFit = false;
			m_MainLabelTransform = m_MainLabel.GetComponent<RectTransform>();

			m_MainLabel.raycastTarget = false;
			// Preferred-size fitting makes the label's sizeDelta follow its text, and
			// UpdateBackgroundSize reads that value.
			ContentSizeFitter sizeFitter = m_MainLabel.gameObject.AddComponent<ContentSizeFitter>();
			sizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
			sizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

			if (m_CurrentConfig.m_Font != null)
			{
				m_MainLabel.font = m_CurrentConfig.m_Font;
			}
		}

		protected virtual void PositionConsoleElement()
		{
			// Each corner case puts the pivot and both anchors on that corner and pushes the
			// offsets inward. With offsets 10 and 10, TopRight gives anchoredPosition (-10, -10).
			var xOffset = m_CurrentConfig.m_XPositionOffset;
			var yOffset = m_CurrentConfig.m_YPositionOffset;

			switch (m_CurrentConfig.m_ConsolePosition)
			{
				case IglooStatsConsoleConfig.EConsolePosition.TopLeft:
					m_MainLabel.alignment = TextAnchor.UpperLeft;
					m_MainLabelTransform.pivot = Vector2.up;
					m_MainLabelTransform.SnapToAnchorBounds(new Vector2(0f, 1f), new Vector2(0f, 1f));
					m_MainLabelTransform.anchoredPosition = new Vector2(xOffset, -yOffset);
					break;

				case IglooStatsConsoleConfig.EConsolePosition.TopRight:
					m_MainLabel.alignment = TextAnchor.UpperRight;
					m_MainLabelTransform.pivot = Vector2.one;
					m_MainLabelTransform.SnapToAnchorBounds(new Vector2(1f, 1f), new Vector2(1f, 1f));
					m_MainLabelTransform.anchoredPosition = new Vector2(-xOffset, -yOffset);
					break;

				case IglooStatsConsoleConfig.EConsolePosition.BottomLeft:
					m_MainLabel.alignment = TextAnchor.LowerLeft;
					m_MainLabelTransform.pivot = Vector2.zero;
					m_MainLabelTransform.SnapToAnchorBounds(new Vector2(0f, 0f), new Vector2(0f, 0f));
					m_MainLabelTransform.anchoredPosition = new Vector2(xOffset, yOffset);
					break;

				case IglooStatsConsoleConfig.EConsolePosition.BottomRight:
					m_MainLabel.alignment = TextAnchor.LowerRight;
					m_MainLabelTransform.pivot = Vector2.right;
					m_MainLabelTransform.SnapToAnchorBounds(new Vector2(1f, 0f), new Vector2(1f, 0f));
					m_MainLabelTransform.anchoredPosition = new Vector2(-xOffset, yOffset);
					break;

				default:
					m_MainLabel.alignment = TextAnchor.UpperRight;
					m_MainLabelTransform.pivot = Vector2.up;
					m_MainLabelTransform.SnapToAnchorBounds(new Vector2(1f, 1f), new Vector2(1f, 1f));
					m_MainLabelTransform.anchoredPosition = new Vector2(-xOffset, -yOffset);
					break;
			}
		}

		protected virtual void Update()
		{
			// m_ComputedString stays null when InitStatsConsole never ran.
			if (m_IsActive && m_ComputedString != null)
			{
				m_ComputedString.Length = 0;

				UpdateModules();

				// Remove last line feed
				if (m_ComputedString.Length > 0)
				{
					m_ComputedString.Remove(m_ComputedString.Length - 1, 1);
				}

				m_MainLabel.text = m_ComputedString.ToString();

				// Runs after the text is set so it follows the label's current size.
				UpdateBackgroundSize();
			}
		}

		protected void UpdateModules()
		{
			foreach (KeyValuePair<string, AbstractIglooStatsModule> customText in m_ModulesList)
			{
				if (customText.Value.UpdatedEveryFrames)
				{
					customText.Value.UpdateInfoString();
				}

				m_ComputedString.Append(customText.Value.InfoStrBuilder);
			}
		}

		/// <summary>
		/// Copies the label's pivot and anchors, grows the label size by the border on each side,
		/// and moves the position back toward the corner by one border. Example with border 10: a
		/// label of (200, 80) at (10, 10) gives a background of (220, 100) at (0, 0), which extends
		/// 10 past each edge. An offset of exactly 0 is not shifted.
		/// </summary>
		protected virtual void UpdateBackgroundSize()
		{
			m_BackgroundTransform.pivot = m_MainLabelTransform.pivot;
			m_BackgroundTransform.anchorMax = m_MainLabelTransform.anchorMax;
			m_BackgroundTransform.anchorMin = m_MainLabelTransform.anchorMin;

			Vector2 mainlabelSizeDelta = m_MainLabelTransform.sizeDelta;
			mainlabelSizeDelta.x += m_CurrentConfig.m_BackgroundBorderOffset * 2;
			mainlabelSizeDelta.y += m_CurrentConfig.m_BackgroundBorderOffset * 2;
			m_BackgroundTransform.sizeDelta = mainlabelSizeDelta;

			Vector2 anchoredPosition = m_MainLabelTransform.anchoredPosition;
			int xBorderMod = anchoredPosition.x == 0 ? 0 : anchoredPosition.x >= 0 ? -1 : 1;
			int yBorderMod = anchoredPosition.y == 0 ? 0 : anchoredPosition.y >= 0 ? -1 : 1;
			anchoredPosition.x = anchoredPosition.x + m_CurrentConfig.m_BackgroundBorderOffset * xBorderMod;
			anchoredPosition.y = anchoredPosition.y + m_CurrentConfig.m_BackgroundBorderOffset * yBorderMod;

			m_BackgroundTransform.anchoredPosition = anchoredPosition;
		}

		#endregion

		#region Custom Module stuffs

		public void AddModule(AbstractIglooStatsModule aModule)
		{
			// Unlike component discovery there is no fallback tag. An empty or duplicate tag is
			// only logged, and the module is not added.
			aModule.Init();
			if (string.IsNullOrEmpty(aModule.ModuleTag))
			{
				Debug.LogWarning("Your custom module needs to have a moduleTag (aModule.ModuleTag can't be null or empty)");
				return;
			}
			if (m_ModulesList.ContainsKey(aModule.ModuleTag))
			{
				Debug.LogWarning("There is already a module with this id");
				return;
			}
			m_ModulesList.Add(aModule.ModuleTag, aModule);
		}

		public CustomStringModule AddCustomString(string aModuleTag, string aCustomString, Color aFontColor, bool aIsLogged = false)
		{
			if (m_ModulesList.ContainsKey(aModuleTag))
			{
				Debug.LogWarning("There is already a module with this id");
				return null;
			}

			// The new module is a component on the console's GameObject, so RemoveModule or
			// RemoveAllModule destroys it.
			var module = gameObject.AddComponent<CustomStringModule>();
			var customStrParam = new CustomStringModule.CustomStringParam()
			{
				m_ModuleTag = aModuleTag,
				m_CustomString = aCustomString,
				m_FontColor = aFontColor,
			};
			customStrParam.m_LogViewSettings.m_LogToFile = aIsLogged;
			module.Init(customStrParam);
			m_ModulesList.Add(aModuleTag, module);
			return module;
		}

		/// <summary>
		/// The line stays empty until aRefreshTime seconds have passed and the callback first runs.
		/// </summary>
		public CustomStringModule AddUpdatedCustomString(string aModuleTag, System.Func<string> aUpdateFunction, float aRefreshTime, Color aFontColor, bool aIsLogged = false)
		{
			if (m_ModulesList.ContainsKey(aModuleTag))
			{
				Debug.LogWarning("There is already a module with this id");
				return null;
			}

			var module = gameObject.AddComponent<CustomStringModule>();
			var customStrParam = new CustomStringModule.CustomStringParam()
			{
				m_ModuleTag = aModuleTag,
				m_FontColor = aFontColor,
				m_RefreshTime = aRefreshTime,
				m_UpdateInfoFunc = aUpdateFunction,
			};
			customStrParam.m_LogViewSettings.m_LogToFile = aIsLogged;
			module.Init(customStrParam);
			m_ModulesList.Add(aModuleTag, module);
			return module;
		}

		[System.Obsolete("use GetModule instead")]
		public AbstractIglooStatsModule GetCustomModule(string aModuleId)
		{
			return GetModule(aModuleId);
		}

		/// <summary>
		/// Returns null when no module has this tag.
		/// </summary>
		public AbstractIglooStatsModule GetModule(string aModuleTag)
		{
			if (m_ModulesList.ContainsKey(aModuleTag))
			{
				return m_ModulesList[aModuleTag];
			}
			return null;
		}

		[System.Obsolete("use RemoveModule instead")]
		public void RemoveCustomModule(string aModuleId)
		{
			RemoveModule(aModuleId);
		}

		/// <summary>
		/// Destroy on the component is deferred by Unity, but removing the entry immediately drops
		/// the line from the next Update.
		/// </summary>
		public void RemoveModule(string aModuleTag)
		{
			if (m_ModulesList.ContainsKey(aModuleTag))
			{
				Destroy(m_ModulesList[aModuleTag]);
				m_ModulesList.Remove(aModuleTag);
			}
		}

		[System.Obsolete("use RemoveAllModule instead")]
		public void RemoveAllCustomModule()
		{
			RemoveAllModule();
		}

		/// <summary>
		/// Also destroys modules found as components at startup, not only those added at runtime.
		/// </summary>
		public void RemoveAllModule()
		{
			foreach (KeyValuePair<string, AbstractIglooStatsModule> customText in m_ModulesList)
			{
				Destroy(customText.Value);
			}

			m_ModulesList.Clear();
		}

		/// <summary>
		/// Matches the exact type only, so subclasses of T are not returned; the first match found
		/// is returned.
		/// </summary>
		public T GetModuleByType<T>() where T : AbstractIglooStatsModule
		{
			foreach (KeyValuePair<string, AbstractIglooStatsModule> customText in m_ModulesList)
			{
				if (customText.Value.GetType() == typeof(T))
				{
					return (T)customText.Value;
				}
			}

			return null;
		}
		#endregion

		#region CsvReport stuff

		/// <summary>
		/// Passed as a delegate so the reporter always sees the live dictionary, including modules
		/// added later.
		/// </summary>
		private Dictionary<string, AbstractIglooStatsModule> GetModuleList()
		{
			return m_ModulesList;
		}

		public virtual void TakeSnapShot(string aHeader, bool aResetStats = false)
		{
			// aResetStats is written into the row's StatsReset column. Without a reporter, only a
			// warning is logged.
			if (m_CsvReporter != null)
			{
				m_CsvReporter.TakeSnapshot(aHeader, aResetStats);
			}
			else
			{
				Debug.LogWarning("TakeSnapShot: CsvReporter wasn't initialized");
			}
		}

		#endregion

		protected virtual void OnDestroy()
		{
			// Closes the log file; the singleton slot is cleared only if this object holds it.
			if (m_CsvReporter != null)
			{
				m_CsvReporter.Dispose();
				m_CsvReporter = null;
			}

			if (m_Instance == this)
			{
				m_Instance = null;
			}
		}
	}
}
