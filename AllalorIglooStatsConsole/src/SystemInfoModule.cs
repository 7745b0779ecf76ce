/*
 * Builds a block of host details (OS, Unity player, CPU, GPU, RAM and screen) as one colored
 * console block. Init marks the module as not updated every frame and builds the text once. Each
 * enabled flag calls a static line builder that appends its line. GetLoggedInfo returns null.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Allalor.Igloo.StatsConsole
{
    [DisallowMultipleComponent]
    public class SystemInfoModule : AbstractIglooStatsModule
    {
        /// <summary>
        /// Each flag adds one line. The fields start as false, so the block is empty until at least
        /// one is set.
        /// </summary>
        public bool m_OsInfo;
        public bool m_UnityPlayerInfo;
        public bool m_CpuInfo;
        public bool m_GpuName;
        public bool m_GpuVersion;
        public bool m_GpuSpec;
        public bool m_RamInfo;
        public bool m_ScreenInfo;

        public Color m_FontColor = Color.green;

        public SystemInfoModule()
        {
            m_ModuleTag = "ISC_SysInfoModule";
        }

        override public void Init()
        {
            // Values are read once here. A later change, such as a window resize, shows only if
            // UpdateInfoString is called again.
            m_UpdatedEveryFrames = false;
            UpdateInfoString();
        }

        public override void UpdateInfoString()
        {
            m_InfoStrBuilder.Length = 0;
            m_InfoStrBuilder.AppendFormat(COLORED_LINE_START, m_FontColor.ToColorTagExt());

            // Length just after the color tag, used to tell whether any flag added text.
            var lInitialLenght = m_InfoStrBuilder.Length;

            if (m_OsInfo)
                ComputeOsLine(m_InfoStrBuilder);

            if (m_UnityPlayerInfo)
                ComputeUnityPlayerLine(m_InfoStrBuilder);

            if (m_CpuInfo)
                ComputeCpuLine(m_InfoStrBuilder);

            if (m_GpuName)
                ComputeGpuNameLine(m_InfoStrBuilder);

            if (m_GpuVersion)
                ComputeGpuVersionLine(m_InfoStrBuilder);

            if (m_GpuSpec)
                ComputeGpuSpecLine(m_InfoStrBuilder);

            if (m_RamInfo)
                ComputeRamLine(m_InfoStrBuilder);

            if (m_ScreenInfo)
                ComputeScreenInfoLine(m_InfoStrBuilder);


            // Text was added: trim one trailing character left by the last line builder's
            // AppendLine, then close the block with its own line end.
            if (lInitialLenght != m_InfoStrBuilder.Length) 
            {
                m_InfoStrBuilder.Remove(m_InfoStrBuilder.Length - 1, 1);
                m_InfoStrBuilder.AppendLine(COLORED_LINE_END);
            }
            else
            {
                // Nothing was added, which includes the case where only RAM is enabled and its
                // size is unknown. The lone color tag is dropped and the module shows nothing.
                m_InfoStrBuilder.Length = 0;
            }
        }

        /// <summary>
        /// The line builders are static and touch only their builder argument, so they can fill any
        /// StringBuilder.
        /// </summary>
        public static void ComputeOsLine(StringBuilder aStrBuilder)
        {
            aStrBuilder.Append("OS: ")
                        .AppendLine(SystemInfo.operatingSystem);
        }

        public static void ComputeUnityPlayerLine(StringBuilder aStrBuilder)
        {
            aStrBuilder.Append("UP: UnityPlayer ")
                        .Append (Application.platform)
                        .Append(" ")
                        .AppendLine(Application.unityVersion);

        }

        public static void ComputeCpuLine(StringBuilder aStrBuilder)
        {
            aStrBuilder.Append("CPU: ").Append(SystemInfo.processorType)
                        .Append(" [").Append(SystemInfo.processorCount)
                        .AppendLine(" cores]");
        }

        public static void ComputeGpuNameLine(StringBuilder aStrBuilder)
        {
            aStrBuilder.Append("GPU: ").AppendLine(SystemInfo.graphicsDeviceName);
                        

        }
        public static void ComputeGpuVersionLine(StringBuilder aStrBuilder)
        {
            aStrBuilder.Append("GPU: ").Append(SystemInfo.graphicsDeviceVersion)
                        .Append(" [").Append(SystemInfo.graphicsDeviceType)
                        .AppendLine("]");
        }
        public static void ComputeGpuSpecLine(StringBuilder aStrBuilder)
        {
            aStrBuilder.Append("GPU: SM: ");
            int sm = SystemInfo.graphicsShaderLevel;
            // Shader level is shown as major.minor from two digits: 45 gives 4.5 and 50 gives 5.0.
            // Values outside 10 to 99 show N/A.
            if (sm >= 10 && sm <= 99)
            {
                aStrBuilder.Append(sm / 10).Append('.').Append(sm % 10);
            }
            else
            {
                aStrBuilder.Append("N/A");
            }

            aStrBuilder.Append(", VRAM: ");

            int vram = SystemInfo.graphicsMemorySize;
            // Zero or negative VRAM shows N/A, which keeps the line's layout.
            if (vram > 0)
            {
                aStrBuilder.Append(vram).Append(" MB");
            }
            else
            {
                aStrBuilder.Append("N/A");
            }
            aStrBuilder.AppendLine();
        }

        public static void ComputeRamLine(StringBuilder aStrBuilder)
        {
            int ram = SystemInfo.systemMemorySize;
            // Unlike the other builders, an unknown size adds no line at all.
            if (ram > 0)
            {
                aStrBuilder.Append("RAM: ").Append(ram).AppendLine(" MB");
            }
        }

        public static void ComputeScreenInfoLine(StringBuilder aStrBuilder)
        {
            Resolution lCurRes = Screen.currentResolution;
            aStrBuilder.Append("SCR: ").Append(lCurRes.width).Append("x").Append(lCurRes.height)
                        .Append("@").Append(lCurRes.refreshRate).Append("Hz")
                        .Append(" [window size: ").Append(Screen.width)
                        .Append("x").Append(Screen.height);

            // The DPI part is added only when Screen.dpi is positive.
            float dpi = Screen.dpi;

            if (dpi > 0) aStrBuilder.Append(", DPI: ").Append(dpi);
            aStrBuilder.AppendLine("]");
        }

        /// <summary>
        /// Returns null rather than an empty dictionary, so callers must allow for that.
        /// </summary>
        public override Dictionary<string, string> GetLoggedInfo()
        {
            return null;
        }
    }
}
