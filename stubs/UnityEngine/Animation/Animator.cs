// Stand-in for Unity's animation system (the Unity engine is not rebuilt here): Animator,
// AnimatorControllerParameter, AnimatorClipInfo, AnimationClip, AnimatorUpdateMode,
// AnimationCurve and Keyframe. No animation plays: with no controller asset, the Animator keeps the
// parameters and triggers set on it (a parameter exists once it is set); Play does nothing. As in
// Unity, it is initialized while active and enabled, and disabling it resets the parameter values.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorUpdateMode
    {
        Normal = 0,
        AnimatePhysics = 1,
        UnscaledTime = 2
    }

    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public AnimatorControllerParameterType type { get; set; }
        public float defaultFloat { get; set; }
        public int defaultInt { get; set; }
        public bool defaultBool { get; set; }
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
        public float frameRate { get; set; } = 60f;
    }

    public struct AnimatorClipInfo
    {
        public AnimatorClipInfo(AnimationClip clip, float weight)
        {
            this.clip = clip;
            this.weight = weight;
        }

        public AnimationClip clip { get; }
        public float weight { get; }
    }

    public class Animator : Behaviour
    {
        const string BaseLayer = "Base Layer";

        readonly List<AnimatorControllerParameter> m_Parameters = new List<AnimatorControllerParameter>();
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

        public AnimatorUpdateMode updateMode { get; set; }

        /// <summary>True while the animator is active and enabled, as once Unity has bound it.</summary>
        public bool isInitialized { get { return isActiveAndEnabled; } }

        public int parameterCount { get { return m_Parameters.Count; } }

        public AnimatorControllerParameter[] parameters { get { return m_Parameters.ToArray(); } }

        void Set(string name, AnimatorControllerParameterType type, object value)
        {
            if (string.IsNullOrEmpty(name)) { return; }
            if (!m_Parameters.Any(p => p.name == name))
            {
                m_Parameters.Add(new AnimatorControllerParameter { name = name, type = type });
            }
            m_Values[name] = value;
        }

        T Get<T>(string name)
        {
            return name != null && m_Values.TryGetValue(name, out object v) && v is T t ? t : default(T);
        }

        public void SetFloat(string name, float value) { Set(name, AnimatorControllerParameterType.Float, value); }
        public float GetFloat(string name) { return Get<float>(name); }

        public void SetInteger(string name, int value) { Set(name, AnimatorControllerParameterType.Int, value); }
        public int GetInteger(string name) { return Get<int>(name); }

        public void SetBool(string name, bool value) { Set(name, AnimatorControllerParameterType.Bool, value); }
        public bool GetBool(string name) { return Get<bool>(name); }

        /// <summary>A trigger stays set until ResetTrigger (no transition consumes it here).</summary>
        public void SetTrigger(string name) { Set(name, AnimatorControllerParameterType.Trigger, true); }
        public void ResetTrigger(string name) { Set(name, AnimatorControllerParameterType.Trigger, false); }

        public void Play(string stateName) { }

        /// <summary>No clips exist without a controller asset: an empty array.</summary>
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) { return new AnimatorClipInfo[0]; }

        /// <summary>Only the base layer exists; an unknown name gives -1, as in Unity.</summary>
        public int GetLayerIndex(string layerName) { return layerName == BaseLayer ? 0 : -1; }

        /// <summary>Evaluates the animator by deltaTime: nothing to evaluate here.</summary>
        public void Update(float deltaTime) { }

        void ResetValues()
        {
            foreach (AnimatorControllerParameter p in m_Parameters)
            {
                switch (p.type)
                {
                    case AnimatorControllerParameterType.Float: m_Values[p.name] = p.defaultFloat; break;
                    case AnimatorControllerParameterType.Int: m_Values[p.name] = p.defaultInt; break;
                    default: m_Values[p.name] = p.defaultBool; break;
                }
            }
        }

        internal override void OnEngineDisable() { ResetValues(); }
    }

    [Serializable]
    public struct Keyframe
    {
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time;
            m_Value = value;
            m_InSlope = inTangent;
            m_OutSlope = outTangent;
        }

        [SerializeField] float m_Time;
        [SerializeField] float m_Value;
        [SerializeField] float m_InSlope;
        [SerializeField] float m_OutSlope;

        public float time { get { return m_Time; } set { m_Time = value; } }
        public float value { get { return m_Value; } set { m_Value = value; } }
        public float inTangent { get { return m_InSlope; } set { m_InSlope = value; } }
        public float outTangent { get { return m_OutSlope; } set { m_OutSlope = value; } }
    }

    /// <summary>A curve of keys evaluated with Unity's cubic Hermite interpolation, clamped at its ends.</summary>
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] m_Keys;

        public AnimationCurve() { m_Keys = new Keyframe[0]; }

        public AnimationCurve(params Keyframe[] keys) { m_Keys = (keys ?? new Keyframe[0]).OrderBy(k => k.time).ToArray(); }

        public Keyframe[] keys
        {
            get { return (Keyframe[])m_Keys.Clone(); }
            set { m_Keys = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToArray(); }
        }

        public float Evaluate(float time)
        {
            if (m_Keys.Length == 0) { return 0f; }
            if (time <= m_Keys[0].time) { return m_Keys[0].value; }
            Keyframe last = m_Keys[m_Keys.Length - 1];
            if (time >= last.time) { return last.value; }
            int i = 1;
            while (m_Keys[i].time < time) { i++; }
            Keyframe a = m_Keys[i - 1];
            Keyframe b = m_Keys[i];
            float dt = b.time - a.time;
            if (dt <= 0f) { return b.value; }
            float t = (time - a.time) / dt;
            float t2 = t * t;
            float t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent
                + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * dt * b.inTangent;
        }
    }
}
