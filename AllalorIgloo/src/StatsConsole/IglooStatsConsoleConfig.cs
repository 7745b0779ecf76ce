/*
 * Serializable console settings. A list of these pairs a RuntimePlatform with a Config, and
 * IglooStatsConsole uses the first match or its own default Config.
 */
using System;
using UnityEngine;

namespace Allalor.Igloo.StatsConsole
{
	[Serializable]
	public class IglooStatsConsoleConfig
	{
		public RuntimePlatform m_RuntimePlatform;
		public Config m_Config;

		public enum EConsolePosition
		{
			TopLeft = 0,
			TopRight,
			BottomRight,
			BottomLeft
		}

		[Serializable]
		public class Config
		{
			public bool m_ShowInRelease = false;

			[Header("LogFile settings")]
			public bool m_UseLogFile = false;
			public int m_MaxLogSessionRecorded = 10;
			/// <summary>
			/// Appended to Application.persistentDataPath; the report file name is added after it.
			/// </summary>
			[Tooltip("A file path for the log file (format = /my/sub/folder)")]
			public string m_LogFilePath = "/StatsConsoleLogFiles";

			[Header("Show settings")]
			public bool m_AutoShow = true;

			[Header("Log UI settings")]
			public int m_ConsoleCameraDepth = 32700;
			public EConsolePosition m_ConsolePosition = EConsolePosition.BottomLeft;
			public int m_XPositionOffset = 10;
			public int m_YPositionOffset = 10;
			/// <summary>
			/// Pixels of background added around the label on every side, and also the shift used
			/// to keep the label inset.
			/// </summary>
			public int m_BackgroundBorderOffset = 10;
			public int m_FontSize = 12;
			public Color m_BackgroundColor = Color.grey;
			public Font m_Font;
		}
	}
}
