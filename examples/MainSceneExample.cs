using System;
using System.IO;
using Allalor.Igloo.CheatManager;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace Examples
{
    /// <summary>
    /// `-- MainScene [frames]`: the game's start. The host does what the boot scene and the player
    /// do: it points Resources at Allalor/Resources and the persistent data at a folder of its
    /// own (kept between runs, so a second run resumes the save), registers what MainScene holds
    /// (the Starter, the stats console with its modules, the cheat display), loads it and runs the
    /// player loop for the given number of frames (600 by default) while the game logs its boot.
    /// </summary>
    public static class MainSceneExample
    {
        public static void Run(string[] args)
        {
            int frames = args.Length > 0 ? int.Parse(args[0]) : 600;

            string dataPath = Path.Combine(Path.GetTempPath(), "AllalorExamples", "MainScene");
            Console.WriteLine("Persistent data (the save): " + dataPath);
            Load(dataPath);
            EngineLoop.Run(frames);
        }

        /// <summary>
        /// A fresh engine with Resources at Allalor/Resources and the persistent data at
        /// aDataPath, then MainScene registered and loaded: the game boots as the frames run.
        /// </summary>
        public static void Load(string aDataPath)
        {
            EngineLoop.Reset();
            Resources.AddRoot(FindResources());
            Directory.CreateDirectory(aDataPath);
            Application.SetPersistentDataPath(aDataPath);

            SceneManager.RegisterScene("MainScene", () =>
            {
                new GameObject("Starter").AddComponent<Starter>();
                StatsConsoleExample.Build();
                new GameObject("EventSystem", typeof(EventSystem));
                GameObject cheats = new GameObject("Cheats");
                cheats.AddComponent<DisplayOnGui>();
                cheats.AddComponent<CheatManager>();
            });
            SceneManager.LoadScene("MainScene");
        }

        static string FindResources()
        {
            for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string candidate = Path.Combine(dir.FullName, "Allalor", "Resources");
                if (Directory.Exists(candidate)) { return candidate; }
            }
            throw new DirectoryNotFoundException("Allalor/Resources not found above " + AppContext.BaseDirectory);
        }
    }
}
