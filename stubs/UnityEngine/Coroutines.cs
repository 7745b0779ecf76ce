// Stand-in for Unity's coroutine types (the Unity engine is not rebuilt here): Coroutine,
// YieldInstruction, WaitForSeconds, WaitForSecondsRealtime, WaitForEndOfFrame, WaitForFixedUpdate,
// WaitUntil, WaitWhile, CustomYieldInstruction and AsyncOperation. EngineLoop resumes them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        readonly MonoBehaviour m_Owner;
        int m_YieldFrame;
        float m_WaitUntilTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            Root = routine;
            m_Stack.Push(routine);
        }

        internal IEnumerator Root { get; }
        internal string MethodName { get; set; }
        internal object Wait { get; private set; }
        internal bool Finished { get; private set; }

        internal void Stop()
        {
            Finished = true;
            m_Stack.Clear();
        }

        internal bool IsReady()
        {
            object wait = Wait;
            switch (wait)
            {
                case Coroutine other:
                    return other.Finished;
                case WaitForSeconds _:
                    return Time.frameCount > m_YieldFrame && Time.time >= m_WaitUntilTime;
                case AsyncOperation op:
                    return op.isDone && Time.frameCount > m_YieldFrame;
                case WaitForEndOfFrame _:
                    return !(Time.frameCount == m_YieldFrame && m_YieldInEndOfFrame);
                default:
                    return Time.frameCount > m_YieldFrame;
            }
        }

        bool m_YieldInEndOfFrame;

        internal void Advance()
        {
            while (!Finished)
            {
                if (m_Stack.Count == 0)
                {
                    Finished = true;
                    return;
                }
                IEnumerator top = m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Finished = true;
                    EngineLoop.Report(e);
                    return;
                }
                if (Finished) { return; }
                if (!moved)
                {
                    m_Stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    m_Stack.Push(nested);
                    continue;
                }
                Wait = current;
                m_YieldFrame = Time.frameCount;
                m_YieldInEndOfFrame = EngineLoop.InEndOfFrame;
                if (current is WaitForSeconds wfs)
                {
                    m_WaitUntilTime = Time.time + wfs.m_Seconds;
                }
                return;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext() { return keepWaiting; }

        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_WaitUntil;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
            m_WaitUntil = Time.realtimeSinceStartup + time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_WaitUntil; } }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }

        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;

        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }

        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        bool m_IsDone;

        public bool isDone
        {
            get { return m_IsDone; }
        }

        /// <summary>
        /// Here progress jumps straight from 0 to 1 when Complete runs, whereas Unity reports
        /// partial progress while the operation is loading.
        /// </summary>
        public float progress { get { return m_IsDone ? 1f : 0f; } }

        public bool allowSceneActivation { get; set; } = true;

        public int priority { get; set; }

        /// <summary>
        /// This is a plain event, so a handler added after Complete has run is never called. Unity
        /// calls a handler added after completion right away.
        /// </summary>
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            if (m_IsDone) { return; }
            m_IsDone = true;
            completed?.Invoke(this);
        }
    }
}
