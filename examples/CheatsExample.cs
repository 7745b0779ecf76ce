using System;
using System.IO;
using System.Linq;
using Allalor.Igloo.CheatManager;
using UnityEngine;

namespace Examples
{
    /// <summary>
    /// `-- Cheats`: the game boots as in `-- MainScene` (a new game each run), then its cheat
    /// manager shows the game's [Cheat] entries by category with DisplayOnGui (IMGUI, driven by
    /// the stand-in's recorded clicks and typing), runs "Add of a single item" with the id and the
    /// quantity typed, then shows them in the uGUI console, where the controller input (arrow
    /// keys, Return) chooses "Add Soft Currency" and types its amount on the cheat word keyboard.
    /// </summary>
    public static class CheatsExample
    {
        const string ITEM = "RESOURCE_Alloy";
        const string SOFT = "CURRENCY_Soft";

        public static void Run(string[] args)
        {
            string dataPath = Path.Combine(Path.GetTempPath(), "AllalorExamples", "Cheats");
            if (Directory.Exists(dataPath)) { Directory.Delete(dataPath, true); }
            MainSceneExample.Load(dataPath);
            EngineLoop.Step();
            LoadingModule loading = UnityEngine.Object.FindObjectOfType<LoadingModule>();
            EngineLoop.RunUntil(() => loading.IsGameStarted, 3000);
            CheatManager manager = CheatManager.Instance;
            Console.WriteLine("Game started. Collected " + manager.Cheats.Count + " cheats in " + manager.Categories.Count + " categories.");

            Console.WriteLine("\n== DisplayOnGui after ShowCheats ==");
            manager.ShowCheats();
            EngineLoop.Step();
            Console.WriteLine(GUIRecorder.Transcript);

            Console.WriteLine("\n== Typed " + ITEM + " and 25 for 'Add of a single item', then OK ==");
            int before = Manager.Inventory.GetItemQuantityById(ITEM);
            GUIRecorder.Type(ITEM, "Add of a single item", 0);
            GUIRecorder.Type("25", "Add of a single item", 1);
            GUIRecorder.Click("OK", "Add of a single item");
            EngineLoop.Step();
            Console.WriteLine(string.Join("\n", GUIRecorder.Records.Where(r => r.Changed)));
            Console.WriteLine(ITEM + " in the inventory: " + before + " -> " + Manager.Inventory.GetItemQuantityById(ITEM));
            GUIRecorder.Click("Close");
            EngineLoop.Run(2);

            RunConsole(manager);
        }

        static void RunConsole(CheatManager aManager)
        {
            Console.WriteLine("\n== uGUI console with the controller input and the word keyboard ==");
            GameObject consoleObject = new GameObject("CheatConsole");
            consoleObject.transform.SetParent(aManager.transform);
            CheatControllerInput input = consoleObject.AddComponent<CheatControllerInput>();
            input.m_CustomWordKeyboard = DisplayUGui.CreateWordKeyboard("WordKeyboard", 20);
            DisplayUGui console = consoleObject.GetComponent<DisplayUGui>();
            aManager.SetDisplay(console);
            aManager.ShowCheats();
            EngineLoop.Step();

            // The top bar first hovers "previous page"; "next page" turns to the Inventory page.
            Press(KeyCode.RightArrow);
            while (!console.SectionTitle.StartsWith("Inventory", StringComparison.Ordinal))
            {
                Press(KeyCode.Return);
            }
            Console.WriteLine("Page: " + console.SectionTitle);
            int line = 0;
            for (int i = 0; i < console.GetCheatLineDisplayCount(); i++)
            {
                Console.WriteLine("  " + console.GetCheatLineDisplay(i).Text);
                if (console.GetCheatLineDisplay(i).MethodCheat.m_Cheat.Title == "Add Soft Currency") { line = i; }
            }

            // Down to "Add Soft Currency": Return opens the keyboard on its value.
            for (int i = 0; i <= line; i++) { Press(KeyCode.DownArrow); }
            Press(KeyCode.Return);
            CheatKeyboard keyboard = CheatControllerInput.s_WordKeyboard;
            Console.WriteLine("Keyboard open on '" + keyboard.Result + "'");
            // From 'q': up to '1', left to backspace and erase the 0, right to '1' and on to '5',
            // type it, on to '0', type it twice, then down to Enter.
            Press(KeyCode.UpArrow, KeyCode.LeftArrow, KeyCode.Return);
            Press(KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.Return);
            Press(KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.Return, KeyCode.Return);
            Console.WriteLine("Typed '" + keyboard.Result + "'");
            Press(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
            Console.WriteLine("Line: " + console.GetCheatLineDisplay(line).Text);

            // Right to OK, then Return runs the cheat with the typed amount.
            Press(KeyCode.RightArrow);
            Console.WriteLine("Hovered: " + console.SelectionTarget.name);
            int soft = Manager.Inventory.GetItemQuantityById(SOFT);
            Press(KeyCode.Return);
            Console.WriteLine(SOFT + " in the inventory: " + soft + " -> " + Manager.Inventory.GetItemQuantityById(SOFT));
        }

        /// <summary>Presses each key for one frame, as a controller or a keyboard would.</summary>
        static void Press(params KeyCode[] aKeys)
        {
            foreach (KeyCode key in aKeys)
            {
                Input.TapKey(key);
                EngineLoop.Step();
            }
        }
    }
}
