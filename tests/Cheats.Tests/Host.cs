/*
 * Holds the fixtures shared by the cheat tests. TestCheats declares attributed static members for
 * CheatManager to collect, and their bodies write to static fields and to Calls so tests can
 * observe each run. Host.Reset restores those fields and the engine, input and GUI stubs and
 * points the persistent data path at a new temporary folder. ShownOnGui and ShownConsole build a
 * manager and show it, and Logs gathers the messages of one log type during an action. The
 * assembly attribute turns off parallel test runs because all of this state is static.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Allalor.Igloo.CheatManager;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Cheats.Tests
{
    /// <summary>The cheats the tests' cheat manager collects from this assembly.</summary>
    public static class TestCheats
    {
        /// <summary>
        /// Each recording cheat appends one string here, and tests compare the whole list.
        /// </summary>
        public static readonly List<string> Calls = new List<string>();
        public static bool GodMode;
        public static float Speed;
        public static long Level;
        public static Vector2 Offset;

        [Cheat("Test", "Add gold")]
        static void AddGold(int aAmount) { Calls.Add("gold " + aAmount); }

        /// <summary>
        /// The attribute's array seeds "gear" and 10 as the two parameter values.
        /// </summary>
        [Cheat("Test", "Add item", new object[] { "gear", 10 })]
        static void AddItem(string aId, int aQuantity) { Calls.Add("item " + aId + " " + aQuantity); }

        [Cheat("Test", "God mode")]
        static bool GodModeCheat { get { return GodMode; } set { GodMode = value; } }

        [CheatSlider("Test", "Speed", 1.0f, 0.0f, 4.0f)]
        static void SetSpeed(float aSpeed) { Speed = aSpeed; }

        [CheatKeyCode("Test", "Heal", KeyCode.H)]
        static void Heal() { Calls.Add("heal"); }

        [CheatSlider("Types", "Level", 0.0f, 0.0f, 10.0f)]
        static long LevelCheat { get { return Level; } set { Level = value; } }

        /// <summary>
        /// Unlike the other property cheats, the setter also records the value, so a set can be
        /// seen in Calls.
        /// </summary>
        [Cheat("Types", "Offset")]
        static Vector2 OffsetCheat { get { return Offset; } set { Offset = value; Calls.Add("offset " + value); } }

        [Cheat("Types", "All types")]
        static void AllTypes(short aShort, int aInt, long aLong, float aFloat, string aString, bool aBool)
        {
            // The float is formatted with the invariant culture so the joined text does not depend
            // on the current culture.
            Calls.Add(string.Join(" ", aShort, aInt, aLong, aFloat.ToString(System.Globalization.CultureInfo.InvariantCulture), aString, aBool));
        }

        [Cheat("Rules", "Explode")]
        static void Explode() { throw new InvalidOperationException("boom"); }

        [Cheat("Rules", "Twin")]
        static void TwinA() { Calls.Add("twin A"); }

        /// <summary>
        /// Shares its title with TwinA but takes a parameter seeded with 7, so the two must run as
        /// separate entries.
        /// </summary>
        [Cheat("Rules", "Twin", new object[] { 7 })]
        static void TwinB(int aValue) { Calls.Add("twin B " + aValue); }

        /// <summary>
        /// Two attributes on one method give one entry in each category.
        /// </summary>
        [Cheat("Rules", "Both")]
        [Cheat("Rules 2", "Both")]
        static void Both() { Calls.Add("both"); }

        /// <summary>
        /// No attribute values, so the seeded value must come from this parameter default.
        /// </summary>
        [Cheat("Rules", "Optional")]
        static void Optional(string aMissionId = "MissionId") { Calls.Add("optional " + aMissionId); }
    }

    static class Host
    {
        public static void Reset()
        {
            EngineLoop.Reset();
            Input.ResetInputAxes();
            GUIRecorder.Clear();
            // A new GUID per call gives each test its own folder, so nothing saved by one test is
            // read by the next.
            Application.SetPersistentDataPath(Path.Combine(Path.GetTempPath(), "cheats-tests-" + Guid.NewGuid().ToString("N")));
            TestCheats.Calls.Clear();
            TestCheats.GodMode = false;
            TestCheats.Speed = 0.0f;
            // The slider test expects this starting level to be drawn as 2.0.
            TestCheats.Level = 2;
            // The offset test expects this exact vector in its recorded call.
            TestCheats.Offset = new Vector2(1.0f, 2.0f);
        }

        /// <summary>The cheat manager with DisplayOnGui, shown and drawn once.</summary>
        public static CheatManager ShownOnGui()
        {
            var managerObject = new GameObject("Cheats");
            managerObject.AddComponent<DisplayOnGui>();
            var manager = managerObject.AddComponent<CheatManager>();
            manager.ShowCheats();
            // One step draws the shown manager once, so its controls are in GUIRecorder before the
            // caller acts.
            EngineLoop.Step();
            return manager;
        }

        /// <summary>The cheat manager with the uGUI console and its word keyboard, shown.</summary>
        public static DisplayUGui ShownConsole()
        {
            // The EventSystem object lets the uGUI console receive input.
            new GameObject("EventSystem", typeof(EventSystem));
            var managerObject = new GameObject("Cheats");
            var manager = managerObject.AddComponent<CheatManager>();
            var consoleObject = new GameObject("Console");
            consoleObject.transform.SetParent(managerObject.transform);
            consoleObject.AddComponent<CheatControllerInput>().m_CustomWordKeyboard = DisplayUGui.CreateWordKeyboard("WordKeyboard", 20);
            manager.ShowCheats();
            EngineLoop.Step();
            // GetComponent returns null if no DisplayUGui is on the console object.
            return consoleObject.GetComponent<DisplayUGui>();
        }

        public static List<string> Logs(LogType aType, Action aAction)
        {
            var logs = new List<string>();
            // Messages of other log types are ignored.
            Application.LogCallback callback = (aMessage, aStack, aLogType) => { if (aLogType == aType) { logs.Add(aMessage); } };
            Application.logMessageReceived += callback;
            try { aAction(); }
            finally { Application.logMessageReceived -= callback; }
            return logs;
        }
    }
}
