// Stand-in for UnityEngine.GameObject (the Unity engine is not rebuilt here): a named object with
// an ordered list of components (the Transform first), active state, layer and tag. Adding a
// component to an active object runs its Awake and OnEnable at once; Start runs before its first
// Update (see EngineLoop). RequireComponent and DisallowMultipleComponent are honoured.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        static readonly List<GameObject> s_Live = new List<GameObject>();

        internal readonly List<Component> ComponentList = new List<Component>();
        bool m_ActiveSelf = true;
        internal bool m_DontDestroyOnLoad;
        internal bool m_Constructing;
        internal string m_SceneName;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        GameObject(string name, bool constructing)
        {
            this.name = name;
            m_Constructing = constructing;
            m_SceneName = SceneManager.ActiveSceneName;
            s_Live.Add(this);
            AttachComponent(new Transform());
        }

        internal static IEnumerable<GameObject> AllLive()
        {
            return s_Live.ToArray();
        }

        internal static void ClearAll()
        {
            s_Live.Clear();
        }

        public Transform transform
        {
            get { CheckAlive(); return (Transform)ComponentList[0]; }
        }

        public GameObject gameObject { get { return this; } }

        /// <summary>
        /// Any int is kept as the layer here, unlike Unity, which accepts only layers 0 to 31 and
        /// logs an error for others.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws when a tag that
        /// is not defined in the project is set.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool isStatic { get; set; }

        public Scene scene
        {
            get { return SceneManager.GetSceneByNameOrDontDestroy(transform.root.gameObject); }
        }

        /// <summary>
        /// This is a plain string comparison here, while Unity reports an error when aTag is not a
        /// defined tag.
        /// </summary>
        public bool CompareTag(string aTag) { return tag == aTag; }

        // Active state

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || !m_ActiveSelf || m_Constructing) { return false; }
                Transform parent = ((Transform)ComponentList[0]).parent;
                return ReferenceEquals(parent, null) || parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            CheckAlive();
            if (m_ActiveSelf == value) { return; }
            bool wasActive = activeInHierarchy;
            m_ActiveSelf = value;
            bool isActive = activeInHierarchy;
            if (!wasActive && isActive) { EngineLoop.OnHierarchyActivated(this); }
            else if (wasActive && !isActive) { EngineLoop.OnHierarchyDeactivated(this); }
        }

        // Called after a clone is built: runs the lifecycle of what is active.
        internal void ActivateHierarchy()
        {
            foreach (GameObject go in SelfAndDescendants())
            {
                go.m_Constructing = false;
            }
            if (activeInHierarchy) { EngineLoop.OnHierarchyActivated(this); }
        }

        internal IEnumerable<GameObject> SelfAndDescendants()
        {
            yield return this;
            foreach (Transform child in transform.ChildList.ToArray())
            {
                foreach (GameObject go in child.gameObject.SelfAndDescendants())
                {
                    yield return go;
                }
            }
        }

        // Components

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            CheckAlive();
            if (componentType == typeof(Transform)) { return transform; }
            if (componentType == typeof(RectTransform))
            {
                return transform is RectTransform rt ? rt : ReplaceTransform();
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (t != null && GetComponent(t) == null) { AddComponent(t); }
                }
            }
            if (componentType.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(componentType) != null)
            {
                Debug.LogError("Can't add component '" + componentType.Name + "' to " + name + " because such a component is already added to the game object!");
                return null;
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            InitializeSerializedDefaults(c);
            AttachComponent(c);
            if (c is MonoBehaviour mb)
            {
                EngineLoop.RegisterBehaviour(mb);
                if (activeInHierarchy) { EngineLoop.AwakeAndEnable(mb); }
            }
            else if (c is Behaviour b && activeInHierarchy)
            {
                b.OnEngineEnable();
            }
            return c;
        }

        internal void AttachComponent(Component c)
        {
            c.m_GameObject = this;
            c.name = name;
            ComponentList.Add(c);
        }

        RectTransform ReplaceTransform()
        {
            Transform old = transform;
            RectTransform rt = new RectTransform();
            rt.m_GameObject = this;
            rt.name = name;
            rt.TakeOver(old);
            ComponentList[0] = rt;
            old.m_Destroyed = true;
            return rt;
        }

        internal void RemoveComponent(Component c)
        {
            ComponentList.Remove(c);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            // A destroyed GameObject answers null in this stub, unlike Unity, which throws
            // MissingReferenceException.
            if (m_Destroyed) { return null; }
            foreach (Component c in ComponentList)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) { return c; }
            }
            return null;
        }

        public Component GetComponent(string type)
        {
            return ComponentList.FirstOrDefault(c => c.GetType().Name == type);
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            return GetComponents(typeof(T)).Cast<T>().ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponents<T>());
        }

        public Component[] GetComponents(Type type)
        {
            return ComponentList.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)).ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            return GetComponentsInChildren(type, includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInChildren<T>(includeInactive));
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            List<Component> result = new List<Component>();
            CollectInChildren(type, includeInactive, result);
            return result.ToArray();
        }

        void CollectInChildren(Type type, bool includeInactive, List<Component> result)
        {
            if (!includeInactive && !activeInHierarchy) { return; }
            result.AddRange(GetComponents(type));
            foreach (Transform child in transform.ChildList.ToArray())
            {
                child.gameObject.CollectInChildren(type, includeInactive, result);
            }
        }

        public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            return GetComponentsInParent<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            List<T> result = new List<T>();
            for (Transform t = transform; !ReferenceEquals(t, null); t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    result.AddRange(t.gameObject.GetComponents<T>());
                }
            }
            return result.ToArray();
        }

        // Messages

        public void SendMessage(string methodName) { SendMessage(methodName, null); }

        public void SendMessage(string methodName, object value)
        {
            foreach (Component c in ComponentList.ToArray())
            {
                if (c is MonoBehaviour mb) { EngineLoop.InvokeMessage(mb, methodName, value); }
            }
        }

        public void BroadcastMessage(string methodName, object value = null)
        {
            foreach (GameObject go in SelfAndDescendants().ToArray())
            {
                go.SendMessage(methodName, value);
            }
        }

        // Finding

        public static GameObject Find(string name)
        {
            // Only whole names are compared here, so a path such as Parent/Child finds nothing,
            // unlike Unity, which follows it down the hierarchy. When several objects match, the
            // one created earliest among the live ones is returned.
            return s_Live.FirstOrDefault(go => !go.m_Destroyed && go.activeInHierarchy && go.name == name);
        }

        // Cloning and destruction

        internal static GameObject CloneHierarchy(GameObject source, Dictionary<object, object> map)
        {
            GameObject clone = new GameObject(source.name, true);
            clone.m_ActiveSelf = source.m_ActiveSelf;
            clone.layer = source.layer;
            clone.tag = source.tag;
            map[source] = clone;
            if (source.transform is RectTransform)
            {
                clone.ReplaceTransform();
            }
            map[source.transform] = clone.transform;
            foreach (Component c in source.ComponentList)
            {
                if (c is Transform || c.m_Destroyed) { continue; }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.AttachComponent(copy);
                if (copy is Behaviour b && c is Behaviour sb) { b.m_Enabled = sb.m_Enabled; }
                if (copy is MonoBehaviour mb) { EngineLoop.RegisterBehaviour(mb); }
                map[c] = copy;
            }
            foreach (Transform child in source.transform.ChildList)
            {
                GameObject childClone = CloneHierarchy(child.gameObject, map);
                childClone.transform.CopyLocalFrom(child);
                childClone.transform.SetParent(clone.transform, false);
            }
            if (clone.transform is RectTransform rt && source.transform is RectTransform srt)
            {
                rt.CopyRectFrom(srt);
            }
            return clone;
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed) { return; }
            if (activeInHierarchy) { EngineLoop.OnHierarchyDeactivated(this); }
            foreach (Transform child in transform.ChildList.ToArray())
            {
                child.gameObject.DestroyNow();
            }
            foreach (Component c in ComponentList.ToArray())
            {
                if (c is MonoBehaviour mb) { EngineLoop.DestroyBehaviour(mb); }
                c.m_Destroyed = true;
            }
            Transform t = (Transform)ComponentList[0];
            if (!ReferenceEquals(t.parent, null)) { t.parent.ChildList.Remove(t); }
            s_Live.Remove(this);
            base.DestroyNow();
        }
    }
}
