/*
 * Drives a CheatManager's cheats through two front ends and checks what they leave in TestCheats.
 * The IMGUI path uses DisplayOnGui, which is read back and clicked through GUIRecorder; the uGUI
 * console is driven by EventSystem moves and submits. Each test begins with Host.Reset so records,
 * calls and cheat state from an earlier test are gone. Host.ShownOnGui and Host.ShownConsole bring
 * a manager up with its cheats on screen. Every input is followed by EngineLoop.Step or Run before
 * its result is asserted.
 */
using System.Linq;
using Allalor.Igloo.CheatManager;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Cheats.Tests
{
    /// <summary>The cheats shown by DisplayOnGui and the uGUI console, and run from them.</summary>
    public class CheatJobsTests
    {
        [Fact]
        public void ShowCheats_ListsTheCategoriesAndTheirEntriesThroughDisplayOnGui()
        {
            Host.Reset();
            var managerObject = new GameObject("Cheats");
            managerObject.AddComponent<DisplayOnGui>();
            var manager = managerObject.AddComponent<CheatManager>();
            // A frame before ShowCheats records nothing, so a new manager draws no GUI until it is
            // asked to.
            EngineLoop.Step();
            Assert.Empty(GUIRecorder.Records);

            manager.ShowCheats();
            EngineLoop.Step();

            var labels = GUIRecorder.Records.Where(r => r.Control == GUIControl.Label).Select(r => r.Text).ToList();
            // Keeps only labels that are category names, so entry labels between them don't
            // disturb the check; the expected order is by name.
            Assert.Equal(new[] { "Rules", "Rules 2", "Test", "Types" }, labels.Where(l => manager.Categories.Any(c => c.m_Name == l)));
            var test = labels.IndexOf("Test");
            // The five labels right after the Test header are that category's entries, also in
            // name order.
            Assert.Equal(new[] { "Add gold", "Add item", "God mode", "Heal", "Speed" }, labels.Skip(test + 1).Take(5));
            // The hotkey combination is drawn as a Box with this exact text.
            Assert.Contains(GUIRecorder.Records, r => r.Control == GUIControl.Box && r.Text == "LeftControl + LeftShift + H");

            GUIRecorder.Click("Close");
            // After Close and two frames, IsShown is false and the last frame recorded no GUI
            // calls.
            EngineLoop.Run(2);
            Assert.False(manager.IsShown);
            Assert.Empty(GUIRecorder.Records);
        }

        [Fact]
        public void DisplayOnGui_RunsTheChosenMethodWithItsTypedArguments()
        {
            Host.Reset();
            Host.ShownOnGui();

            // Text is aimed by entry name and argument index (0 is the item, 1 the count), and the
            // recorded call joins them as "item sword 3".
            GUIRecorder.Type("sword", "Add item", 0);
            GUIRecorder.Type("3", "Add item", 1);
            GUIRecorder.Click("OK", "Add item");
            EngineLoop.Step();

            Assert.Equal(new[] { "item sword 3" }, TestCheats.Calls);
        }

        [Fact]
        public void ControllerInput_ChoosesACheatAndTypesItsArgumentOnTheWordKeyboard()
        {
            Host.Reset();
            var console = Host.ShownConsole();
            var events = EventSystem.current;

            events.SendMove(Vector2.right);
            // Submits until the Test section is current; the loop only ends if some submit brings
            // up a title starting with "Test ".
            while (!console.SectionTitle.StartsWith("Test ", System.StringComparison.Ordinal))
            {
                events.SendSubmit();
            }
            events.SendMove(Vector2.down);
            events.SendSubmit();
            // Down and submit open the shared word keyboard for the chosen cheat, prefilled with
            // the argument's current value "0".
            var keyboard = CheatControllerInput.s_WordKeyboard;
            Assert.Equal("0", keyboard.Result);

            // From 'q': up to '1', left to backspace, erase; right to '4', left to '2'; down to Enter.
            foreach (var step in new[] { "U", "L", "S", "R", "R", "R", "R", "S", "L", "L", "S", "D", "D", "L", "L", "S", "R", "S" })
            {
                if (step == "S") { events.SendSubmit(); }
                else { events.SendMove(step == "U" ? Vector2.up : step == "D" ? Vector2.down : step == "L" ? Vector2.left : Vector2.right); }
            }

            // The prefilled "0" was erased and 4 then 2 typed, so the cheat ran once as "gold 42"
            // and focus went back to the console's OK button.
            Assert.False(keyboard.IsOpen);
            Assert.Equal("OK", console.SelectionTarget.name);
            Assert.Equal(new[] { "gold 42" }, TestCheats.Calls);
        }

        [Fact]
        public void BoolPropertyCheat_Toggles()
        {
            Host.Reset();
            Host.ShownOnGui();
            // The God mode toggle starts as false, so one click should turn it on.
            Assert.Contains(GUIRecorder.Records, r => r.Control == GUIControl.Toggle && Equals(r.Value, false));

            GUIRecorder.ClickToggle("God mode");
            // The new value is applied by that entry's own OK button and a frame step.
            GUIRecorder.Click("OK", "God mode");
            EngineLoop.Step();

            Assert.True(TestCheats.GodMode);
        }

        [Fact]
        public void SliderCheat_SetsANumber()
        {
            Host.Reset();
            Host.ShownOnGui();
            // The Speed slider starts at 1.0; sliding it to 2.5 and confirming should leave
            // exactly 2.5 in TestCheats.Speed.
            Assert.Contains(GUIRecorder.Records, r => r.Control == GUIControl.Slider && Equals(r.Value, 1.0f));

            GUIRecorder.Slide(2.5f, "Speed");
            GUIRecorder.Click("OK", "Speed");
            EngineLoop.Step();

            Assert.Equal(2.5f, TestCheats.Speed);
        }
    }
}
