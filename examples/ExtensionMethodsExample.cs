/*
 * Prints what the extension methods return for numbers, strings, a type and a colour. Then it runs
 * two counting coroutines through one combined coroutine and prints the frame each step ran on.
 * Last, it builds a small GameObject tree to show the layer, child lookup and description helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Allalor.Igloo.ExtensionMethods.Dotnet;
using Allalor.Igloo.ExtensionMethods.Unity;
using UnityEngine;

namespace Examples
{
    /// <summary>
    /// The extension methods on plain values, types, a coroutine and a GameObject tree.
    /// </summary>
    public static class ExtensionMethodsExample
    {
        public static void Run(string[] args)
        {
            EngineLoop.Reset();
            Console.WriteLine("Wrap(-1, 0, 9) = " + (-1).Wrap(0, 9) + ", Wrap(12, 0, 9) = " + 12.Wrap(0, 9));
            Console.WriteLine("\" a b \".RemoveSpacesExt() = \"" + " a b ".RemoveSpacesExt() + "\"");
            Console.WriteLine("\"Hello World\".ContainsIgnoreCaseExt(\"WORLD\") = " + "Hello World".ContainsIgnoreCaseExt("WORLD"));
            Console.WriteLine("\"a\\\\b\".ToSlashExt() = " + "a\\b".ToSlashExt());
            Console.WriteLine("\"null\".NullExt() = " + "null".NullExt());
            Console.WriteLine("typeof(List<int>).ImplementsExt<IList>() = " + typeof(List<int>).ImplementsExt<IList>());
            Console.WriteLine("Color.red.ToColorTagExt() = " + Color.red.ToColorTagExt());

            GameObject runner = new GameObject("Runner");
            List<string> steps = new List<string>();
            // Count "a" makes two steps and Count "b" makes three, so the steps list shows how
            // Wait advanced each coroutine over the frames that follow.
            IList<IEnumerator> both = new List<IEnumerator> { Count("a", 2, steps), Count("b", 3, steps) };
            runner.AddComponent<CoroutineHost>().StartCoroutine(both.Wait());
            EngineLoop.Run(5);
            Console.WriteLine("IList<IEnumerator>.Wait() stepped both: " + string.Join(" ", steps));

            GameObject root = new GameObject("Root");
            GameObject keys = new GameObject("Keys");
            keys.transform.SetParent(root.transform);
            // The layer is set from the root, and the child's layer is printed below, which shows
            // whether the change reached "Keys".
            root.transform.SetLayerOnChildrenExt("UI");
            Console.WriteLine("FindChildByNameExt(\"Keys\") = " + root.transform.FindChildByNameExt("Keys").name + ", layer " + keys.layer);
            Console.WriteLine(root.FullDescription());
        }

        /// <summary>
        /// Each step records the coroutine's name, its 1-based index and the current frame, then
        /// yields null so that the next step waits for a later frame.
        /// </summary>
        static IEnumerator Count(string name, int count, List<string> steps)
        {
            for (int i = 1; i <= count; i++)
            {
                steps.Add(name + i + "@frame" + Time.frameCount);
                yield return null;
            }
        }

        /// <summary>
        /// StartCoroutine is an instance method of MonoBehaviour, so this empty component only
        /// serves as a host for the coroutine.
        /// </summary>
        sealed class CoroutineHost : MonoBehaviour { }
    }
}
