/*
 * Shows one tagged line in the stats console: either a fixed string, or the result of a callback
 * that is polled again every m_RefreshTime seconds of unscaled time. Init decides the mode. With a
 * callback the module is per-frame and the console calls UpdateInfoString. A fixed string is
 * formatted once into the shared builder by InitStringBuilder or SetInfoString. The same parameter
 * object drives CSV logging through IsLogged and GetLoggedInfo. Hiding the module swaps in an
 * empty builder while keeping the real text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Allalor.Igloo.StatsConsole
{
	public class CustomStringModule : AbstractIglooStatsModule
	{
		[Serializable]
		public class CustomStringParam
		{
			public string m_ModuleTag;
			public string m_CustomString;
			public StatsModuleComponent m_LogViewSettings = new StatsModuleComponent();
			public System.Func<string> m_UpdateInfoFunc;
			public Color m_FontColor = Color.black;
			[HideInInspector]
			public float m_RefreshTime = 0.5f;
		}

		public CustomStringParam m_CustomStringParam;
		private float m_TimeCounter = 0.0f;

		private readonly StringBuilder m_EmptyStr = new StringBuilder();

		#region Properties

		public bool IsLogged
		{
			get { return m_CustomStringParam.m_LogViewSettings.m_LogToFile; }
			set { m_CustomStringParam.m_LogViewSettings.m_LogToFile = value; }
		}

		public bool IsDisplayed
		{
			get { return m_CustomStringParam.m_LogViewSettings.m_ShowInfo; }
			set
			{
				m_CustomStringParam.m_LogViewSettings.m_ShowInfo = value;
				// Re-formats the fixed line from the stored string; callback modules are left as
				// they are.
				InitStringBuilder();
			}
		}

		public override string ModuleTag
		{
			get
			{
				// The tag is copied from the parameter object on first read, which covers modules
				// set up in the Inspector that only receive the parameterless Init.
				if (string.IsNullOrEmpty(m_ModuleTag) && m_CustomStringParam != null)
				{
					m_ModuleTag = m_CustomStringParam.m_ModuleTag;
				}
				return m_ModuleTag;
			}
		}

		/// <summary>
		/// A hidden module hands the console an empty builder, so nothing is appended for it while
		/// its text stays ready for when it is shown again.
		/// </summary>
		public override StringBuilder InfoStrBuilder { get { return IsDisplayed ? m_InfoStrBuilder : m_EmptyStr; } }

		#endregion

		#region Init

		public void Init(CustomStringParam aParam)
		{
			m_ModuleTag = aParam.m_ModuleTag;
			m_CustomStringParam = aParam;
			m_UpdatedEveryFrames = m_CustomStringParam.m_UpdateInfoFunc != null;
			m_DefaultColor = m_CustomStringParam.m_FontColor;
			InitStringBuilder();
		}

		public override void Init()
		{
			m_UpdatedEveryFrames = m_CustomStringParam.m_UpdateInfoFunc != null;
			m_DefaultColor = m_CustomStringParam.m_FontColor;
			InitStringBuilder();
		}

		private void InitStringBuilder()
		{
			// Callback modules skip this, so their builder stays empty until the first refresh in
			// UpdateInfoString.
			if (!m_UpdatedEveryFrames)
			{
				m_InfoStrBuilder.Length = 0;
				m_InfoStrBuilder.AppendFormat(COLORED_LINE_START, m_DefaultColor.ToColorTagExt())
					.Append(ModuleTag).Append(" : ")
					.Append(m_CustomStringParam.m_CustomString)
					.AppendLine(COLORED_LINE_END);
			}
		}

		public override void UpdateInfoString()
		{
			if (m_CustomStringParam.m_UpdateInfoFunc != null)
			{
				// With m_RefreshTime 0.5 at 60 fps, each call adds about 0.0167, so the text is
				// rebuilt roughly every 31st call.
				if (m_TimeCounter < m_CustomStringParam.m_RefreshTime)
				{
					m_TimeCounter += Time.unscaledDeltaTime;
				}
				else
				{
					m_InfoStrBuilder.Length = 0;
					m_InfoStrBuilder.AppendFormat(COLORED_LINE_START, m_DefaultColor.ToColorTagExt())
									.Append(ModuleTag).Append(" : ")
									.Append(m_CustomStringParam.m_UpdateInfoFunc())
									.AppendLine(COLORED_LINE_END);
					m_TimeCounter = 0.0f;
				}
			}
		}

		public override Dictionary<string, string> GetLoggedInfo()
		{
			// Returns null when logging is off, and the CSV reporter skips nulls. Otherwise the
			// callback is invoked again rather than reusing the displayed text.
			if (IsLogged)
			{
				var logDict = new Dictionary<string, string>();
				if (m_CustomStringParam.m_UpdateInfoFunc != null)
				{
					logDict.Add(ModuleTag, m_CustomStringParam.m_UpdateInfoFunc());
				}
				else
				{
					logDict.Add(ModuleTag, m_CustomStringParam.m_CustomString);
				}
				return logDict;
			}
			return null;
		}
		#endregion

		public void SetInfoString(StringBuilder aOutput)
		{
			SetInfoString(aOutput, m_DefaultColor);
		}
		public void SetInfoString(string aOutput)
		{
			SetInfoString(new StringBuilder(aOutput), m_DefaultColor);
		}
		public void SetInfoString(string aOutput, Color aStringColor)
		{
			SetInfoString(new StringBuilder(aOutput), aStringColor);
		}
		/// <summary>
		/// Also stores the text as the fixed string so GetLoggedInfo logs it. On a callback module,
		/// the next refresh overwrites the displayed line.
		/// </summary>
		public void SetInfoString(StringBuilder aOutput, Color aStringColor)
		{
			m_CustomStringParam.m_CustomString = aOutput.ToString();
			m_InfoStrBuilder.Length = 0;
			m_InfoStrBuilder.AppendFormat(COLORED_LINE_START, aStringColor.ToColorTagExt())
							.Append(ModuleTag).Append(" : ")
							.Append(aOutput)
							.AppendLine(COLORED_LINE_END);
		}
	}
}
