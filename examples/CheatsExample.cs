using System;
using System.Linq;
using Allalor.Igloo.CheatManager;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Examples
{
    /// <summary>Sample cheats of the example, shown until the game's own are in the build.</summary>
    public static class SampleCheats
    {
        public static int Gold;
        public static string HeroName = "Hero";
        public static float Speed = 1.0f;
        public static int Health = 10;

        [Cheat("Sample", "Add gold", new object[] { 100 })]
        static void AddGold(int aAmount) { Gold += aAmount; }

        [Cheat("Sample", "Rename hero", new object[] { "Hero" })]
        static void RenameHero(string aName) { HeroName = aName; }

        [Cheat("Sample", "God mode")]
        public static bool GodMode { get; set; }

        [CheatSlider("Sample", "Game speed", 1.0f, 0.0f, 4.0f)]
        static void SetSpeed(float aSpeed) { Speed = aSpeed; }

        [CheatKeyCode("Sample", "Heal", KeyCode.H)]
        static void Heal() { Health = 100; }

        public static string State
        {
            get { return "gold " + Gold + ", hero " + HeroName + ", god mode " + GodMode + ", speed " + Speed + ", health " + Health; }
        }
    }

    /// <summary>
    /// `-- Cheats`: the cheat manager collects the [Cheat] members, shows them with DisplayOnGui
    /// (IMGUI, driven by the stand-in's recorded clicks and typing), runs a hotkey cheat, then
    /// shows them in the uGUI console, where the controller input (arrow keys, Return) chooses a
    /// cheat and types its argument on the cheat word keyboard.
    /// </summary>
    public static class CheatsExample
    {
        public static void Run(string[] args)
        {
            EngineLoop.Reset();
            Input.ResetInputAxes();
            GUIRecorder.Clear();

            // What the boot scene holds: an EventSystem and the cheat manager with its display.
            new GameObject("EventSystem", typeof(EventSystem));
            var managerObject = new GameObject("Cheats");
            managerObject.AddComponent<DisplayOnGui>();
            var manager = managerObject.AddComponent<CheatManager>();
            EngineLoop.Step();
            Console.WriteLine("Collected " + manager.Cheats.Count + " cheats in " + manager.Categories.Count + " categories.");

            Console.WriteLine("\n== DisplayOnGui after ShowCheats ==");
            manager.ShowCheats();
            EngineLoop.Step();
            Console.WriteLine(GUIRecorder.Transcript);

            Console.WriteLine("\n== Typed 250 for 'Add gold', ticked 'God mode', slid 'Game speed' to 2.5, each with OK ==");
            GUIRecorder.Type("250", "Add gold");
            GUIRecorder.Click("OK", "Add gold");
            GUIRecorder.ClickToggle("God mode");
            GUIRecorder.Click("OK", "God mode");
            GUIRecorder.Slide(2.5f, "Game speed");
            GUIRecorder.Click("OK", "Game speed");
            EngineLoop.Step();
            Console.WriteLine(string.Join("\n", GUIRecorder.Records.Where(r => r.Changed)));
            Console.WriteLine(SampleCheats.State);

            Console.WriteLine("\n== Hotkey " + manager.m_FirstKey + " + " + manager.m_SecondKey + " + H ==");
            Input.PressKey(manager.m_FirstKey);
            Input.PressKey(manager.m_SecondKey);
            Input.TapKey(KeyCode.H);
            EngineLoop.Step();
            Input.ReleaseKey(manager.m_FirstKey);
            Input.ReleaseKey(manager.m_SecondKey);
            Console.WriteLine(SampleCheats.State);

            GUIRecorder.Click("Close");
            EngineLoop.Run(2);
            Console.WriteLine("After Close, controls drawn: " + GUIRecorder.Records.Count);

            RunConsole(manager);
        }

        static void RunConsole(CheatManager aManager)
        {
            Console.WriteLine("\n== uGUI console with the controller input and the word keyboard ==");
            var consoleObject = new GameObject("CheatConsole");
            consoleObject.transform.SetParent(aManager.transform);
            var input = consoleObject.AddComponent<CheatControllerInput>();
            input.m_CustomWordKeyboard = DisplayUGui.CreateWordKeyboard("WordKeyboard", 20);
            var console = consoleObject.GetComponent<DisplayUGui>();
            aManager.SetDisplay(console);
            aManager.ShowCheats();
            EngineLoop.Step();

            // The top bar first hovers "previous page"; "next page" turns to the sample page.
            Press(KeyCode.RightArrow);
            while (!console.SectionTitle.StartsWith("Sample", StringComparison.Ordinal))
            {
                Press(KeyCode.Return);
            }
            Console.WriteLine("Page: " + console.SectionTitle);
            for (var i = 0; i < console.GetCheatLineDisplayCount(); i++)
            {
                Console.WriteLine("  " + console.GetCheatLineDisplay(i).Text);
            }

            // Down to the first line, "Add gold": Return opens the keyboard on its value.
            Press(KeyCode.DownArrow);
            Press(KeyCode.Return);
            var keyboard = CheatControllerInput.s_WordKeyboard;
            Console.WriteLine("Keyboard open on '" + keyboard.Result + "'");
            // From 'q': up to '1', left to backspace, erase the three digits, then type 4 and 2
            // and go down to Enter.
            Press(KeyCode.UpArrow, KeyCode.LeftArrow, KeyCode.Return, KeyCode.Return, KeyCode.Return);
            Press(KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.Return);
            Press(KeyCode.LeftArrow, KeyCode.LeftArrow, KeyCode.Return);
            Console.WriteLine("Typed '" + keyboard.Result + "'");
            Press(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.LeftArrow, KeyCode.Return);
            Console.WriteLine("Line: " + console.GetCheatLineDisplay(0).Text);

            // Right to OK, then Return runs the cheat with the typed argument.
            Press(KeyCode.RightArrow);
            Console.WriteLine("Hovered: " + console.SelectionTarget.name);
            var gold = SampleCheats.Gold;
            Press(KeyCode.Return);
            Console.WriteLine("Gold " + gold + " -> " + SampleCheats.Gold);

            Press(KeyCode.Escape, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.Return);
            Console.WriteLine("Cancel, then Close: console shown " + console.IsShown);
        }

        /// <summary>Presses each key for one frame, as a controller or a keyboard would.</summary>
        static void Press(params KeyCode[] aKeys)
        {
            foreach (var key in aKeys)
            {
                Input.TapKey(key);
                EngineLoop.Step();
            }
        }
    }
}
