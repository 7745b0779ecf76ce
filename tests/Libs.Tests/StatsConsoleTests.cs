/*
 * Drives the stats console end to end. Build assembles one GameObject with the console and its
 * fps, memory, system-info and custom-string modules, all set to log to file, and only then
 * activates it. Each test then steps the engine loop and reads the rendered MainLabel text or the
 * CSV report under the persistent data path. The checks cover label contents and CSV columns, the
 * frame-rate colour thresholds, trimming of old sessions in the report, and removal of the console
 * in non-debug builds.
 */
using System.IO;
using System.Linq;
using Allalor.Igloo.StatsConsole;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Libs.Tests
{
    public class StatsConsoleTests
    {
        static IglooStatsConsole Build(int maxSessions = 10)
        {
            GameObject go = new GameObject("IglooStatsConsole");
            // The object stays inactive while components are added, so their Unity activation
            // callbacks run only at SetActive(true), after every field below is set; with an
            // active object the console could start with its defaults.
            go.SetActive(false);
            IglooStatsConsole console = go.AddComponent<IglooStatsConsole>();
            console.m_DefaultConfig.m_UseLogFile = true;
            // Caps how many snapshot sessions the CSV keeps; ReportKeepsOnlyTheLastSessions passes
            // 2.
            console.m_DefaultConfig.m_MaxLogSessionRecorded = maxSessions;
            FpsModule fps = go.AddComponent<FpsModule>();
            fps.m_Fps.m_LogToFile = true;
            fps.m_MinMaxFps.m_LogToFile = true;
            go.AddComponent<MemoryStatsModule>();
            SystemInfoModule system = go.AddComponent<SystemInfoModule>();
            system.m_OsInfo = true;
            CustomStringModule build = go.AddComponent<CustomStringModule>();
            // With tag "Build" and string "1.2.3" this module shows "Build : 1.2.3" in the label
            // and adds a "Build" column to the CSV.
            build.m_CustomStringParam.m_ModuleTag = "Build";
            build.m_CustomStringParam.m_CustomString = "1.2.3";
            build.m_CustomStringParam.m_LogViewSettings.m_LogToFile = true;
            go.SetActive(true);
            return console;
        }

        static string Label(IglooStatsConsole console)
        {
            // The true argument includes inactive children, so a hidden label is still found;
            // First throws if no Text is named MainLabel.
            return console.GetComponentsInChildren<Text>(true).First(t => t.name == "MainLabel").text;
        }

        static string CsvPath(IglooStatsConsole console)
        {
            // The configured folder is appended to persistentDataPath by plain concatenation, not
            // Path.Combine, so it has to carry its own leading separator;
            // ReportKeepsOnlyTheLastSessions assumes the default is "/StatsConsoleLogFiles".
            return Path.Combine(Application.persistentDataPath + console.m_DefaultConfig.m_LogFilePath, "StatsConsoleReport.csv");
        }

        [Fact]
        public void ConsoleShowsEveryModuleAndWritesTheCsvReport()
        {
            Engine.Fresh();
            IglooStatsConsole console = Build();
            // 64 frames of 1/64 s give 64 fps and a frame time of 1000 / 64 = 15.625 ms, rendered
            // as 15.63.
            EngineLoop.Run(64, 1f / 64f);
            console.TakeSnapShot("Level1", true);
            string label = Label(console);
            string csv = CsvPath(console);
            // The label and the path are read before the GameObject is destroyed, because the
            // components can't be queried afterwards.
            Object.DestroyImmediate(console.gameObject);

            Assert.Contains("Fps: 64 [15.63 ms]", label);
            Assert.Contains("FpsMin: 64  FpsMax: 64", label);
            Assert.Contains("MemAlloc", label);
            Assert.Contains("OS: ", label);
            Assert.Contains("Build : 1.2.3", label);
            // Blank lines are dropped. The first line is the OS header, the last two are the
            // column header and the Level1 row, and ";True;" there is the StatsReset column,
            // matching the true passed to TakeSnapShot.
            string[] lines = File.ReadAllLines(csv).Where(l => l.Length > 0).ToArray();
            Assert.StartsWith("OS: ", lines[0]);
            Assert.Equal("TAG;realtimeSinceStartup;StatsReset;Fps;FrameTime (ms);MinFps;MaxFps;Build;", lines[lines.Length - 2]);
            Assert.StartsWith("Level1;", lines[lines.Length - 1]);
            Assert.EndsWith(";True;64;15.63;64;64;1.2.3;", lines[lines.Length - 1]);
        }

        [Fact]
        public void FrameRateBelowThresholdsIsColouredAsWarningThenCritical()
        {
            Engine.Fresh();
            IglooStatsConsole console = Build();
            // 16 fps must fall below the warning threshold but not the critical one, and 8 fps
            // below the critical one, so changing the console's thresholds changes these runs.
            EngineLoop.Run(16, 1f / 16f);
            Assert.Contains("<color=" + ToTag(Color.yellow) + "><b>Fps: 16", Label(console));
            EngineLoop.Run(8, 1f / 8f);
            Assert.Contains("<color=" + ToTag(Color.red) + "><b>Fps: 8", Label(console));
        }

        static string ToTag(Color c)
        {
            // The implicit conversion scales each channel to a byte, so Color.red (1, 0, 0, 1)
            // becomes "#FF0000FF", the form the label's colour tag uses.
            Color32 c32 = c;
            return $"#{c32.r:X2}{c32.g:X2}{c32.b:X2}{c32.a:X2}";
        }

        [Fact]
        public void ReportKeepsOnlyTheLastSessions()
        {
            Engine.Fresh();
            // Each pass builds a new console that writes to the same report file, so sessions pile
            // up across instances. With a cap of 2 and four sessions, only S2 and S3 may remain.
            for (int session = 0; session < 4; session++)
            {
                IglooStatsConsole console = Build(maxSessions: 2);
                EngineLoop.Run(2);
                console.TakeSnapShot("S" + session);
                Object.DestroyImmediate(console.gameObject);
            }
            string csv = File.ReadAllText(Path.Combine(Application.persistentDataPath + "/StatsConsoleLogFiles", "StatsConsoleReport.csv"));
            Assert.DoesNotContain("S1;", csv);
            Assert.Contains("S2;", csv);
            Assert.Contains("S3;", csv);
        }

        [Fact]
        public void ReleaseBuildDestroysTheConsoleUnlessConfigured()
        {
            Engine.Fresh();
            // The flag is static, so it is restored in finally for later tests even when an
            // assertion fails.
            Debug.isDebugBuild = false;
            try
            {
                IglooStatsConsole console = Build();
                EngineLoop.Step();
                // Unity's overloaded == treats a destroyed component as null, so this passes once
                // the console has destroyed itself during the step.
                Assert.True(console == null);
                Assert.False(IglooStatsConsole.IsInstantiated);
            }
            finally
            {
                Debug.isDebugBuild = true;
            }
        }
    }
}
