using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Compares the crew's power with what a mission or subzone requires: both numbers and the
/// efficiency state (the animator's "Efficiency": 0 below the requirement, 1 at it or above), with
/// the pictures of the shuttle and its first two agents.
/// </summary>
public class PowerEfficiencyPanel : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI m_TxtShuttlePower;
    [SerializeField] private TextMeshProUGUI m_TxtPowerRequirement;
    [SerializeField] private RawImage m_ShuttleImage;
    [SerializeField] private RawImage m_FirstAgentImage;
    [SerializeField] private RawImage m_SecondAgentImage;
    [SerializeField] private Animator m_Animator;

    public TextMeshProUGUI TxtShuttlePower { get { return m_TxtShuttlePower; } }

    public TextMeshProUGUI TxtPowerRequirement { get { return m_TxtPowerRequirement; } }

    /// <summary>
    /// aShowRequirement hides the requirement when false.
    /// </summary>
    public void Setup(int aShuttlePower, int aPowerRequirement, bool aShowRequirement)
    {
        if (m_TxtShuttlePower != null)
        {
            m_TxtShuttlePower.text = aShuttlePower.ToString();
        }
        if (m_TxtPowerRequirement != null)
        {
            m_TxtPowerRequirement.gameObject.SetActive(aShowRequirement);
            m_TxtPowerRequirement.text = aPowerRequirement.ToString();
        }
        if (m_Animator != null && m_Animator.isInitialized)
        {
            m_Animator.SetInteger("Efficiency", aShuttlePower >= aPowerRequirement ? 1 : 0);
        }
    }

    /// <summary>
    /// A null picture hides its image.
    /// </summary>
    public void SetImages(Texture aShuttle, Texture aFirstAgent, Texture aSecondAgent)
    {
        SetImage(m_ShuttleImage, aShuttle);
        SetImage(m_FirstAgentImage, aFirstAgent);
        SetImage(m_SecondAgentImage, aSecondAgent);
    }

    private static void SetImage(RawImage aImage, Texture aTexture)
    {
        if (aImage != null)
        {
            aImage.texture = aTexture;
            aImage.gameObject.SetActive(aTexture != null);
        }
    }
}
