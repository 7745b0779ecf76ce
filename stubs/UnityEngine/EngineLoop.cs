// Stand-in for Unity's player loop (the Unity engine is not rebuilt here). A host (the examples,
// the tests) calls EngineLoop.Step to run one frame on a simulated clock:
//   FixedUpdate, Start of new behaviours, Update, Invoke timers, coroutines (null, WaitForSeconds,
//   nested IEnumerator/Coroutine, AsyncOperation, CustomYieldInstruction), LateUpdate, OnGUI,
//   WaitForEndOfFrame coroutines, then the objects whose Destroy is due.
// Exceptions thrown by the game's messages are logged, as Unity does, and kept in Exceptions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_MethodCache = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>Exceptions thrown from the game's messages and coroutines since the last Reset.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Called once per frame after LateUpdate, before OnGUI (the IMGUI stand-in hooks here).</summary>
        public static event Action OnGUIPhase;

        /// <summary>The frame time used by Run when no other is given.</summary>
        public static float DefaultDeltaTime = 1f / 30f;

        internal static bool InEndOfFrame { get; private set; }

        public static void Step() { Step(DefaultDeltaTime); }

        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            SceneManager.ProcessPendingLoads();

            // FixedUpdate runs exactly once per Step, whatever deltaTime is, while Unity runs it
            // zero or more times per frame to keep pace with Time.fixedDeltaTime. Behaviours that
            // have not started yet also get it here, before the Start pass below, whereas Unity
            // calls Start before a behaviour's first FixedUpdate.
            foreach (MonoBehaviour mb in Snapshot())
            {
                if (Runs(mb)) { Call(mb, "FixedUpdate"); }
            }
            ResumeCoroutines(c => c.Wait is WaitForFixedUpdate);

            foreach (MonoBehaviour mb in Snapshot())
            {
                if (Runs(mb) && !mb.m_Started)
                {
                    mb.m_Started = true;
                    CallStart(mb);
                }
            }

            foreach (MonoBehaviour mb in Snapshot())
            {
                if (Runs(mb) && mb.m_Started) { Call(mb, "Update"); }
            }

            RunInvokes();
            ResumeCoroutines(c => !(c.Wait is WaitForEndOfFrame) && !(c.Wait is WaitForFixedUpdate));

            foreach (MonoBehaviour mb in Snapshot())
            {
                if (Runs(mb) && mb.m_Started) { Call(mb, "LateUpdate"); }
            }

            OnGUIPhase?.Invoke();
            // OnGUI is called once per frame here, while Unity calls it several times per frame,
            // once for each GUI event such as layout and repaint.
            foreach (MonoBehaviour mb in Snapshot())
            {
                if (Runs(mb) && mb.m_Started) { Call(mb, "OnGUI"); }
            }

            InEndOfFrame = true;
            ResumeCoroutines(c => c.Wait is WaitForEndOfFrame);
            InEndOfFrame = false;

            ProcessDestroys();
        }

        public static void Run(int frames) { Run(frames, DefaultDeltaTime); }

        public static void Run(int frames, float deltaTime)
        {
            for (int i = 0; i < frames; i++) { Step(deltaTime); }
        }

        /// <summary>Runs frames until the condition holds; false if it still fails after maxFrames.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames, float deltaTime = -1f)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) { return true; }
                Step(deltaTime < 0f ? DefaultDeltaTime : deltaTime);
            }
            return condition();
        }

        /// <summary>Sends OnApplicationPause(paused) to every active behaviour, as the OS would.</summary>
        public static void SendApplicationPause(bool paused)
        {
            foreach (MonoBehaviour mb in Snapshot())
            {
                if (Runs(mb)) { Call(mb, "OnApplicationPause", paused); }
            }
        }

        public static void SendApplicationFocus(bool focus)
        {
            foreach (MonoBehaviour mb in Snapshot())
            {
                if (Runs(mb)) { Call(mb, "OnApplicationFocus", focus); }
            }
        }

        internal static void SendApplicationQuit()
        {
            foreach (MonoBehaviour mb in Snapshot())
            {
                if (Runs(mb)) { Call(mb, "OnApplicationQuit"); }
            }
        }

        /// <summary>Destroys every object, clears the clock, scenes, queues and recorded exceptions.</summary>
        public static void Reset()
        {
            foreach (GameObject go in GameObject.AllLive())
            {
                if (!go.m_Destroyed && ReferenceEquals(go.transform.parent, null)) { go.DestroyNow(); }
            }
            GameObject.ClearAll();
            s_Behaviours.Clear();
            s_PendingDestroy.Clear();
            Exceptions.Clear();
            Input.ResetInputAxes();
            Application.IsQuitRequested = false;
            Application.absoluteURL = string.Empty;
            GUIRecorder.Clear();
            Time.ResetClock();
            SceneManager.ResetScenes();
        }

        // Lifecycle

        static List<MonoBehaviour> Snapshot()
        {
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
            return s_Behaviours.ToList();
        }

        static bool Runs(MonoBehaviour mb)
        {
            return !mb.m_Destroyed && mb.m_Enabled && mb.m_GameObject.activeInHierarchy;
        }

        internal static void RegisterBehaviour(MonoBehaviour mb)
        {
            s_Behaviours.Add(mb);
        }

        internal static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Call(mb, "Awake");
            }
            if (mb.m_Enabled && !mb.m_EnableCalled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
            {
                mb.m_EnableCalled = true;
                Call(mb, "OnEnable");
            }
        }

        internal static void DisableBehaviour(MonoBehaviour mb)
        {
            if (mb.m_EnableCalled)
            {
                mb.m_EnableCalled = false;
                Call(mb, "OnDisable");
            }
        }

        internal static void DestroyBehaviour(MonoBehaviour mb)
        {
            DisableBehaviour(mb);
            mb.StopAllCoroutines();
            mb.CancelInvoke();
            if (mb.m_Awoken && !mb.m_Destroyed)
            {
                Call(mb, "OnDestroy");
            }
        }

        internal static void OnHierarchyActivated(GameObject root)
        {
            foreach (GameObject go in root.SelfAndDescendants().ToList())
            {
                if (!go.activeInHierarchy) { continue; }
                foreach (Component c in go.ComponentList.ToArray())
                {
                    if (c is MonoBehaviour mb) { AwakeAndEnable(mb); }
                    else if (c is Behaviour b && b.m_Enabled) { b.OnEngineEnable(); }
                }
            }
        }

        internal static void OnHierarchyDeactivated(GameObject root)
        {
            foreach (GameObject go in root.SelfAndDescendants().ToList())
            {
                foreach (Component c in go.ComponentList.ToArray())
                {
                    if (c is MonoBehaviour mb)
                    {
                        DisableBehaviour(mb);
                        mb.StopAllCoroutines();
                    }
                    else if (c is Behaviour b && b.m_Enabled) { b.OnEngineDisable(); }
                }
            }
        }

        static void CallStart(MonoBehaviour mb)
        {
            MethodInfo m = FindMethod(mb.GetType(), "Start", 0);
            if (m == null) { return; }
            try
            {
                object result = m.Invoke(mb, null);
                if (result is IEnumerator routine) { mb.StartCoroutine(routine); }
            }
            catch (TargetInvocationException e) { Report(e.InnerException); }
        }

        static void Call(MonoBehaviour mb, string message, object arg = null)
        {
            MethodInfo m = FindMethod(mb.GetType(), message, arg == null ? 0 : 1);
            if (m == null && arg != null) { m = FindMethod(mb.GetType(), message, 0); arg = null; }
            if (m == null) { return; }
            try
            {
                object result = m.Invoke(mb, arg == null ? null : new[] { arg });
                if (result is IEnumerator routine && mb.m_GameObject.activeInHierarchy) { mb.StartCoroutine(routine); }
            }
            catch (TargetInvocationException e) { Report(e.InnerException); }
        }

        internal static void CallScriptableMessage(ScriptableObject so, string message)
        {
            MethodInfo m = FindMethod(so.GetType(), message, 0);
            if (m == null) { return; }
            try { m.Invoke(so, null); }
            catch (TargetInvocationException e) { Report(e.InnerException); }
        }

        internal static void InvokeMessage(MonoBehaviour mb, string message, object arg)
        {
            Call(mb, message, arg);
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            var key = (type, name, paramCount);
            if (s_MethodCache.TryGetValue(key, out MethodInfo cached)) { return cached; }
            MethodInfo found = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == paramCount && !m.IsAbstract);
                if (found != null) { break; }
            }
            s_MethodCache[key] = found;
            return found;
        }

        // Invoke and coroutines

        static void RunInvokes()
        {
            foreach (MonoBehaviour mb in Snapshot())
            {
                if (mb.m_Invokes.Count == 0 || !mb.m_GameObject.activeInHierarchy) { continue; }
                foreach (MonoBehaviour.InvokeEntry entry in mb.m_Invokes.ToArray())
                {
                    if (entry.Time > Time.time || mb.m_Destroyed) { continue; }
                    if (entry.Repeat > 0f) { entry.Time += entry.Repeat; }
                    else { mb.m_Invokes.Remove(entry); }
                    Call(mb, entry.Method);
                }
            }
        }

        static void ResumeCoroutines(Func<Coroutine, bool> phase)
        {
            foreach (MonoBehaviour mb in Snapshot())
            {
                if (mb.m_Coroutines.Count == 0) { continue; }
                foreach (Coroutine c in mb.m_Coroutines.ToArray())
                {
                    if (c.Finished || mb.m_Destroyed) { continue; }
                    if (phase(c) && c.IsReady()) { c.Advance(); }
                }
                mb.m_Coroutines.RemoveAll(c => c.Finished);
            }
        }

        // Destroy

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void ProcessDestroys()
        {
            foreach (KeyValuePair<Object, float> pair in s_PendingDestroy.ToArray())
            {
                if (pair.Value <= Time.time)
                {
                    s_PendingDestroy.Remove(pair);
                    if (pair.Key) { pair.Key.DestroyNow(); }
                }
            }
        }
    }
}
