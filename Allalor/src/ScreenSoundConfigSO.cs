using UnityEngine;

/// <summary>
/// The sounds a screen plays when it opens and closes (PLAYSOUND names; empty for none).
/// </summary>
public class ScreenSoundConfigSO : ScriptableObject
{
    [SerializeField]
    private string m_IntroSFX;

    [SerializeField]
    private string m_OutroSFX;

    public string IntroSFX
    {
        get { return m_IntroSFX; }
    }

    public string OutroSFX
    {
        get { return m_OutroSFX; }
    }
}
