/*
 * Runs each Igloo helper in turn and prints what it shows. It fills an EnumMapper from JSON that
 * lacks one enum value, adds and removes FastAction listeners, and creates a MonoSingleton and
 * then a second copy of it. Last, it builds uGUI widgets under a canvas, prints the hierarchy with
 * an indented recursive walk, and clicks the button.
 */
using System;
using Allalor.Igloo.CheatManager;
using Allalor.Igloo.CheatManager.MonoExtention;
using Allalor.Igloo.EnumMapper;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Examples
{
    public enum EFruit
    {
        Apple,
        Banana,
        Cherry
    }

    /// <summary>An EnumMapper as a game would declare one: a colour name for each fruit.</summary>
    public class FruitColors : EnumMapper<EFruit, string>
    {
    }

    public class ExampleService : MonoSingleton<ExampleService>
    {
        public int m_InitCount;

        protected override void Init()
        {
            m_InitCount++;
        }
    }

    /// <summary>
    /// `-- Igloo`: AllalorIgloo's helpers. EnumMapper after deserialization, FastAction's listeners,
    /// MonoSingleton's instance, and the widgets UGuiFactory builds under a canvas.
    /// </summary>
    public static class IglooExample
    {
        public static void Run(string[] args)
        {
            EngineLoop.Reset();

            Console.WriteLine("== EnumMapper ==");
            // The asset as saved before Banana was added to the enum: Banana is inserted with no value.
            var colors = ScriptableObject.CreateInstance<FruitColors>();
            // The serialized keys are enum numbers: 0 is Apple and 2 is Cherry, so "red" and "dark
            // red" go to those two and Banana, which is 1, has no pair.
            JsonUtility.FromJsonOverwrite("{\"m_SerializedT\":[0,2],\"m_SerializedU\":[\"red\",\"dark red\"]}", colors);
            foreach (EFruit fruit in Enum.GetValues(typeof(EFruit)))
            {
                // A value-less entry reads as null here, so "(none)" is printed in its place, as
                // for Banana.
                Console.WriteLine(fruit + " -> " + (colors[fruit] ?? "(none)"));
            }

            Console.WriteLine("\n== FastAction ==");
            var action = new FastAction<string>();
            Action<string> hello = aName => Console.WriteLine("hello " + aName);
            Action<string> bye = aName => Console.WriteLine("bye " + aName);
            action.Add(hello);
            action.Add(bye);
            action.Add(hello);
            action.Call("first call (hello added twice, called once)");
            // After hello is removed, the second call shows which listeners are still registered.
            action.Remove(hello);
            action.Call("second call (hello removed)");

            Console.WriteLine("\n== MonoSingleton ==");
            Console.WriteLine("IsInstantiated: " + ExampleService.IsInstantiated);
            var service = ExampleService.InstanceOrCreate;
            Console.WriteLine("InstanceOrCreate made '" + service.name + "', Init ran " + service.m_InitCount + " time(s)");
            Console.WriteLine("Instance is the same: " + (ExampleService.Instance == service));
            // Unity overloads == so that a destroyed object compares equal to null, which is what
            // the next line checks for the rejected duplicate.
            var duplicate = new GameObject("Duplicate").AddComponent<ExampleService>();
            Console.WriteLine("A second one is removed at once: " + (duplicate == null));

            Console.WriteLine("\n== UGuiFactory ==");
            var root = UGuiFactory.CreateBaseCanvas("Menu", 5);
            // The widgets are parented to the root's first child, not to the root returned by
            // CreateBaseCanvas.
            var canvas = root.transform.GetChild(0);
            var button = UGuiFactory.CreateButtonWithLabel("Play", "Play", 24, canvas, null, null);
            button.onClick.AddListener(() => Console.WriteLine("Play clicked"));
            UGuiFactory.CreateToggle("Music", null, null, canvas).isOn = true;
            var field = UGuiFactory.CreateInputField("Name", 20, null, null, canvas);
            field.text = "Ada";
            UGuiFactory.CreateScrollView("List", null, null, canvas);
            Print(root.transform, 0);
            // This runs the listener added above, so "Play clicked" is printed after the tree.
            button.onClick.Invoke();
        }

        /// <summary>
        /// Indents two spaces per depth. It adds the render mode, order and layer for a Canvas, and
        /// a Text label only when that label is not empty, then does the same for each child one
        /// level deeper.
        /// </summary>
        static void Print(Transform aTransform, int aDepth)
        {
            var canvas = aTransform.GetComponent<Canvas>();
            var text = aTransform.GetComponent<Text>();
            Console.WriteLine(new string(' ', aDepth * 2) + aTransform.name
                + (canvas != null ? " [Canvas " + canvas.renderMode + ", order " + canvas.sortingOrder + ", layer " + aTransform.gameObject.layer + "]" : string.Empty)
                + (text != null && text.text.Length > 0 ? " \"" + text.text + "\"" : string.Empty));
            foreach (Transform child in aTransform)
            {
                Print(child, aDepth + 1);
            }
        }
    }
}
