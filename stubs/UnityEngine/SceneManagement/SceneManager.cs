// Stand-in for UnityEngine.SceneManagement (the Unity engine is not rebuilt here). Scenes are not
// written: a host registers what a scene holds with RegisterScene (the boot scene's objects), and a
// scene with nothing registered loads empty. Loads run at the start of the next frame, as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        internal Scene(string name) { this.name = name; }

        public string name { get; }
        /// <summary>
        /// A fixed folder plus the name, not the scene's real asset path as in Unity.
        /// </summary>
        public string path { get { return "Assets/Scenes/" + name + ".unity"; } }
        public bool isLoaded { get { return name != null && SceneManager.IsLoaded(name); } }
        public int buildIndex { get { return SceneManager.BuildIndexOf(name); } }
        public int handle { get { return name == null ? 0 : name.GetHashCode(); } }
        public int rootCount { get { return GetRootGameObjects().Length; } }

        public bool IsValid() { return name != null; }

        public GameObject[] GetRootGameObjects()
        {
            string n = name;
            return GameObject.AllLive()
                .Where(go => !go.m_Destroyed && ReferenceEquals(go.transform.parent, null) && SceneManager.SceneOf(go) == n)
                .ToArray();
        }

        public static bool operator ==(Scene a, Scene b) { return a.name == b.name; }
        public static bool operator !=(Scene a, Scene b) { return a.name != b.name; }
        public override bool Equals(object obj) { return obj is Scene s && s == this; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        const string DontDestroyOnLoadScene = "DontDestroyOnLoad";

        static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        static readonly List<string> s_BuildOrder = new List<string>();
        static readonly List<string> s_Loaded = new List<string> { "Untitled" };
        static readonly List<KeyValuePair<string, LoadSceneMode>> s_PendingNames = new List<KeyValuePair<string, LoadSceneMode>>();
        static readonly List<AsyncOperation> s_PendingOps = new List<AsyncOperation>();
        static string s_Active = "Untitled";
        static string s_Building;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        /// <summary>Stand-in setting: what the named scene holds, built when it loads.</summary>
        public static void RegisterScene(string sceneName, Action build)
        {
            s_Builders[sceneName] = build;
            if (!s_BuildOrder.Contains(sceneName)) { s_BuildOrder.Add(sceneName); }
        }

        internal static string ActiveSceneName { get { return s_Building ?? s_Active; } }

        internal static bool IsLoaded(string name) { return s_Loaded.Contains(name) || name == DontDestroyOnLoadScene; }

        internal static int BuildIndexOf(string name) { return s_BuildOrder.IndexOf(name); }

        internal static string SceneOf(GameObject root)
        {
            return root.m_DontDestroyOnLoad ? DontDestroyOnLoadScene : root.m_SceneName;
        }

        internal static Scene GetSceneByNameOrDontDestroy(GameObject root) { return new Scene(SceneOf(root)); }

        public static int sceneCount { get { return s_Loaded.Count; } }

        public static int sceneCountInBuildSettings { get { return s_BuildOrder.Count; } }

        public static Scene GetActiveScene() { return new Scene(s_Active); }

        public static Scene GetSceneAt(int index) { return new Scene(s_Loaded[index]); }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(int sceneBuildIndex) { LoadScene(s_BuildOrder[sceneBuildIndex], LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            s_PendingNames.Add(new KeyValuePair<string, LoadSceneMode>(sceneName, mode));
            s_PendingOps.Add(null);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            s_PendingNames.Add(new KeyValuePair<string, LoadSceneMode>(sceneName, mode));
            s_PendingOps.Add(op);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            // Unloads at once and completes before returning, whereas in Unity the unload finishes
            // in a later frame.
            Unload(sceneName);
            op.Complete();
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene) { return UnloadSceneAsync(scene.name); }

        public static bool UnloadScene(string sceneName) { return Unload(sceneName); }

        static bool Unload(string sceneName)
        {
            // Any loaded scene, the only one included, is unloaded here; Unity refuses to unload
            // the last loaded scene.
            if (!s_Loaded.Contains(sceneName)) { return false; }
            foreach (GameObject root in new Scene(sceneName).GetRootGameObjects())
            {
                root.DestroyNow();
            }
            s_Loaded.Remove(sceneName);
            if (s_Active == sceneName && s_Loaded.Count > 0) { s_Active = s_Loaded[0]; }
            sceneUnloaded?.Invoke(new Scene(sceneName));
            return true;
        }

        internal static void ProcessPendingLoads()
        {
            while (s_PendingNames.Count > 0)
            {
                KeyValuePair<string, LoadSceneMode> load = s_PendingNames[0];
                AsyncOperation op = s_PendingOps[0];
                s_PendingNames.RemoveAt(0);
                s_PendingOps.RemoveAt(0);
                LoadNow(load.Key, load.Value);
                op?.Complete();
            }
        }

        static void LoadNow(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (string loaded in s_Loaded.ToArray()) { Unload(loaded); }
                s_Active = sceneName;
                Time.MarkLevelLoad();
            }
            if (!s_Loaded.Contains(sceneName)) { s_Loaded.Add(sceneName); }
            if (s_Builders.TryGetValue(sceneName, out Action build))
            {
                string previous = s_Building;
                s_Building = sceneName;
                try { build(); }
                finally { s_Building = previous; }
            }
            else
            {
                // Unity would log an error and load nothing for a scene not in Build Settings;
                // this stub loads any name, empty if unregistered.
                Debug.Log("Scene '" + sceneName + "' has no content in the stand-in; it loads empty.");
            }
            sceneLoaded?.Invoke(new Scene(sceneName), mode);
        }

        internal static void ResetScenes()
        {
            s_Loaded.Clear();
            s_Loaded.Add("Untitled");
            s_Active = "Untitled";
            s_PendingNames.Clear();
            s_PendingOps.Clear();
        }
    }
}
