/*
 * Samples memory use once per refresh period of unscaled time and builds colored console lines for
 * allocated memory, reserved memory, managed heap, min/max and average, all in whole mebibytes.
 * UpdateInfoString clears the builder and calls, in that order, each line builder whose component
 * is shown or logged. The min/max and average steps read m_MemAlloc as last set by the
 * allocated-memory step rather than sampling it themselves. Init must run before the first update,
 * and GetLoggedInfo returns the values left by the last period.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Allalor.Igloo.StatsConsole
{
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

        [RangeAttribute(0.1f, 5.0f)]
        public float m_RefreshTime = 0.5f;

        /// <summary>
        /// Allocated memory above m_MemCriticalTreshold mebibytes gets the critical color, and
        /// above m_MemWarningTreshold the warning color. With the defaults, 401 is critical, 400 is
        /// warning and 250 is normal.
        /// </summary>
        [Header("Mem Treshold Settings")]
        public uint m_MemWarningTreshold = 250;
        public Color m_MemWarningColor = Color.yellow;
        public uint m_MemCriticalTreshold = 400;
        public Color m_MemCriticalColor = Color.red;
        public Color m_MemNormalColor = Color.green;

        /// <summary>
        /// Equals 2^20 bytes. Integer division by it truncates, so 300.9 MiB reads as 300.
        /// </summary>
        private const int BYTES_PER_MEBIBYTE = 1048576;

        /// <summary>
        /// Sum of allocated-memory samples in MiB and the count of periods sampled, both cleared by
        /// Reset.
        /// </summary>
        private long m_AverageMemAllocTotal;
        private long m_AverageMemAlloc;
        private long m_AverageMemAllocSamples;

        private uint m_MemAlloc;
        private uint m_MemTotal;
        private long m_MonoAlloc;

        /// <summary>
        /// Range of m_MemAlloc over the periods sampled since Reset, in MiB as int.
        /// </summary>
        private int m_MaxAlloc;
        private int m_MinAlloc;

        private float m_TimeCounter;

        public MemoryStatsModule()
        {
            m_ModuleTag = "ISC_MemoryModule";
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
            // Unlike FpsModule, no frames are counted; the period only sets how often memory is
            // sampled.
            if (m_TimeCounter < m_RefreshTime)
            {
                m_TimeCounter += Time.unscaledDeltaTime;
                return;
            }

            m_InfoStrBuilder.Length = 0;

            //----------------- Mem alloc line -----------------------------------
            if (m_MemoryAlloc.NeedTocompute())
                ComputeMemAllocLine();

            //----------------- Mem Total line ------------------------------
            if (m_MemoryTotal.NeedTocompute())
                ComputeMemTotalLine();

            //----------------- Mono alloc line -------------------------------
            if (m_MonoMemoryAlloc.NeedTocompute())
                ComputeMonoAllocLine();

            //----------------- MinMax mem alloc -------------------------------
            if (m_MemoryMinMax.NeedTocompute())
                ComputeMinMaxLine();

            //----------------- Average Mem Alloc ------------------------------
            if (m_AverageMemory.NeedTocompute())
                ComputeAverageMemLine();

            //----------------- Finish time ------------------------------------
            m_TimeCounter = 0.0f;
        }

        private void ComputeMemAllocLine()
        {
            // Allocated memory as the Unity profiler reports it, converted to MiB. It alone drives
            // the color of this line.
            m_MemAlloc = Profiler.GetTotalAllocatedMemory() / BYTES_PER_MEBIBYTE;
            if (m_MemoryAlloc.m_ShowInfo)
            {
                GetMemoryLabelColor(m_InfoStrBuilder, m_MemAlloc);
                m_InfoStrBuilder.Append("MemAlloc : ").Append(m_MemAlloc).Append(" mb").AppendLine(COLORED_LINE_END);
            }
        }

        private void ComputeMemTotalLine()
        {
            // Reserved memory is drawn in the normal color; only the allocated line is compared
            // with the thresholds.
            m_MemTotal = Profiler.GetTotalReservedMemory() / BYTES_PER_MEBIBYTE;
            if (m_MemoryTotal.m_ShowInfo)
            {
                m_InfoStrBuilder.AppendFormat(COLORED_LINE_START, m_MemNormalColor.ToColorTagExt());
                m_InfoStrBuilder.Append("MemTotal: ").Append(m_MemTotal).Append(" mb").AppendLine(COLORED_LINE_END);
            }
        }

        private void ComputeMonoAllocLine()
        {
            // Passing false reads the managed heap size without forcing a garbage collection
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
            // Casting to int lets Mathf.Min and Mathf.Max use their int overloads against the
            // Int32.MaxValue and 0 seeds from Reset.
            m_MinAlloc = Mathf.Min(m_MinAlloc, (int)m_MemAlloc);
            m_MaxAlloc = Mathf.Max(m_MaxAlloc, (int)m_MemAlloc);

            if (m_MemoryMinMax.m_ShowInfo)
            {
                m_InfoStrBuilder.AppendFormat(COLORED_LINE_START, m_MemNormalColor.ToColorTagExt());
                m_InfoStrBuilder.Append("MemMin: ")
                    .Append(m_MinAlloc)
                    .Append("  MemMax: ")
                    .Append(m_MaxAlloc)
                    .AppendLine(COLORED_LINE_END);
            }
        }

        private void ComputeAverageMemLine()
        {
            m_AverageMemAllocSamples++;
            m_AverageMemAllocTotal += m_MemAlloc;
            // Integer mean that truncates: samples of 100, 101 and 100 total 301 and give 100.
            m_AverageMemAlloc = (m_AverageMemAllocSamples == 0) ? 0 : (m_AverageMemAllocTotal / m_AverageMemAllocSamples);

            if (m_AverageMemory.m_ShowInfo)
            {
                m_InfoStrBuilder.AppendFormat(COLORED_LINE_START, m_MemNormalColor.ToColorTagExt());
                m_InfoStrBuilder.Append("MemAvg: ")
                    .Append(m_AverageMemAlloc)
                    .AppendLine(COLORED_LINE_END);
            }
        }

        private void GetMemoryLabelColor(StringBuilder aStringBuilder, uint aMemValue)
        {
            // The comparison is strictly greater than, so a value equal to a threshold stays in
            // the lower band.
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

        /// <summary>
        /// Column keys are fixed header names carrying units, and only enabled components add them.
        /// Values are those of the last completed period.
        /// </summary>
        public override Dictionary<string, string> GetLoggedInfo()
        {
            var lLogDic = new Dictionary<string, string>();
            if(m_MemoryAlloc.m_LogToFile)
            {
                lLogDic.Add(MEM_ALLOC_COLUMN_HEADER, m_MemAlloc.ToString());
            }

            if(m_AverageMemory.m_LogToFile)
            {
                lLogDic.Add(AVG_MEM_COLUMN_HEADER, m_AverageMemAlloc.ToString());
            }

            if(m_MemoryTotal.m_LogToFile)
            {
                lLogDic.Add(MEM_TOTAL_COLUMN_HEADER, m_MemTotal.ToString());
            }

            if(m_MonoMemoryAlloc.m_LogToFile)
            {
                lLogDic.Add(MONO_ALLOC_COLUMN_HEADER, m_MonoAlloc.ToString());
            }

            if(m_MemoryMinMax.m_LogToFile)
            {
                lLogDic.Add(MEM_MIN_COLUMN_HEADER, m_MinAlloc.ToString());
                lLogDic.Add(MEM_MAX_COLUMN_HEADER, m_MaxAlloc.ToString());
            }

            return lLogDic;
        }

        /// <summary>
        /// Clears only the average and range history; the latest readings and the period timer are
        /// kept.
        /// </summary>
        public override void Reset()
        {
            m_AverageMemAllocSamples = 0L;
            m_AverageMemAllocTotal = 0L;
            m_AverageMemAlloc = 0L;
            m_MinAlloc = Int32.MaxValue;
            m_MaxAlloc = 0;
        }
    }
}
