using UnityEngine;

/// <summary>
/// Recolours the tile spawn and despawn particles by remapping authored gradients between two
/// colours.
/// </summary>
public class TileCreateDestroyColor : MonoBehaviour
{
    // --------------------------------------------------------------------------------------------
    // Serializable properties.
    // --------------------------------------------------------------------------------------------
    [SerializeField] private Color      m_ColorIn   = Color.black;
    [SerializeField] private Color      m_ColorOut  = Color.white;
    public MainParticleSystems   mainParticles;
    public DetailParticleSystems detailParticles;

    // --------------------------------------------------------------------------------------------
    // Non-serializable properties.
    // --------------------------------------------------------------------------------------------
    [HideInInspector] public Gradient remappedMainGradient;
    [HideInInspector] public Gradient remappedDetailGradient;

    private GradientColorKey[] rmk;
    private GradientColorKey[] rdk; 


    // --------------------------------------------------------------------------------------------
    // Private methods.
    // --------------------------------------------------------------------------------------------
    // Use this for initialization
    private void Start()
    {
        // We only call the setup method because the effect will already have an association to the material, at least at runtime
        // Therefore, it would generate a separate material instance, duplicating the original purely for the GUI representation
        SetupColors();
    }


    public void SetColorIn(Color aColor)
    {
        m_ColorIn = aColor;
        SetupColors();
    }

    public void SetColorOut(Color aColor)
    {
        m_ColorOut = aColor;
        SetupColors();
    }

    private void SetupColors()
    {
        // Key arrays are read from the authored gradients; those gradients are never written here,
        // so repeated calls remap from the same source.
        GradientColorKey[] mck = mainParticles.mainColorOverLife.colorKeys;
        GradientColorKey[] dck = detailParticles.detailColorOverLife.colorKeys;

        GradientAlphaKey[] mak = mainParticles.mainColorOverLife.alphaKeys;
        GradientAlphaKey[] dak = detailParticles.detailColorOverLife.alphaKeys;

        rmk = new GradientColorKey[mck.Length];
        rdk = new GradientColorKey[dck.Length];

        for (int i = 0; i < mck.Length; i++)
        {
            // Remap the original colour keys into the destination gradient, using user effect colour
            rmk[i].color = Color.Lerp(m_ColorIn, m_ColorOut, mck[i].color.r);
            rmk[i].time = mck[i].time;
        }

        remappedMainGradient.SetKeys(rmk, mak);

        for (int i = 0; i < dck.Length; i++)
        {
            // Remap the original colour keys into the destination gradient, using user effect colour
            rdk[i].color = Color.Lerp(m_ColorIn, m_ColorOut, dck[i].color.r);
            rdk[i].time = dck[i].time;
        }

        remappedDetailGradient.SetKeys(rdk, dak);

        for (int i = 0; i < mainParticles.mainSystems.Length; i++)
        {
            // Now apply this remapped gradient
            ParticleSystem.ColorOverLifetimeModule col = mainParticles.mainSystems[i].colorOverLifetime;
            col.color = remappedMainGradient;
        }

        for (int i = 0; i < detailParticles.detailSystems.Length; i++)
        {
            // Now apply this remapped gradient
            ParticleSystem.ColorOverLifetimeModule col = detailParticles.detailSystems[i].colorOverLifetime;
            col.color = remappedDetailGradient;
        }
    }

    [System.Serializable]
    public class MainParticleSystems
    {
        public Gradient mainColorOverLife;

        public ParticleSystem[] mainSystems;
    }

    [System.Serializable]
    public class DetailParticleSystems
    {
        public Gradient detailColorOverLife;

        public ParticleSystem[] detailSystems;
    }
}
