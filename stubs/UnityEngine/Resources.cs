// Stand-in for UnityEngine.Resources, TextAsset and ScriptableObject (the Unity engine is not
// rebuilt here). Resources.Load reads the Resources folders on disk that the host registers
// (Resources.AddRoot, or UNITY_RESOURCES_PATH, ';'-separated): a TextAsset from any file at the
// path, a ScriptableObject from "<path>.json" (JsonUtility), an asset referenced by path from
// "<path>.json" likewise; a path with no file gives null, as a missing asset does in Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        public TextAsset() : this(string.Empty) { }

        public TextAsset(string text)
        {
            m_Bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
        }

        internal TextAsset(byte[] bytes)
        {
            m_Bytes = bytes;
        }

        public byte[] bytes { get { return m_Bytes; } }

        public string text
        {
            get
            {
                int start = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, start, m_Bytes.Length - start);
            }
        }

        public override string ToString() { return text; }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            InitializeSerializedDefaults(so);
            so.name = string.Empty;
            EngineLoop.CallScriptableMessage(so, "Awake");
            EngineLoop.CallScriptableMessage(so, "OnEnable");
            return so;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        static readonly List<string> s_Roots = new List<string>();
        static readonly Dictionary<(string, Type), Object> s_Cache = new Dictionary<(string, Type), Object>();
        static bool s_EnvRead;

        /// <summary>Stand-in setting: a folder that plays the part of a Resources folder.</summary>
        public static void AddRoot(string folder)
        {
            string full = Path.GetFullPath(folder);
            if (!s_Roots.Contains(full)) { s_Roots.Add(full); }
            s_Cache.Clear();
        }

        public static IReadOnlyList<string> Roots
        {
            get
            {
                if (!s_EnvRead)
                {
                    s_EnvRead = true;
                    string env = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
                    if (!string.IsNullOrEmpty(env))
                    {
                        foreach (string p in env.Split(';')) { AddRoot(p); }
                    }
                }
                return s_Roots;
            }
        }

        internal static string FindFile(string path, params string[] extensions)
        {
            foreach (string root in Roots)
            {
                string basePath = Path.Combine(root, path.Replace('\\', '/'));
                foreach (string ext in extensions)
                {
                    if (File.Exists(basePath + ext)) { return basePath + ext; }
                }
                string dir = Path.GetDirectoryName(basePath);
                if (extensions.Contains("*") && Directory.Exists(dir))
                {
                    string file = Directory.GetFiles(dir, Path.GetFileName(basePath) + ".*")
                        .Where(f => !f.EndsWith(".meta", StringComparison.Ordinal))
                        .OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
                    if (file != null) { return file; }
                }
            }
            return null;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) { return null; }
            var key = (path, systemTypeInstance);
            if (s_Cache.TryGetValue(key, out Object cached) && cached) { return cached; }
            Object loaded = LoadUncached(path, systemTypeInstance);
            if (loaded != null) { s_Cache[key] = loaded; }
            return loaded;
        }

        static Object LoadUncached(string path, Type type)
        {
            // With Object as the type, any file at the path comes back as a TextAsset of its raw
            // bytes, whereas Unity returns whatever asset type is stored there.
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                string file = FindFile(path, "", "*");
                if (file == null) { return null; }
                return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
            }
            // Unity would load a prefab here, or the named component on its root object; this stub
            // returns null for every GameObject or Component type.
            if (typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type))
            {
                // Prefabs are engine assets; none are written here.
                return null;
            }
            string json = FindFile(path, ".json", ".asset");
            if (json == null) { return null; }
            Object asset = typeof(ScriptableObject).IsAssignableFrom(type)
                ? ScriptableObject.CreateInstance(type)
                : (Object)Activator.CreateInstance(type, true);
            JsonUtility.FromJsonOverwrite(File.ReadAllText(json), asset);
            asset.name = Path.GetFileNameWithoutExtension(json);
            return asset;
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // Loads at once and completes the request before returning, unlike Unity, where the
            // request completes in a later frame.
            ResourceRequest request = new ResourceRequest { asset = Load(path, type) };
            request.Complete();
            return request;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return LoadAll(path, typeof(T)).Cast<T>().ToArray();
        }

        public static Object[] LoadAll(string path, Type type)
        {
            List<Object> result = new List<Object>();
            foreach (string root in Roots)
            {
                string dir = Path.Combine(root, path);
                if (!Directory.Exists(dir)) { continue; }
                foreach (string file in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
                {
                    string rel = Path.Combine(path, Path.GetFileNameWithoutExtension(file));
                    Object o = Load(rel, type);
                    if (o != null) { result.Add(o); }
                }
            }
            return result.ToArray();
        }

        public static T GetBuiltinResource<T>(string path) where T : Object
        {
            return (T)GetBuiltinResource(typeof(T), path);
        }

        public static Object GetBuiltinResource(Type type, string path)
        {
            // Makes a fresh empty instance named after the path, unlike Unity, which returns one
            // of its own built-in assets.
            Object o = (Object)Activator.CreateInstance(type, true);
            o.name = Path.GetFileNameWithoutExtension(path);
            return o;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            // Only drops the cache entries that point at the asset; Unity frees the asset's loaded
            // data instead.
            foreach (var pair in s_Cache.Where(p => ReferenceEquals(p.Value, assetToUnload)).ToList())
            {
                s_Cache.Remove(pair.Key);
            }
        }
    }
}
