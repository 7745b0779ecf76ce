/*
 * Samples memory figures from Unity's profiler and the managed heap every m_RefreshTime seconds
 * and formats them as colored lines and loggable columns. Between refreshes UpdateInfoString only
 * accumulates unscaled time. On a refresh it clears the shared info string and calls the enabled
 * line builders in a fixed order. The order matters: the allocated-memory line stores m_MemAlloc,
 * which the min/max and average lines then reuse, so those two only track fresh numbers while the
 * allocated-memory component is shown or logged. All figures are whole mebibytes, truncated by
 * integer division.
 */
using UnityEngine;
using UnityEngine.Profiling;
using System.Collections.Generic;
using System.Text;
using System;

namespace Allalor.Igloo.StatsConsole
{
	/// <summary>
    /// Stats console module monitoring Memory utilization
    /// </summary>
	[DisallowMultipleComponent]
	public class MemoryStatsModule : AbstractIglooStatsModule
	{
		private const string MEM_ALLOC_COLUMN_HEADER = "MemAlloc (mb)";
		private const string AVG_MEM_COLUMN_HEADER = "AvgMem";
		private const string MEM_TOTAL_COLUMN_HEADER = "MemTotal (mb)";
		private const string MONO_ALLOC_COLUMN_HEADER = "MonoAlloc (mb)";
		private const string MEM_MIN_COLUMN_HEADER = "MemMin (mb)";
		private const string MEM_MAX_COLUMN_HEADER = "MemMax (mb)";

        public StatsModuleComponent m_MemoryAlloc;
        public StatsModuleComponent m_MemoryTotal;
        public StatsModuleComponent m_MonoMemoryAlloc;
        public StatsModuleComponent m_MemoryMinMax;
        public StatsModuleComponent m_AverageMemory;

        [Header("Mem Treshold Settings")]
		public uint m_MemWarningTreshold = 250;
        public Color m_MemWarningColor = Color.yellow;
        public uint m_MemCriticalTreshold = 400;
        public Color m_MemCriticalColor = Color.red;
        public Color m_MemNormalColor = Color.green;

        [Range(0.1f, 5.0f)]
        public float m_RefreshTime = 0.5f;

        /// <summary>
        /// Integer division by this drops the remainder, so 1,572,864 bytes shows as 1 mb.
        /// </summary>
        private const int BYTES_PER_MEBIBYTE = 1048576;

		// Memory
		private long m_AverageMemAllocTotal;
		private long m_AverageMemAlloc;
		private long m_AverageMemAllocSamples;
		private long m_MemAlloc;
		private long m_MemTotal;
		private long m_MonoAlloc;
		private int m_MaxAlloc;
		private int m_MinAlloc;
		private float m_TimeCounter;

		/// <summary>
		/// True at start and after Reset; tells the min/max and average methods to start over on
		/// the next refresh.
		/// </summary>
		private bool m_ResetValues = true;

		public MemoryStatsModule()
		{
			m_ModuleTag = "ISC_MemoryModule";
		}

		public override void Init()
		{
			m_AverageMemAlloc = 0;
			m_UpdatedEveryFrames = true;
		}

		public override void UpdateInfoString()
		{
			// No frames are counted here: memory is read once per refresh, and the text built last
			// time stays until then.
			if (m_TimeCounter < m_RefreshTime)
			{
				m_TimeCounter += Time.unscaledDeltaTime;
				return;
			}

			m_InfoStrBuilder.Length = 0;

			if (m_MemoryAlloc.NeedTocompute())
			{
				ComputeMemAllocLine();
			}

			if (m_MemoryTotal.NeedTocompute())
			{
				ComputeMemTotalLine();
			}

			if (m_MonoMemoryAlloc.NeedTocompute())
			{
				ComputeMonoAllocLine();
			}

			if (m_MemoryMinMax.NeedTocompute())
			{
				ComputeMinMaxLine();
			}

			if (m_AverageMemory.NeedTocompute())
			{
				ComputeAverageMemLine();
			}

			// Cleared after all line builders have run so each of them sees the same reset state
			// in this pass.
			m_ResetValues = false;
			m_TimeCounter = 0.0f;

		}

		private void ComputeMemAllocLine()
		{
			// Reads the allocated bytes from Unity's profiler; the truncated value is also the
			// input for the min/max and average lines later in this pass.
			m_MemAlloc = Profiler.GetTotalAllocatedMemoryLong() / BYTES_PER_MEBIBYTE;

			if (m_MemoryAlloc.m_ShowInfo)
			{
				GetMemoryLabelColor(m_InfoStrBuilder, m_MemAlloc);

				m_InfoStrBuilder.Append("MemAlloc : ").Append(m_MemAlloc).Append(" mb").AppendLine(COLORED_LINE_END);
			}
		}

		private void ComputeMemTotalLine()
		{
			// Reserved memory as reported by the profiler, in whole mebibytes; this line always
			// uses the normal color.
			m_MemTotal = Profiler.GetTotalReservedMemoryLong() / BYTES_PER_MEBIBYTE;

			if (m_MemoryTotal.m_ShowInfo)
			{
				m_InfoStrBuilder.AppendFormat(COLORED_LINE_START, m_MemNormalColor.ToColorTagExt());
				m_InfoStrBuilder.Append("MemTotal: ").Append(m_MemTotal).Append(" mb").AppendLine(COLORED_LINE_END);
			}
		}

