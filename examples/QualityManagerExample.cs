using System;
using System.IO;
using Allalor.Igloo.QualityManager;
using Allalor.Igloo.QualityManager.QualityTester;
using UnityEngine;

namespace Examples
{
    /// <summary>
    /// The quality manager runs its tester on a device whose frame rate falls as the quality
    /// level rises, picks the best level that holds the target, writes QualityManager/Results.json;
    /// a second start reads the saved level instead of testing again.
    /// </summary>
    public static class QualityManagerExample
    {
        /// <summary>Frames per second this simulated device reaches at each quality level.</summary>
        public static readonly float[] DeviceFps = { 120f, 90f, 70f, 55f, 40f, 30f };

        public static void Run(string[] args)
        {
            EngineLoop.Reset();
            string dataPath = Path.Combine(Path.GetTempPath(), "AllalorExamples", "QualityManager");
            if (Directory.Exists(dataPath)) { Directory.Delete(dataPath, true); }
            Application.SetPersistentDataPath(dataPath);

            QualityManager manager = Build();
            bool ended = false;
            manager.TestEnded += (level, results) => ended = true;
            manager.StartCalibration();
            RunDevice(() => ended, 2000);
            Console.WriteLine("Chosen level: " + manager.QualityLevel + " (" + manager.QualityLevelName + ")");
            Console.WriteLine(QualityManager.GetResultsFilePath() + ": " + File.ReadAllText(QualityManager.GetResultsFilePath()));

            Console.WriteLine("--- next start ---");
            QualitySettings.SetQualityLevel(3); // a new process starts at the project's default level
            UnityEngine.Object.DestroyImmediate(manager.gameObject);
            Build().StartCalibration();
            Console.WriteLine("Quality level in use: " + QualitySettings.names[QualitySettings.GetQualityLevel()]);
        }

        /// <summary>A QualityManager with a StaticContextTester prefab, targeting 60 fps from level 0.</summary>
        public static QualityManager Build()
        {
            GameObject testerPrefab = new GameObject("QualityTester");
            testerPrefab.AddComponent<StaticContextTester>();
            QualityManager manager = new GameObject("QualityManager").AddComponent<QualityManager>();
            manager.m_QualityTester = testerPrefab.GetComponent<StaticContextTester>();
            manager.m_TargetFps = 60f;
            manager.m_BaseQuality = 0;
            return manager;
        }

        /// <summary>Runs frames at the simulated device's frame rate for the current level.</summary>
        public static void RunDevice(Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !done(); i++)
            {
                EngineLoop.Step(1f / DeviceFps[QualitySettings.GetQualityLevel()]);
            }
        }
    }
}
