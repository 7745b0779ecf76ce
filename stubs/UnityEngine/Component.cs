// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (the Unity engine is not rebuilt
// here). MonoBehaviour's messages (Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnGUI,
// OnDisable, OnDestroy, OnApplicationPause...) are found by name and called by EngineLoop;
// coroutines and Invoke run on the EngineLoop's simulated clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject
        {
            get { CheckAlive(); return m_GameObject; }
        }

        public Transform transform
        {
            get { CheckAlive(); return m_GameObject.transform; }
        }

        public string tag
        {
            get { return gameObject.tag; }
            set { gameObject.tag = value; }
        }

        public bool CompareTag(string aTag) { return gameObject.CompareTag(aTag); }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public bool TryGetComponent<T>(out T component) { return gameObject.TryGetComponent(out component); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public void GetComponents<T>(List<T> results) { gameObject.GetComponents(results); }
        public Component[] GetComponents(Type type) { return gameObject.GetComponents(type); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return gameObject.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type type) { return gameObject.GetComponentInChildren(type); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { gameObject.GetComponentsInChildren(includeInactive, results); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return gameObject.GetComponentsInParent<T>(includeInactive); }

        public void SendMessage(string methodName, object value = null) { gameObject.SendMessage(methodName, value); }
        public void BroadcastMessage(string methodName, object value = null) { gameObject.BroadcastMessage(methodName, value); }

        internal override void DestroyNow()
        {
            if (m_Destroyed) { return; }
            // Destroying a Transform here destroys its whole game object, whereas Unity refuses
            // and logs an error saying to destroy the game object instead.
            if (this is Transform)
            {
                m_GameObject.DestroyNow();
                return;
            }
            if (this is MonoBehaviour mb)
            {
                EngineLoop.DisableBehaviour(mb);
                EngineLoop.DestroyBehaviour(mb);
            }
            else if (this is Behaviour b)
            {
                b.OnEngineDisable();
            }
            m_GameObject.RemoveComponent(this);
            base.DestroyNow();
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) { return; }
                m_Enabled = value;
                if (m_GameObject == null || !m_GameObject.activeInHierarchy) { return; }
                if (this is MonoBehaviour mb)
                {
                    if (value) { EngineLoop.AwakeAndEnable(mb); }
                    else { EngineLoop.DisableBehaviour(mb); }
                }
                else if (value) { OnEngineEnable(); }
                else { OnEngineDisable(); }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; }
        }

        // Hooks for the engine's own (non-script) behaviours.
        internal virtual void OnEngineEnable() { }
        internal virtual void OnEngineDisable() { }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_EnableCalled;
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();
        internal readonly List<InvokeEntry> m_Invokes = new List<InvokeEntry>();

        internal class InvokeEntry
        {
            public string Method;
            public float Time;
            public float Repeat;
        }

        /// <summary>
        /// In this stub the value is only stored and nothing shown reads it. In Unity, setting it
        /// to false skips the GUILayout layout pass before OnGUI.
        /// </summary>
        public bool useGUILayout { get; set; } = true;

        public static void print(object message) { Debug.Log(message); }

        // Coroutines

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (m_Destroyed || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            m_Coroutines.Add(c);
            c.Advance();
            return c;
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = EngineLoop.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            IEnumerator routine = (IEnumerator)m.Invoke(this, value == null ? null : new[] { value });
            Coroutine c = StartCoroutine(routine);
            if (c != null) { c.MethodName = methodName; }
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) { return; }
            routine.Stop();
            m_Coroutines.Remove(routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in m_Coroutines.ToArray())
            {
                if (c.Root == routine) { StopCoroutine(c); }
            }
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in m_Coroutines.ToArray())
            {
                if (c.MethodName == methodName) { StopCoroutine(c); }
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in m_Coroutines.ToArray())
            {
                c.Stop();
            }
            m_Coroutines.Clear();
        }

        // Invoke

        public void Invoke(string methodName, float time)
        {
            m_Invokes.Add(new InvokeEntry { Method = methodName, Time = UnityEngine.Time.time + time, Repeat = -1f });
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            m_Invokes.Add(new InvokeEntry { Method = methodName, Time = UnityEngine.Time.time + time, Repeat = repeatRate });
        }

        public void CancelInvoke() { m_Invokes.Clear(); }

        public void CancelInvoke(string methodName) { m_Invokes.RemoveAll(i => i.Method == methodName); }

        public bool IsInvoking() { return m_Invokes.Count > 0; }

        public bool IsInvoking(string methodName) { return m_Invokes.Exists(i => i.Method == methodName); }
    }
}
