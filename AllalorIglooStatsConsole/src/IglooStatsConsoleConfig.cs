/*
 * Serializable settings chosen per runtime platform, each entry pairing a RuntimePlatform with a
 * Config that holds release visibility, CSV logging options and the console's layout.
 */
using Allalor.Igloo.StatsConsole;
using System;
using UnityEngine;

namespace Allalor.Igloo.StatsConsole {
	[Serializable]
	public class IglooStatsConsoleConfig {

		[Serializable]
		public class Config {
			public bool m_ShowInRelease;

			[Header("LogFile settings")]
			public bool m_UseLogFile;
			public Font m_Font;

			[Header("Show settings")]
			public bool m_AutoShow = true;
			public int m_MaxLogSessionRecorded = 10;
			[Tooltip("A file path for the log file (format = /my/sub/folder)")]
			public string m_LogFilePath = "/StatsConsoleLogFiles";

			[Header("Log UI settings")]
			public int m_ConsoleCameraDepth = 32700;
			public EConsolePosition m_ConsolePosition = EConsolePosition.BottomLeft;
			public int m_XPositionOffset = 10;
			public int m_YPositionOffset = 10;
			/// <summary>
			/// Padding added on every side of the label to size the background.
			/// </summary>
			public int m_BackgroundBorderOffset = 10;
			public int m_FontSize = 12;
			public Color m_BackgroundColor = Color.grey;

		}
		public enum EConsolePosition {
			TopLeft, TopRight, BottomRight, BottomLeft,
		}

		public RuntimePlatform m_RuntimePlatform;
		public Config m_Config;
	}
}
