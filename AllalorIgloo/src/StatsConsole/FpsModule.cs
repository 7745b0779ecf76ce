/*
 * Measures frame rate over fixed windows of wall-clock time and turns it into colored text lines
 * and loggable columns. UpdateInfoString is called repeatedly. Until m_RefreshTime has passed it
 * only counts frames and sums unscaled delta time. Then it derives the window's fps and frame
 * time, rebuilds the shared info string from the enabled components and clears both counters. The
 * average and min/max lines keep running statistics across windows; Reset raises m_ResetValues so
 * the next completed window starts them again from its own sample.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

namespace Allalor.Igloo.StatsConsole
{
	/// <summary>
    /// Stats console module monitoring Fps and frame rate
    /// </summary>
	[DisallowMultipleComponent]
	public class FpsModule : AbstractIglooStatsModule
	{
		private const string FPS_COLUMN_HEADER = "Fps";
		private const string FRAME_TIME_COLUMN_HEADER = "FrameTime (ms)";
		private const string MIN_FPS_COLUMN_HEADER = "MinFps";
		private const string MAX_FPS_COLUMN_HEADER = "MaxFps";
		private const string AVG_FPS_COLUMN_HEADER = "AvgFps";
		private const string AVG_FRAME_TIME_COLUMN_HEADER = "AvgFrameTime (ms)";

		/// <summary>
		/// Each component decides whether its line is shown, logged or skipped; a component that is
		/// neither is not computed, so its statistics stop updating.
		/// </summary>
		public StatsModuleComponent m_Fps;
		public StatsModuleComponent m_AverageFps;
		public StatsModuleComponent m_MinMaxFps;

        [Header("FPS Treshold Settings")]
		public int m_FpsWarningTreshold = 20;
        public Color m_FpsWarningColor = Color.yellow;
        public int m_FpsCriticalTreshold = 10;
        public Color m_FpsCriticalColor = Color.red;
        public Color m_FpsNormalColor = Color.green;

        /// <summary>
        /// Length of each measuring window in seconds of unscaled time, so changes to the time
        /// scale do not stretch or shrink it.
        /// </summary>
        [Range(0.1f, 5.0f)]
        public float m_RefreshTime = 0.5f;

		private float m_FrameTime;

		private float m_AverageFpsTotal;
		private float m_AverageFrameTime;
		private float m_AverageFpsSamples;
		

		private float m_CurrentAverageFps;
		private float m_CurrentAverageFrameTime;
		private float m_LastFramerate;
		private float m_MinFps;
		private float m_MaxFps;
		private float m_FrameCounter;
		private float m_TimeCounter;

		/// <summary>
		/// Starts true so the first completed window seeds the average and min/max from scratch;
		/// cleared after every refresh and raised again only by Reset.
		/// </summary>
		private bool m_ResetValues = true;

		public FpsModule()
		{
			m_ModuleTag = "ISC_FpsModule";
		}

		public override void Init()
		{
			m_AverageFpsTotal = 0.0f;
			m_AverageFpsSamples = 0.0f;
			m_AverageFrameTime = 0.0f;
			m_UpdatedEveryFrames = true;
		}

		public override void UpdateInfoString()
		{
			// While the window is open a frame only adds to the counters, and the previously built
			// text is kept. The frame that closes the window is not counted itself.
			if (m_TimeCounter < m_RefreshTime)
			{
				m_TimeCounter += Time.unscaledDeltaTime;
				m_FrameCounter++;
				return;
			}

			// Example: 30 frames in 0.5 s gives 60 fps and 16.67 ms per frame.
			m_LastFramerate = m_FrameCounter / m_TimeCounter;
			m_FrameTime = m_TimeCounter * 1000.0f / m_FrameCounter;

			// The text is rebuilt from empty on each refresh, so lines of components that were
			// switched off disappear.
			m_InfoStrBuilder.Length = 0;

			if (m_Fps.NeedTocompute())
			{
				ComputeFpsLine();
			}

			if (m_AverageFps.NeedTocompute())
			{
				ComputeAverageFpsLine();
			}

			if (m_MinMaxFps.NeedTocompute())
			{
				ComputeMinMaxLine();
			}

			// Cleared only after every compute method has run, because both running-statistics
			// methods read the flag during this pass.
			m_ResetValues = false;

			m_FrameCounter = 0.0f;
			m_TimeCounter = 0.0f;

		}

		private void ComputeFpsLine()
		{
			if (m_Fps.m_ShowInfo)
			{
				GetFpsLabelColor(m_InfoStrBuilder, (int)m_LastFramerate);

				m_InfoStrBuilder.Append("Fps: ").Append((int)m_LastFramerate).Append(" [").Append(m_FrameTime.ToString("0.00")).Append(" ms]").AppendLine(COLORED_LINE_END);
			}
		}

		private void ComputeMinMaxLine()
		{
			// After a reset the first window's rate becomes both min and max, since it is below
			// float.MaxValue and not below zero.
			if (m_ResetValues)
			{
				m_MinFps = float.MaxValue;
				m_MaxFps = 0.0f;
			}

			m_MinFps = Mathf.Min(m_MinFps, m_LastFramerate);
			m_MaxFps = Mathf.Max(m_MaxFps, m_LastFramerate);

			if (m_MinMaxFps.m_ShowInfo)
			{
				m_InfoStrBuilder.AppendFormat(COLORED_LINE_START, m_FpsNormalColor.ToColorTagExt()).Append("FpsMin: ").Append((int)m_MinFps).Append("  FpsMax: ").Append((int)m_MaxFps).AppendLine(COLORED_LINE_END);
			}
		}

		private void ComputeAverageFpsLine()
		{
			if (m_ResetValues)
			{
				m_AverageFpsSamples = 0.0f;
				m_AverageFpsTotal = 0.0f;
				m_AverageFrameTime = 0.0f;
			}

			// Each completed window is one sample of equal weight, however many frames it held:
			// windows at 60 and 30 fps average to 45.
			m_AverageFpsSamples ++;
			m_AverageFpsTotal += m_LastFramerate;
			m_AverageFrameTime += m_FrameTime;

			m_CurrentAverageFps = m_AverageFpsSamples == 0 ? 0.0f : m_AverageFpsTotal / m_AverageFpsSamples;
			m_CurrentAverageFrameTime = m_AverageFpsSamples == 0 ? 0.0f : m_AverageFrameTime / m_AverageFpsSamples;

			if (m_AverageFps.m_ShowInfo)
			{
				GetFpsLabelColor(m_InfoStrBuilder, (int)m_CurrentAverageFps);

				m_InfoStrBuilder.Append("FpsAvg: ").Append((int)m_CurrentAverageFps).Append(" [").Append(m_CurrentAverageFrameTime.ToString("0.00")).Append(" ms]").AppendLine(COLORED_LINE_END);
			}
		}

		/// <summary>
		/// Writes only the opening color tag; the caller appends the text and the closing tag.
		/// </summary>
		private void GetFpsLabelColor(StringBuilder aStringBuilder, int aFpsValue)
		{
			if (aFpsValue < m_FpsCriticalTreshold)
			{
				aStringBuilder.AppendFormat(COLORED_LINE_START, m_FpsCriticalColor.ToColorTagExt());
			}
            else if (aFpsValue < m_FpsWarningTreshold)
            {
				aStringBuilder.AppendFormat(COLORED_LINE_START, m_FpsWarningColor.ToColorTagExt());
			}
            else
            {
				aStringBuilder.AppendFormat(COLORED_LINE_START, m_FpsNormalColor.ToColorTagExt());
			}
		}
        
		#region implemented abstract members of StatsModule

        /// <summary>
        /// Builds a new dictionary on each call with column headers as keys; values come from the
        /// last completed window and are zero before the first one.
        /// </summary>
        public override Dictionary<string, string> GetLoggedInfo()
        {
			Dictionary<string, string> retVal = new Dictionary<string, string>();

			if (m_Fps.m_LogToFile)
			{
				retVal.Add(FPS_COLUMN_HEADER, ((int)m_LastFramerate).ToString());
				retVal.Add(FRAME_TIME_COLUMN_HEADER, m_FrameTime.ToString("0.00"));
			}

			if (m_MinMaxFps.m_LogToFile)
			{
				retVal.Add(MIN_FPS_COLUMN_HEADER, ((int)m_MinFps).ToString());
				retVal.Add(MAX_FPS_COLUMN_HEADER, ((int)m_MaxFps).ToString());
			}

			if (m_AverageFps.m_LogToFile)
			{
				retVal.Add(AVG_FPS_COLUMN_HEADER, ((int)m_CurrentAverageFps).ToString());
				retVal.Add(AVG_FRAME_TIME_COLUMN_HEADER, m_CurrentAverageFrameTime.ToString("0.00"));
			}

			return retVal;
        }

        public override void Reset()
        {
            // Only raises the flag; the statistics are cleared when the next window completes, so
            // values read before then are still the old ones.
            m_ResetValues = true;
        }

        #endregion
    }
}
