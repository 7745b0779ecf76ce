// Stand-in for Unity's particle system and gradients (the Unity engine is not rebuilt here):
// ParticleSystem with its colour-over-lifetime module, MinMaxGradient, Gradient, GradientColorKey
// and GradientAlphaKey. No particles are emitted: Play/Stop set the playing state and the module
// keeps the gradient set on it.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    /// <summary>Colour and alpha keys; a new gradient goes from opaque white to opaque white.</summary>
    [Serializable]
    public class Gradient
    {
        [SerializeField] GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [SerializeField] GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientColorKey[] colorKeys
        {
            get { return (GradientColorKey[])m_ColorKeys.Clone(); }
            set { m_ColorKeys = (GradientColorKey[])value.Clone(); }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); }
            set { m_AlphaKeys = (GradientAlphaKey[])value.Clone(); }
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }
    }

    public class ParticleSystem : Component
    {
        [SerializeField] MinMaxGradient m_ColorOverLifetime = new MinMaxGradient(Color.white);
        /// <summary>
        /// This starts false and changes only through Play and Stop, here or on a parent; in Unity,
        /// a system with Play On Awake, which is on by default, plays once its object is active.
        /// </summary>
        bool m_Playing;

        public bool isPlaying { get { return m_Playing; } }

        [SerializeField] MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);

        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule(this); } }

        public MainModule main { get { return new MainModule(this); } }

        public struct MainModule
        {
            readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system) { m_System = system; }

            public MinMaxGradient startColor
            {
                get { return m_System.m_StartColor; }
                set { m_System.m_StartColor = value; }
            }
        }

        public void Play() { SetPlaying(true); }

        public void Stop() { SetPlaying(false); }

        // As in Unity, the child systems play and stop with their parent.
        void SetPlaying(bool playing)
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true)) { ps.m_Playing = playing; }
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem m_System;

            internal ColorOverLifetimeModule(ParticleSystem system) { m_System = system; }

            public MinMaxGradient color
            {
                get { return m_System.m_ColorOverLifetime; }
                set { m_System.m_ColorOverLifetime = value; }
            }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            [SerializeField] Color m_Color;
            [SerializeField] Gradient m_Gradient;

            public MinMaxGradient(Color color)
            {
                m_Color = color;
                m_Gradient = null;
            }

            public MinMaxGradient(Gradient gradient)
            {
                m_Color = Color.white;
                m_Gradient = gradient;
            }

            public Color color { get { return m_Color; } set { m_Color = value; } }
            public Gradient gradient { get { return m_Gradient; } set { m_Gradient = value; } }

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
            public static implicit operator MinMaxGradient(Gradient gradient) { return new MinMaxGradient(gradient); }
        }
    }
}
