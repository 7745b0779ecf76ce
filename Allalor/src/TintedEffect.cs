using UnityEngine;

/// <summary>
/// An effect tinted with an energy's colour: its renderers' materials and its particles.
/// </summary>
public class TintedEffect : MonoBehaviour
{
    [SerializeField] private Renderer[] m_Renderers = new Renderer[0];
    [SerializeField] private ParticleSystem[] m_Particles = new ParticleSystem[0];

    public Color Color { get; private set; }

    public void SetColor(Color aColor)
    {
        Color = aColor;
        for (int i = 0; i < m_Renderers.Length; i++)
        {
            m_Renderers[i].material.color = aColor;
        }
        for (int i = 0; i < m_Particles.Length; i++)
        {
            ParticleSystem.ColorOverLifetimeModule colorModule = m_Particles[i].colorOverLifetime;
            colorModule.color = new ParticleSystem.MinMaxGradient(aColor);
        }
    }
}
