// Stand-in for UnityEngine.Object (the Unity engine is not rebuilt here): names, instance ids,
// Unity's "fake null" for destroyed objects, Destroy/DestroyImmediate, Instantiate (a clone of a
// GameObject hierarchy with its serialized fields, references inside the hierarchy remapped),
// DontDestroyOnLoad and FindObjectOfType over the live objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextInstanceId = 1;

        readonly int m_InstanceId;
        string m_Name;
        internal bool m_Destroyed;

        public Object()
        {
            // Ids here count up from 1 for each object made, whereas Unity gives objects created
            // at runtime negative ids.
            m_InstanceId = s_NextInstanceId++;
        }

        public string name
        {
            get { CheckAlive(); return m_Name ?? string.Empty; }
            set { CheckAlive(); m_Name = value; }
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return m_InstanceId; }

        internal void CheckAlive()
        {
            if (m_Destroyed)
            {
                throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it.");
            }
        }

        static bool IsNullOrDestroyed(Object o)
        {
            return ReferenceEquals(o, null) || o.m_Destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNullOrDestroyed(a);
            bool bNull = IsNullOrDestroyed(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNullOrDestroyed(o); }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (ReferenceEquals(other, null) == false && ReferenceEquals(o, null))
            {
                return false;
            }
            return this == o;
        }

        public override int GetHashCode() { return m_InstanceId; }

        public override string ToString()
        {
            // A destroyed object still prints its name and type here, whereas Unity prints null
            // for it.
            return (m_Name ?? string.Empty) + " (" + GetType().FullName + ")";
        }

        // Destruction

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (IsNullOrDestroyed(obj)) { return; }
            EngineLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNullOrDestroyed(obj)) { return; }
            // allowDestroyingAssets is ignored, so any object is destroyed at once, whereas Unity
            // refuses to destroy an asset unless that flag is true.
            obj.DestroyNow();
        }

        internal virtual void DestroyNow()
        {
            m_Destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (ReferenceEquals(go, null) && target is Component c)
            {
                go = c.gameObject;
            }
            if (!ReferenceEquals(go, null))
            {
                go.transform.root.gameObject.m_DontDestroyOnLoad = true;
            }
        }

        // Finding

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            return FindObjectsOfType(type).FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> result = new List<Object>();
            foreach (GameObject go in GameObject.AllLive())
            {
                if (!go.activeInHierarchy) { continue; }
                if (type.IsInstanceOfType(go)) { result.Add(go); continue; }
                foreach (Component c in go.ComponentList)
                {
                    if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled))
                    {
                        result.Add(c);
                    }
                }
            }
            return result.ToArray();
        }

        // Instantiation

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Instantiate(original, parent, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)InstantiateInternal(original, parent, worldPositionStays, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)InstantiateInternal(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)InstantiateInternal(original, parent, true, position, rotation);
        }

        public static Object Instantiate(Object original)
        {
            return InstantiateInternal(original, null, true, null, null);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return InstantiateInternal(original, parent, false, null, null);
        }

        static Object InstantiateInternal(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (IsNullOrDestroyed(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }

            GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (ReferenceEquals(sourceGo, null))
            {
                // Assets (ScriptableObject, materials...): a copy of their serialized fields.
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopySerializedFields(original, copy, new Dictionary<object, object>());
                copy.name = original.name + "(Clone)";
                if (copy is ISerializationCallbackReceiver receiver) { receiver.OnAfterDeserialize(); }
                return copy;
            }

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone = GameObject.CloneHierarchy(sourceGo, map);
            clone.name = sourceGo.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in map.ToList())
            {
                if (pair.Key is Component src && !(src is Transform))
                {
                    CopySerializedFields(src, pair.Value, map);
                }
            }

            clone.transform.CopyLocalFrom(sourceGo.transform);
            if (position.HasValue) { clone.transform.position = position.Value; }
            if (rotation.HasValue) { clone.transform.rotation = rotation.Value; }
            if (!ReferenceEquals(parent, null))
            {
                clone.transform.SetParent(parent, worldPositionStays);
            }
            clone.ActivateHierarchy();

            if (original is Component comp)
            {
                return (Object)map[comp];
            }
            return clone;
        }

        internal static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral) { return false; }
            if (f.IsDefined(typeof(NonSerializedAttribute), true)) { return false; }
            // Only the field's modifiers and attributes are checked, not its type, whereas Unity
            // also skips fields whose type it cannot serialize, such as dictionaries.
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object) && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerializedField(f)) { yield return f; }
                }
            }
            // Serialized fields of the engine's own component types (UI values, colours...).
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                if (t.Assembly != typeof(Object).Assembly) { continue; }
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(SerializeField), true) && !f.IsStatic) { yield return f; }
                }
            }
        }

        // Unity's serializer never leaves a serialized field of a list, array, string or
        // [Serializable] class null on a new component or asset: it builds the default values.
        internal static void InitializeSerializedDefaults(object target, int depth = 0)
        {
            if (depth > 8) { return; }
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null) { continue; }
                Type t = f.FieldType;
                if (t == typeof(string)) { f.SetValue(target, string.Empty); }
                else if (t.IsArray && t.GetArrayRank() == 1) { f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0)); }
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) { f.SetValue(target, Activator.CreateInstance(t)); }
                else if (!t.IsAbstract && !t.IsInterface && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
                    && t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    && t.Assembly != typeof(object).Assembly)
                {
                    object value = Activator.CreateInstance(t, true);
                    InitializeSerializedDefaults(value, depth + 1);
                    f.SetValue(target, value);
                }
            }
        }

        internal static void CopySerializedFields(object source, object target, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in SerializedFields(source.GetType()))
            {
                f.SetValue(target, CloneValue(f.GetValue(source), map));
            }
        }

        static object CloneValue(object value, Dictionary<object, object> map)
        {
            if (value == null) { return null; }
            if (value is Object uo)
            {
                return map.TryGetValue(uo, out object mapped) ? mapped : uo;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is Delegate)
            {
                return value;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) { copy.SetValue(CloneValue(array.GetValue(i), map), i); }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) { list.Add(CloneValue(item, map)); }
                return list;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !type.IsValueType && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                object copy = Activator.CreateInstance(type, true);
                CopySerializedFields(value, copy, map);
                return copy;
            }
            return value;
        }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }
}