		private void ComputeMonoAllocLine()
		{
			// Passing false returns the managed heap size without forcing a garbage collection
			// first.
			m_MonoAlloc = GC.GetTotalMemory(false) / BYTES_PER_MEBIBYTE;

			if (m_MonoMemoryAlloc.m_ShowInfo)
			{
				m_InfoStrBuilder.AppendFormat(COLORED_LINE_START, m_MemNormalColor.ToColorTagExt());
				m_InfoStrBuilder.Append("MonoAlloc: ").Append(m_MonoAlloc).Append(" mb").AppendLine(COLORED_LINE_END);
			}
		}

		private void ComputeMinMaxLine()
		{
			if (m_ResetValues)
			{
				// Starting at int.MaxValue lets the first sample become the minimum; the long
				// value is cast to int for the int overloads of Mathf.Min and Mathf.Max.
				m_MinAlloc = int.MaxValue;
				m_MaxAlloc = 0;
			}

			m_MinAlloc = Mathf.Min(m_MinAlloc, (int)m_MemAlloc);
			m_MaxAlloc = Mathf.Max(m_MaxAlloc, (int)m_MemAlloc);

			if (m_MemoryMinMax.m_ShowInfo)
			{
				m_InfoStrBuilder.AppendFormat(COLORED_LINE_START, m_MemNormalColor.ToColorTagExt());
				m_InfoStrBuilder.Append("MemMin: ").Append(m_MinAlloc).Append("  MemMax: ").Append(m_MaxAlloc).AppendLine(COLORED_LINE_END);
			}
		}

		private void ComputeAverageMemLine()
		{
			if (m_ResetValues)
			{
				m_AverageMemAllocTotal = 0;
				m_AverageMemAllocSamples = 0;
				m_AverageMemAlloc = 0;
			}

			// Each refresh counts as one sample and the mean is an integer division, so samples of
			// 100 and 101 mb average to 100.
			m_AverageMemAllocSamples++;
			m_AverageMemAllocTotal += m_MemAlloc;
			m_AverageMemAlloc = m_AverageMemAllocSamples == 0 ? 0 : (m_AverageMemAllocTotal / m_AverageMemAllocSamples);

			if (m_AverageMemory.m_ShowInfo)
			{
				m_InfoStrBuilder.AppendFormat(COLORED_LINE_START, m_MemNormalColor.ToColorTagExt());
				m_InfoStrBuilder.Append("MemAvg: ").Append(m_AverageMemAlloc).AppendLine(COLORED_LINE_END);
			}
		}

		private void GetMemoryLabelColor(StringBuilder aStringBuilder, long aMemValue)
		{
			// Only the opening tag is written here, chosen from the critical threshold first and
			// then the warning threshold.
			if (aMemValue > m_MemCriticalTreshold)
			{
				aStringBuilder.AppendFormat(COLORED_LINE_START, m_MemCriticalColor.ToColorTagExt());
			}
            else if (aMemValue > m_MemWarningTreshold)
            {
				aStringBuilder.AppendFormat(COLORED_LINE_START, m_MemWarningColor.ToColorTagExt());
			}
            else
            {
				aStringBuilder.AppendFormat(COLORED_LINE_START, m_MemNormalColor.ToColorTagExt());
			}
		}
        
		#region implemented abstract members of StatsModule

        public override Dictionary<string, string> GetLoggedInfo()
        {
			// A line is included only when its log switch is on, whether or not it is shown.
			// Values are those of the last refresh and zero before the first.
			Dictionary<string, string> retVal = new Dictionary<string, string>();

			if (m_MemoryAlloc.m_LogToFile)
			{
				retVal.Add(MEM_ALLOC_COLUMN_HEADER, m_MemAlloc.ToString());
			}

			if (m_AverageMemory.m_LogToFile)
			{
				retVal.Add(AVG_MEM_COLUMN_HEADER, m_AverageMemAlloc.ToString());
			}

			if (m_MemoryTotal.m_LogToFile)
			{
				retVal.Add(MEM_TOTAL_COLUMN_HEADER, m_MemTotal.ToString());
			}

			if (m_MonoMemoryAlloc.m_LogToFile)
			{
				retVal.Add(MONO_ALLOC_COLUMN_HEADER, m_MonoAlloc.ToString());
			}

			if (m_MemoryMinMax.m_LogToFile)
			{
				retVal.Add(MEM_MIN_COLUMN_HEADER, m_MinAlloc.ToString());
				retVal.Add(MEM_MAX_COLUMN_HEADER, m_MaxAlloc.ToString());
			}

			return retVal;
        }

        public override void Reset()
        {
            m_ResetValues = true;
        }

        #endregion
    }

    /// <summary>
    /// Serializable so its two switches can be edited for each line of a module in Unity's
    /// inspector.
    /// </summary>
    [Serializable]
    public class StatsModuleComponent
    {
        [Tooltip("Wether this info needs to be logged in a file while taking a snapshot")]
        public bool m_LogToFile;
        
        [Tooltip("Whether this info needs to be displayed by the stats console UI")]
        public bool m_ShowInfo = true;

		/// <summary>
		/// A line must be computed when it is displayed or logged; logged values stay current only
		/// because of this.
		/// </summary>
		public bool NeedTocompute()
        {
            return (m_ShowInfo || m_LogToFile);
        }
    }
}
