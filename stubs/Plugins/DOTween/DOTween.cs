// Stand-in for DOTween (DG.Tweening, the tween engine plug-in; not rebuilt here): tweens really
// move their targets over the engine stand-in's clock (Time.deltaTime), ticked each frame by a
// hidden DontDestroyOnLoad runner. Only what the game uses: Transform.DOMove, Slider.DOValue,
// DOTween.Sequence/Append, SetEase (Linear, InOutQuad; OutQuad is DOTween's default), SetId,
// OnUpdate, Kill (on a tween, by id or target, DOKill). A tween whose target is destroyed is killed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        OutQuad,
        InOutQuad
    }

    public abstract class Tween
    {
        internal object m_Id;
        internal object m_Target;
        internal Ease m_Ease = Ease.OutQuad;
        internal TweenCallback m_OnUpdate;
        internal bool m_Killed;
        internal bool m_Completed;
        internal bool m_Nested;
        float m_Elapsed;

        internal abstract float Duration { get; }

        /// <summary>Moves the tween to a time in [0, Duration] and fires OnUpdate.</summary>
        internal abstract void Goto(float aTime);

        internal bool TargetDestroyed
        {
            get { return m_Target is UnityEngine.Object lObject && !lObject; }
        }

        /// <summary>Kills the tween; with aComplete it first jumps to its end.</summary>
        public void Kill(bool aComplete = false)
        {
            if (m_Killed)
            {
                return;
            }
            if (aComplete && !m_Completed && !TargetDestroyed)
            {
                Goto(Duration);
            }
            m_Killed = true;
        }

        internal void Tick(float aDeltaTime)
        {
            m_Elapsed += aDeltaTime;
            Goto(Math.Min(m_Elapsed, Duration));
        }

        internal static float Evaluate(Ease aEase, float aTime)
        {
            switch (aEase)
            {
                case Ease.Linear:
                    return aTime;
                case Ease.InOutQuad:
                    return aTime < 0.5f ? 2f * aTime * aTime : -1f + (4f - 2f * aTime) * aTime;
                default:
                    return -aTime * (aTime - 2f);
            }
        }
    }

    /// <summary>A tween of one value: the start is read when the tween starts, as DOTween does.</summary>
    public sealed class Tweener : Tween
    {
        readonly float m_Duration;
        readonly Func<Action<float>> m_Start;
        Action<float> m_Apply;

        internal Tweener(object aTarget, float aDuration, Func<Action<float>> aStart)
        {
            m_Target = aTarget;
            m_Duration = Math.Max(0f, aDuration);
            m_Start = aStart;
        }

        internal override float Duration { get { return m_Duration; } }

        internal override void Goto(float aTime)
        {
            if (m_Completed || m_Killed)
            {
                return;
            }
            if (TargetDestroyed)
            {
                m_Killed = true;
                return;
            }
            if (m_Apply == null)
            {
                m_Apply = m_Start();
            }
            float lProgress = m_Duration <= 0f ? 1f : Mathf.Clamp01(aTime / m_Duration);
            m_Apply(Evaluate(m_Ease, lProgress));
            m_Completed = aTime >= m_Duration;
            m_OnUpdate?.Invoke();
        }
    }

    /// <summary>Tweens played one after the other.</summary>
    public sealed class Sequence : Tween
    {
        readonly List<Tween> m_Tweens = new List<Tween>();
        readonly List<float> m_Starts = new List<float>();
        float m_Duration;

        internal Sequence()
        {
            m_Ease = Ease.Linear;
        }

        internal override float Duration { get { return m_Duration; } }

        public Sequence Append(Tween aTween)
        {
            DOTween.Remove(aTween);
            aTween.m_Nested = true;
            m_Starts.Add(m_Duration);
            m_Tweens.Add(aTween);
            m_Duration += aTween.Duration;
            return this;
        }

        internal override void Goto(float aTime)
        {
            if (m_Completed || m_Killed)
            {
                return;
            }
            for (int i = 0; i < m_Tweens.Count && !m_Killed; i++)
            {
                if (aTime >= m_Starts[i])
                {
                    m_Tweens[i].Goto(Math.Min(aTime - m_Starts[i], m_Tweens[i].Duration));
                }
            }
            m_Completed = aTime >= m_Duration;
            m_OnUpdate?.Invoke();
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> s_Tweens = new List<Tween>();
        static DOTweenRunner s_Runner;

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        /// <summary>Kills the running tweens whose id or target is aTargetOrId; returns how many.</summary>
        public static int Kill(object aTargetOrId, bool aComplete = false)
        {
            int lCount = 0;
            foreach (Tween lTween in s_Tweens.ToArray())
            {
                if (!lTween.m_Killed && (Equals(lTween.m_Id, aTargetOrId) || Equals(lTween.m_Target, aTargetOrId)))
                {
                    lTween.Kill(aComplete);
                    lCount++;
                }
            }
            s_Tweens.RemoveAll(t => t.m_Killed);
            return lCount;
        }

        internal static T Add<T>(T aTween) where T : Tween
        {
            if (!s_Runner)
            {
                GameObject lRunner = new GameObject("[DOTween]");
                lRunner.hideFlags = HideFlags.HideAndDontSave;
                UnityEngine.Object.DontDestroyOnLoad(lRunner);
                s_Runner = lRunner.AddComponent<DOTweenRunner>();
            }
            s_Tweens.Add(aTween);
            return aTween;
        }

        internal static void Remove(Tween aTween)
        {
            s_Tweens.Remove(aTween);
        }

        /// <summary>One frame: every running tween advances by the frame time; finished ones go.</summary>
        internal static void Update(float aDeltaTime)
        {
            foreach (Tween lTween in s_Tweens.ToArray())
            {
                if (!lTween.m_Killed)
                {
                    lTween.Tick(aDeltaTime);
                }
            }
            s_Tweens.RemoveAll(t => t.m_Killed || t.m_Completed);
        }

        /// <summary>The runner goes with the engine's objects (EngineLoop.Reset): so do the tweens.</summary>
        internal static void RunnerDestroyed(DOTweenRunner aRunner)
        {
            if (ReferenceEquals(aRunner, s_Runner))
            {
                s_Tweens.Clear();
                s_Runner = null;
            }
        }
    }

    /// <summary>Hidden behaviour that ticks the tweens in the player loop's Update.</summary>
    internal sealed class DOTweenRunner : MonoBehaviour
    {
        void Update()
        {
            DOTween.Update(Time.deltaTime);
        }

        void OnDestroy()
        {
            DOTween.RunnerDestroyed(this);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T aTween, Ease aEase) where T : Tween
        {
            aTween.m_Ease = aEase;
            return aTween;
        }

        public static T SetId<T>(this T aTween, object aId) where T : Tween
        {
            aTween.m_Id = aId;
            return aTween;
        }

        public static T OnUpdate<T>(this T aTween, TweenCallback aAction) where T : Tween
        {
            aTween.m_OnUpdate = aAction;
            return aTween;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform aTarget, Vector3 aEndValue, float aDuration)
        {
            return DOTween.Add(new Tweener(aTarget, aDuration, () =>
            {
                Vector3 lFrom = aTarget.position;
                return k => aTarget.position = Vector3.LerpUnclamped(lFrom, aEndValue, k);
            }));
        }

        /// <summary>Kills the running tweens of this transform; returns how many.</summary>
        public static int DOKill(this Component aTarget, bool aComplete = false)
        {
            return DOTween.Kill(aTarget, aComplete);
        }
    }
}
