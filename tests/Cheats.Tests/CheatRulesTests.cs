/*
 * Tests that CheatManager collects the attributed members of TestCheats, seeds their parameter
 * values, parses typed text, runs cheats from recorded GUI clicks and key presses, and reports a
 * cheat that throws. Each test calls Host.Reset first, because TestCheats, the recorder, input and
 * the engine loop are static and would otherwise carry state between tests. A test that needs
 * drawn controls gets its manager from Host.ShownOnGui, then acts through GUIRecorder and advances
 * frames with EngineLoop.Step so the clicks take effect.
 */
using System;
using System.Globalization;
using System.Linq;
using Allalor.Igloo.CheatManager;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Cheats.Tests
{
    /// <summary>The rules the cheat jobs rest on.</summary>
    public class CheatRulesTests
    {
        /// <summary>
        /// Single throws unless exactly one category has the name. The index then picks among the
        /// cheats sharing a title (such as the two "Twin" entries), and ElementAt throws when fewer
        /// than aIndex + 1 match.
        /// </summary>
        static CheatManager.MethodCheat Cheat(CheatManager aManager, string aCategory, string aTitle, int aIndex = 0)
        {
            return aManager.Categories.Single(c => c.m_Name == aCategory).m_Cheats.Where(c => c.m_Cheat.Title == aTitle).ElementAt(aIndex);
        }

        [Fact]
        public void TypedArguments_AreParsedForEachParameterType_AndBadTextKeepsTheLastValue()
        {
            Host.Reset();
            // The invariant culture makes "2.5" parse with a dot as the decimal separator on any
            // machine.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Host.ShownOnGui();

            string[] typed = { "-3", "40000", "123456", "2.5", "abc" };
            for (var i = 0; i < typed.Length; i++)
            {
                // Index i selects the i-th text field of "All types", so the five strings fill the
                // short, int, long, float and string parameters in order; the bool is set by the
                // toggle below.
                GUIRecorder.Type(typed[i], "All types", i);
            }
            GUIRecorder.ClickToggle("All types");
            EngineLoop.Step();
            // "4x" is not an int, so parameter 1 keeps the 40000 already parsed, as the expected
            // call shows.
            GUIRecorder.Type("4x", "All types", 1);
            GUIRecorder.Click("OK", "All types");
            EngineLoop.Step();

            Assert.Empty(EngineLoop.Exceptions);
            // One call is expected. Its parts are -3 (short), 40000 (int, kept despite "4x"),
            // 123456 (long), 2.5 (float), abc and True from the toggle.
            Assert.Equal(new[] { "-3 40000 123456 2.5 abc True" }, TestCheats.Calls);
        }

        [Fact]
        public void PropertyCheats_OfALongSliderAndOfAVector_ShowAndSetTheirValue()
        {
            Host.Reset();
            Host.ShownOnGui();
            EngineLoop.Step();
            Assert.Empty(EngineLoop.Exceptions);
            // Host.Reset sets Level to 2, so the slider of the long property is drawn with the
            // float 2.0.
            Assert.Contains(GUIRecorder.Records, r => r.Control == GUIControl.Slider && Equals(r.Value, 2.0f));

            GUIRecorder.Slide(7.0f, "Level");
            GUIRecorder.Click("OK", "Level");
            GUIRecorder.Click("OK", "Offset");
            EngineLoop.Step();

            Assert.Empty(EngineLoop.Exceptions);
            Assert.Equal(7L, TestCheats.Level);
            // The Offset setter appends to Calls, so clicking its OK with the untouched value (1,
            // 2) records exactly one call.
            Assert.Equal(new[] { "offset " + new Vector2(1.0f, 2.0f) }, TestCheats.Calls);
        }

        [Fact]
        public void TryParseArgument_ReadsWhatTheConsoleKeyboardTypes()
        {
            object value;
            Assert.True(CheatManager.TryParseArgument("-7", typeof(short), out value) && (short)value == -7);
            Assert.True(CheatManager.TryParseArgument("9000000000", typeof(long), out value) && (long)value == 9000000000L);
            Assert.True(CheatManager.TryParseArgument("2.5", typeof(float), out value) && (float)value == 2.5f);
            Assert.True(CheatManager.TryParseArgument("1", typeof(bool), out value) && (bool)value);
            Assert.True(CheatManager.TryParseArgument("False", typeof(bool), out value) && !(bool)value);
            Assert.True(CheatManager.TryParseArgument("right", typeof(MoveDirection), out value) && (MoveDirection)value == MoveDirection.Right);
            Assert.True(CheatManager.TryParseArgument(" a b ", typeof(string), out value) && (string)value == " a b ");

            Assert.False(CheatManager.TryParseArgument("abc", typeof(int), out value));
            // 70000 is above short's maximum of 32767, so the parse fails instead of wrapping.
            Assert.False(CheatManager.TryParseArgument("70000", typeof(short), out value));
            Assert.False(CheatManager.TryParseArgument("maybe", typeof(bool), out value));
            Assert.False(CheatManager.TryParseArgument("Nowhere", typeof(MoveDirection), out value));
            // Vector2 has no text form here, so any text is rejected.
            Assert.False(CheatManager.TryParseArgument("1", typeof(Vector2), out value));
        }

        [Fact]
        public void ParameterValues_AreSeededFromTheAttribute_ThenFromTheParameterDefault()
        {
            Host.Reset();
            var manager = new GameObject("Cheats").AddComponent<CheatManager>();

            // Values come from the attribute's object array.
            Assert.Equal(new object[] { "gear", 10 }, Cheat(manager, "Test", "Add item").m_ParameterValue);
            // With no attribute values, the C# default of the parameter is used.
            Assert.Equal(new object[] { "MissionId" }, Cheat(manager, "Rules", "Optional").m_ParameterValue);
            // With neither, each parameter gets null: one parameter gives one null.
            Assert.Equal(new object[] { null }, Cheat(manager, "Test", "Add gold").m_ParameterValue);
            // A property cheat has no parameter array at all.
            Assert.Null(Cheat(manager, "Test", "God mode").m_ParameterValue);
        }

        [Fact]
        public void ACheatThatThrows_IsReported_AndTheDisplaysGoOn()
        {
            Host.Reset();
            var manager = Host.ShownOnGui();
            var explode = Cheat(manager, "Rules", "Explode");

            // RunCheat returns false and logs one error naming category, title, exception type and
            // message. Only Error-type messages are captured.
            var errors = Host.Logs(LogType.Error, () => Assert.False(CheatManager.RunCheat(explode, new object[0])));
            GUIRecorder.Click("OK", "Explode");
            EngineLoop.Step();
            EngineLoop.Step();

            Assert.Equal(new[] { "CheatManager : Rules/Explode failed: InvalidOperationException: boom" }, errors);
            Assert.Equal("boom", Assert.Single(EngineLoop.Exceptions).InnerException.Message);
            // The "Explode" control is still recorded after the failure, so drawing goes on.
            Assert.Contains(GUIRecorder.Records, r => r.Text == "Explode");
        }

        [Fact]
        public void DuplicateNames_AreListedApart_AndEachRunsItsOwnMember()
        {
            Host.Reset();
            var manager = new GameObject("Cheats").AddComponent<CheatManager>();

            var twins = manager.Categories.Single(c => c.m_Name == "Rules").m_Cheats.Where(c => c.m_Cheat.Title == "Twin").ToList();
            var both = manager.Cheats.Where(c => c.m_Cheat.Title == "Both").ToList();
            foreach (var cheat in twins.Concat(both))
            {
                CheatManager.RunCheat(cheat, cheat.m_ParameterValue);
            }

            Assert.Equal(2, twins.Count);
            Assert.NotEqual(twins[0].m_Set, twins[1].m_Set);
            Assert.Equal(new[] { "Rules", "Rules 2" }, both.Select(c => c.m_Cheat.Category).OrderBy(c => c));
            // OrderBy is stable, so the twin calls stay in call order ahead of the two "both"
            // calls.
            Assert.Equal(new[] { "twin A", "twin B 7", "both", "both" }, TestCheats.Calls.OrderBy(c => c.StartsWith("twin", StringComparison.Ordinal) ? 0 : 1));
        }

        [Fact]
        public void KeyCodeCheat_RunsOnlyWithBothModifierKeysHeld()
        {
            Host.Reset();
            var manager = new GameObject("Cheats").AddComponent<CheatManager>();

            // Without the modifier keys held, this tap must do nothing.
            Input.TapKey(KeyCode.H);
            EngineLoop.Step();
            Input.PressKey(manager.m_FirstKey);
            Input.PressKey(manager.m_SecondKey);
            EngineLoop.Step();
            Input.TapKey(KeyCode.H);
            EngineLoop.Step();

            // Only the tap made while both modifiers were held runs Heal.
            Assert.Equal(new[] { "heal" }, TestCheats.Calls);
        }
    }
}
