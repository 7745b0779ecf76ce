using System;
using System.Collections.Generic;
using System.IO;
using Allalor.Igloo.QualityManager;
using Allalor.Igloo.QualityManager.QualityTester;
using UnityEngine;
using Xunit;

namespace Libs.Tests
{
    public class QualityManagerTests
    {
        // A device whose frame rate falls as the quality level rises.
        static readonly float[] s_DeviceFps = { 120f, 90f, 70f, 55f, 40f, 30f };

        static QualityManager Build(float targetFps, int baseQuality)
        {
            GameObject testerPrefab = new GameObject("QualityTester");
            testerPrefab.AddComponent<StaticContextTester>();
            QualityManager manager = new GameObject("QualityManager").AddComponent<QualityManager>();
            manager.m_QualityTester = testerPrefab.GetComponent<StaticContextTester>();
            manager.m_TargetFps = targetFps;
            manager.m_BaseQuality = baseQuality;
            return manager;
        }

        static int Calibrate(QualityManager manager, bool force = false)
        {
            int? ended = null;
            manager.TestEnded += (level, results) => ended = level;
            manager.StartCalibration(force);
            for (int i = 0; i < 3000 && ended == null; i++)
            {
                EngineLoop.Step(1f / s_DeviceFps[QualitySettings.GetQualityLevel()]);
            }
            return ended ?? -1;
        }

        [Fact]
        public void CalibrationPicksTheBestLevelHoldingTheTargetAndTheNextStartReusesIt()
        {
            Engine.Fresh();
            QualitySettings.SetQualityLevel(3);
            QualityManager manager = Build(60f, 0);
            Assert.Equal(2, Calibrate(manager));
            Assert.Equal("Medium", manager.QualityLevelName);
            Assert.Equal("{\"m_QualityLevel\":2,\"m_GenerationResults\":{\"m_GenerationCount\":1}}", File.ReadAllText(QualityManager.GetResultsFilePath()));

            UnityEngine.Object.DestroyImmediate(manager.gameObject);
            QualitySettings.SetQualityLevel(5);
            Build(60f, 0).StartCalibration();
            Assert.Equal(2, QualitySettings.GetQualityLevel());
        }

        [Fact]
        public void CalibrationWalksDownFromATooHighStartAndWarnsWhenNoLevelHolds()
        {
            Engine.Fresh();
            Assert.Equal(2, Calibrate(Build(60f, 5)));

            List<string> warnings = new List<string>();
            Application.LogCallback collect = (message, stack, type) => { if (type == LogType.Warning) { warnings.Add(message); } };
            Application.logMessageReceived += collect;
            try
            {
                Assert.Equal(0, Calibrate(Build(200f, 1), force: true));
            }
            finally
            {
                Application.logMessageReceived -= collect;
            }
            Assert.Contains(warnings, w => w.Contains("can't run the Quality test to the target FPS"));
        }

        [Fact]
        public void WithoutATesterNothingIsSavedAndADamagedResultsFileIsIgnored()
        {
            Engine.Fresh();
            QualityManager manager = new GameObject("QualityManager").AddComponent<QualityManager>();
            manager.StartCalibration();
            EngineLoop.Run(3);
            Assert.False(File.Exists(QualityManager.GetResultsFilePath()));

            Directory.CreateDirectory(Path.GetDirectoryName(QualityManager.GetResultsFilePath()));
            File.WriteAllText(QualityManager.GetResultsFilePath(), "{ damaged");
            Assert.False(manager.LoadCalibrationResults());
        }

        [Fact]
        public void CalibrationEndsWhileTheGameIsPaused()
        {
            Engine.Fresh();
            GameObject testerPrefab = new GameObject("QualityTester");
            testerPrefab.AddComponent<StaticContextTester>();
            QualityManager manager = new GameObject("QualityManager").AddComponent<QualityManager>();
            manager.m_QualityTester = testerPrefab.GetComponent<StaticContextTester>();
            manager.m_TargetFps = 30f;
            manager.m_BaseQuality = 0;
            int? ended = null;
            manager.TestEnded += (level, results) => ended = level;
            Time.timeScale = 0f;
            try
            {
                manager.StartCalibration();
                for (int i = 0; i < 3000 && ended == null; i++)
                {
                    EngineLoop.Step(1f / 60f);
                }
            }
            finally
            {
                Time.timeScale = 1f;
            }
            Assert.NotNull(ended);
        }
    }
}
