/*
 * Measures the frame rate over refresh periods of unscaled time and turns it into up to three
 * colored console lines: current, running average and min/max. UpdateInfoString counts frames
 * until m_RefreshTime has passed and derives m_LastFramerate and m_FrameTime once. It then calls
 * the line builders in display order; each reads those two fields, and some add to running totals.
 * Init must run before the first update, and GetLoggedInfo reports whatever the last completed
 * period left in the fields.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Allalor.Igloo.StatsConsole
{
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
        /// Each component enables one stat. If it is neither shown nor logged, its builder is
        /// skipped, so the average and min/max only accumulate while enabled.
        /// </summary>
        public StatsModuleComponent m_Fps;
        public StatsModuleComponent m_AverageFps;
        public StatsModuleComponent m_MinMaxFps;

        [RangeAttribute(0.1f, 5.0f)]
        public float m_RefreshTime = 0.5f;


        /// <summary>
        /// Fps below m_FpsCriticalTreshold gets the critical color, and fps below
        /// m_FpsWarningTreshold gets the warning color. Critical is tested first, so it must stay
        /// below the warning value to leave a warning band.
        /// </summary>
        [Header("FPS Treshold Settings")]
        public int m_FpsWarningTreshold = 20;
        public Color m_FpsWarningColor = Color.yellow;
        public int m_FpsCriticalTreshold = 10;
        public Color m_FpsCriticalColor = Color.red;
        public Color m_FpsNormalColor = Color.green;

        private float m_FrameTime;
        private float m_AverageFpsTotal;
        private float m_AverageFrameTime;
        /// <summary>
        /// Counts refresh periods averaged since the last Reset, not frames. It is kept as a float
        /// like the totals it divides.
        /// </summary>
        private float m_AverageFpsSamples;
        private float m_CurrentAverageFps;
        private float m_CurrentAverageFrameTime;

        private float m_LastFramerate;

        private float m_MinFps;
        private float m_MaxFps;


        /// <summary>
        /// Frames counted in the current period. The call that closes a period adds neither time
        /// nor a frame.
        /// </summary>
        private float m_FrameCounter;
        private float m_TimeCounter;

        public FpsModule()
        {
            m_ModuleTag = "ISC_FpsModule";
        }

        /// <summary>
        /// Seeds min and max through Reset so the first sample replaces both.
        /// </summary>
        override public void Init()
        {
            Reset();

            m_UpdatedEveryFrames = true;
        }

        public override void UpdateInfoString()
        {
            // While the period is open, only time and frames accumulate, and the previous lines
            // stay in the builder.
            if (m_TimeCounter < m_RefreshTime)
            {
                m_TimeCounter += Time.unscaledDeltaTime;
                m_FrameCounter++;
                return;
            }

            // Computed before the lines because all three of them read this rate and the mean
            // milliseconds per frame over the period (e.g. 0.5 s over 30 frames gives 16.67 ms).
            m_LastFramerate = m_FrameCounter / m_TimeCounter;
            m_FrameTime = m_TimeCounter * 1000.0f / m_FrameCounter;

            // Clearing here means any line whose component is off simply disappears from the
            // output.
            m_InfoStrBuilder.Length = 0;
            //----------------- Fps Line -----------------------------------
            if (m_Fps.NeedTocompute())
                ComputeFpsLine();

            //----------------- AverageFps Line ------------------------------
            if (m_AverageFps.NeedTocompute())
                ComputeAverageFpsLine();

            //----------------- MinMax Fps Line -------------------------------
            if (m_MinMaxFps.NeedTocompute())
                ComputeMinMaxLine();

            //----------------- Finish time ------------------------------------
            m_FrameCounter = 0.0f;
            m_TimeCounter = 0.0f;
        }

        private void ComputeFpsLine()
        {
            if (m_Fps.m_ShowInfo)
            {
                // The cast truncates, so 59.6 fps is shown and colored as 59.
                GetFpsLabelColor(m_InfoStrBuilder, (int)m_LastFramerate);
                m_InfoStrBuilder.Append("Fps: ")
                                        .Append((int)m_LastFramerate)
                                        .Append(" [").Append(m_FrameTime.ToString("0.00"))
                                        .Append(" ms]")
                                        .AppendLine(COLORED_LINE_END);
            }
        }

        private void ComputeMinMaxLine()
        {
            // Compares period rates, not single frames, so one slow frame inside a period lowers
            // the minimum only through that period's average.
            m_MinFps = Mathf.Min(m_MinFps, m_LastFramerate);
            m_MaxFps = Mathf.Max(m_MaxFps, m_LastFramerate);

            if (m_MinMaxFps.m_ShowInfo)
            {
                m_InfoStrBuilder.AppendFormat(COLORED_LINE_START, m_FpsNormalColor.ToColorTagExt());
                m_InfoStrBuilder.Append("FpsMin: ")
                                .Append((int)m_MinFps)
                                .Append("  FpsMax: ")
                                .Append((int)m_MaxFps)
                                .AppendLine(COLORED_LINE_END);
            }

        }

        private void ComputeAverageFpsLine()
        {
            m_AverageFpsSamples++;

            m_AverageFpsTotal += m_LastFramerate;
            m_AverageFrameTime += m_FrameTime;
            // Arithmetic mean of the period rates: periods at 60, 50 and 40 fps give 150 / 3 = 50.
            // The frame time average is kept the same way.
            m_CurrentAverageFps = (m_AverageFpsSamples == 0) ? 0.0f : (m_AverageFpsTotal / m_AverageFpsSamples);

            m_CurrentAverageFrameTime = (m_AverageFpsSamples == 0) ? 0.0f : (m_AverageFrameTime / m_AverageFpsSamples);

            if (m_AverageFps.m_ShowInfo)
            {
                GetFpsLabelColor(m_InfoStrBuilder, (int)m_CurrentAverageFps);
                m_InfoStrBuilder.Append("FpsAvg: ")
                                .Append((int)m_CurrentAverageFps)
                                .Append(" [").Append(m_CurrentAverageFrameTime.ToString("0.00"))
                                .Append(" ms]")
                                .AppendLine(COLORED_LINE_END);
            }

        }

        private void GetFpsLabelColor(StringBuilder aStringBuilder, int aFpsValue)
        {
            // With the defaults 10 and 20, 9 fps is critical, 15 is warning, and 20 and up is
            // normal.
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

        /// <summary>
        /// Only enabled components add their columns, so the number of entries varies with the
        /// m_LogToFile flags. The values come from the last completed period.
        /// </summary>
        public override Dictionary<string, string> GetLoggedInfo()
        {
            var lLogDic = new Dictionary<string, string>();
            if(m_Fps.m_LogToFile)
            {
                lLogDic.Add(FPS_COLUMN_HEADER, ((int)m_LastFramerate).ToString());
                lLogDic.Add(FRAME_TIME_COLUMN_HEADER, m_FrameTime.ToString("0.00"));
            }

            if(m_MinMaxFps.m_LogToFile)
            {
                lLogDic.Add(MIN_FPS_COLUMN_HEADER, ((int)m_MinFps).ToString());
                lLogDic.Add(MAX_FPS_COLUMN_HEADER, ((int)m_MaxFps).ToString());
            }

            if(m_AverageFps.m_LogToFile)
            {
                lLogDic.Add(AVG_FPS_COLUMN_HEADER, ((int)m_CurrentAverageFps).ToString());
                lLogDic.Add(AVG_FRAME_TIME_COLUMN_HEADER, m_CurrentAverageFrameTime.ToString("0.00"));
            }

            return lLogDic;
        }

        /// <summary>
        /// Clears the average and min/max history but leaves the current rate and the period
        /// counters, so the next refresh still reports a full period.
        /// </summary>
        public override void Reset()
        {
            m_AverageFpsSamples = 0.0f;
            m_AverageFpsTotal = 0.0f;
            m_AverageFrameTime = 0.0f;
            m_MinFps = float.MaxValue;
            m_MaxFps = 0.0f;
        }
    }
}
