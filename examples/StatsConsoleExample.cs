using System;
using System.IO;
using System.Linq;
using Allalor.Igloo.StatsConsole;
using UnityEngine;
using UnityEngine.UI;

namespace Examples
{
    /// <summary>
    /// The stats console as a first scene holds it (FPS, memory, system info and a custom
    /// string module on the console's GameObject, the CSV log file on), run for some frames; prints
    /// the overlay text and the CSV report.
    /// </summary>
    public static class StatsConsoleExample
    {
        public static void Run(string[] args)
        {
            EngineLoop.Reset();
            string dataPath = Path.Combine(Path.GetTempPath(), "AllalorExamples", "StatsConsole");
            if (Directory.Exists(dataPath)) { Directory.Delete(dataPath, true); }
            Application.SetPersistentDataPath(dataPath);

            IglooStatsConsole console = Build();
            EngineLoop.Run(90, 1f / 60f);
            console.TakeSnapShot("Level1", true);
            EngineLoop.Run(30, 1f / 20f);
            console.TakeSnapShot("Level2");

            Text label = console.GetComponentsInChildren<Text>(true).First(t => t.name == "MainLabel");
            Console.WriteLine("--- console overlay ---");
            Console.WriteLine(label.text);
            string csv = Path.Combine(Application.persistentDataPath + console.m_DefaultConfig.m_LogFilePath, "StatsConsoleReport.csv");
            // Destroying the console (as leaving the game does) closes its log file.
            UnityEngine.Object.DestroyImmediate(console.gameObject);
            Console.WriteLine("--- " + csv + " ---");
            Console.WriteLine(File.ReadAllText(csv));
        }

        /// <summary>The console's GameObject with its modules, configured as a scene would.</summary>
        public static IglooStatsConsole Build()
        {
            GameObject go = new GameObject("IglooStatsConsole");
            go.SetActive(false);
            IglooStatsConsole console = go.AddComponent<IglooStatsConsole>();
            console.m_DefaultConfig.m_UseLogFile = true;

            FpsModule fps = go.AddComponent<FpsModule>();
            fps.m_Fps.m_LogToFile = true;
            fps.m_AverageFps.m_LogToFile = true;
            fps.m_MinMaxFps.m_LogToFile = true;

            MemoryStatsModule memory = go.AddComponent<MemoryStatsModule>();
            memory.m_MemoryAlloc.m_LogToFile = true;

            SystemInfoModule system = go.AddComponent<SystemInfoModule>();
            system.m_OsInfo = system.m_CpuInfo = system.m_RamInfo = system.m_ScreenInfo = true;

            CustomStringModule build = go.AddComponent<CustomStringModule>();
            build.m_CustomStringParam.m_ModuleTag = "Build";
            build.m_CustomStringParam.m_CustomString = Application.version;
            build.m_CustomStringParam.m_LogViewSettings.m_LogToFile = true;

            go.SetActive(true);
            return console;
        }
    }
}
