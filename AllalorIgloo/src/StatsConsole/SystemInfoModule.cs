/*
 * Formats device and player facts (operating system, Unity platform and version, CPU, GPU, RAM and
 * screen) into one colored block. Init marks the module as not updated every frame and builds the
 * text once; it is rebuilt only when UpdateInfoString is called again. Each enabled flag appends
 * one line through a public static helper that can also fill any other StringBuilder. The block
 * sits inside a single color tag and is dropped entirely when no line was written.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

namespace Allalor.Igloo.StatsConsole
{
	/// <summary>
    /// Stats console module monitoring Cpu, Gpu and system memory
    /// </summary>
	[DisallowMultipleComponent]
	public class SystemInfoModule : AbstractIglooStatsModule
	{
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

		public override void Init()
		{
			m_UpdatedEveryFrames = false;

			UpdateInfoString();
		}

		public override void UpdateInfoString()
		{
			m_InfoStrBuilder.Length = 0;
			m_InfoStrBuilder.AppendFormat(COLORED_LINE_START, m_FontColor.ToColorTagExt());

			// Length right after the opening tag; if it is unchanged at the end, no helper wrote
			// anything.
			int bufferSize = m_InfoStrBuilder.Length;

            if (m_OsInfo)
			{
				ComputeOsLine(m_InfoStrBuilder);
			}

            if (m_UnityPlayerInfo)
            {
				ComputeUnityPlayerLine(m_InfoStrBuilder);
            }

			if (m_CpuInfo )
			{
				ComputeCpuLine(m_InfoStrBuilder);
			}

            if (m_GpuName)
            {
				ComputeGpuNameLine(m_InfoStrBuilder);
            }

			if (m_GpuVersion)
			{
				ComputeGpuVersionLine(m_InfoStrBuilder);
			}

            if (m_GpuSpec)
            {
				ComputeGpuSpecLine(m_InfoStrBuilder);
            }

            if (m_RamInfo)
            {
				ComputeRamLine(m_InfoStrBuilder);
            }

            if (m_ScreenInfo)
            {
				ComputeScreenInfoLine(m_InfoStrBuilder);
            }

			// The last character written by the final helper's AppendLine is dropped before the
			// closing tag is appended.
			if (bufferSize != m_InfoStrBuilder.Length)
			{
				m_InfoStrBuilder.Remove(m_InfoStrBuilder.Length - 1, 1);
				m_InfoStrBuilder.AppendLine(COLORED_LINE_END);
			}
			else
			{
				// Also reached when the RAM line is the only one enabled and the system reports no
				// size, since that helper then writes nothing; the opening tag is discarded as
				// well.
				m_InfoStrBuilder.Length = 0;
			}
		}

		public static void ComputeOsLine(StringBuilder aStrBuilder)
		{
			aStrBuilder.Append("OS: ").AppendLine(SystemInfo.operatingSystem);
		}

		public static void ComputeUnityPlayerLine(StringBuilder aStrBuilder)
		{
			aStrBuilder.Append("UP: UnityPlayer ").Append(Application.platform).Append(' ').AppendLine(Application.unityVersion);
		}

        public static void ComputeCpuLine(StringBuilder aStrBuilder)
        {
			aStrBuilder.Append("CPU: ").Append(SystemInfo.processorType).Append(" [").Append(SystemInfo.processorCount).AppendLine(" cores]");
        }

        public static void ComputeGpuNameLine(StringBuilder aStrBuilder)
        {
			aStrBuilder.Append("GPU: ").AppendLine(SystemInfo.graphicsDeviceName);
        }

        public static void ComputeGpuVersionLine(StringBuilder aStrBuilder)
        {
            aStrBuilder.Append("GPU: ").Append(SystemInfo.graphicsDeviceVersion).Append(" [").Append(SystemInfo.graphicsDeviceType).AppendLine("]");
        }

        public static void ComputeGpuSpecLine(StringBuilder aStrBuilder)
        {
            aStrBuilder.Append("GPU: SM: ");
			int shaderModel = SystemInfo.graphicsShaderLevel;
            // The level is split into its tens and units digits, so 45 prints as 4.5; values
            // outside 10 to 99 print N/A.
            if (shaderModel >= 10 && shaderModel <= 99)
            {
                aStrBuilder.Append(shaderModel/10).Append('.').Append(shaderModel%10);
            }
            else
            {
				aStrBuilder.Append("N/A");
            }

			aStrBuilder.Append(", VRAM: ");
			int gpuMemory = SystemInfo.graphicsMemorySize;
			// A size that is not positive prints N/A rather than a number.
			if (gpuMemory > 0)
            {
				aStrBuilder.Append(gpuMemory).Append(" MB");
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
            // Unlike the GPU line, an unknown size leaves out the whole RAM line.
            if (ram > 0)
			{
				aStrBuilder.Append("RAM: ").Append(ram).AppendLine(" MB");
			}
        }

        public static void ComputeScreenInfoLine(StringBuilder aStrBuilder)
        {
            Resolution currentResolution = Screen.currentResolution;
            aStrBuilder.Append("SCR: ").Append(currentResolution.width).Append("x").Append(currentResolution.height).Append("@").Append(currentResolution.refreshRate).Append("Hz [window size: ").Append(Screen.width).Append("x").Append(Screen.height);
            float dpi = Screen.dpi;
            // DPI is appended only when positive; otherwise that part is omitted.
            if (dpi>0)
			{
				aStrBuilder.Append(", DPI: ").Append(dpi);
			}
			aStrBuilder.AppendLine("]");
        }

		#region implemented abstract members of StatsModule

		public override Dictionary<string, string> GetLoggedInfo()
		{
            // Returns null rather than an empty dictionary, so callers must expect null from this
            // module.
            return null;
        }

        #endregion

    }
}
