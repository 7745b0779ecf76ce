using UnityEngine;

/// <summary>
/// Production indicator above a habitat: its level, and the "full" and "done" exclamations
/// (shown while productions wait full or done). DisplayFxDone plays the done effect once.
/// </summary>
public class FXGridProducing : MonoBehaviour
{
    [SerializeField] private GameObject m_FullIndicator;
    [SerializeField] private GameObject m_DoneIndicator;
    [SerializeField] private ParticleSystem m_DoneEffect;

    public int ProductionLevel { get; private set; }
    public int FullQuantity { get; private set; }
    public int DoneQuantity { get; private set; }

    public void Setup(int aProductionLevel, int aProdFullQty, int aProdDoneQty)
    {
        ProductionLevel = aProductionLevel;
        FullQuantity = aProdFullQty;
        DoneQuantity = aProdDoneQty;
        if (m_FullIndicator != null)
        {
            m_FullIndicator.SetActive(aProdFullQty > 0);
        }
        if (m_DoneIndicator != null)
        {
            m_DoneIndicator.SetActive(aProdFullQty == 0 && aProdDoneQty > 0);
        }
    }

    public void DisplayFxDone()
    {
        if (m_DoneEffect != null)
        {
            m_DoneEffect.Play();
        }
    }
}
