using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A shuttle's energy: the bar and the "energy / max" text, kept up to date from
/// SHUTTLE_ENERGY_CHANGE, and optionally the cost of an action in energy (shown in the "not
/// enough" state when the shuttle can't pay it).
/// </summary>
public class ShuttleEnergyPanel : MonoBehaviour, ICDReportListener
{
    /// <summary>
    /// What the energy text shows: the energy over its maximum, or nothing.
    /// </summary>
    public enum EEnergyTxt
    {
        EnergyTxt,
        None
    }

    [SerializeField] private Image m_EnergyBar;
    [SerializeField] private TextMeshProUGUI m_EnergyText;
    [SerializeField] private TextMeshProUGUI m_CostText;
    [SerializeField] private Animator m_Animator;

    private Shuttle m_Shuttle;
    private bool m_ShowMax;
    private EEnergyTxt m_EnergyTxt = EEnergyTxt.EnergyTxt;
    private bool m_DisplayCost;
    private float m_Cost;

    private void Start()
    {
        Manager.CDCore.Register(this);
    }

    private void OnDestroy()
    {
        if (Manager.CDCore != null)
        {
            Manager.CDCore.Unregister(this);
        }
    }

    /// <summary>
    /// aShowMax adds the maximum to the energy text.
    /// </summary>
    public void Setup(Shuttle aShuttle, bool aShowMax)
    {
        m_Shuttle = aShuttle;
        m_ShowMax = aShowMax;
        Refresh();
    }

    public void SetEnergyTxt(EEnergyTxt aEnergyTxt)
    {
        m_EnergyTxt = aEnergyTxt;
        Refresh();
    }

    public void DisplayCost(bool aDisplay, float aCost)
    {
        m_DisplayCost = aDisplay;
        m_Cost = aCost;
        Refresh();
    }

    private void Refresh()
    {
        if (m_Shuttle == null)
        {
            return;
        }

        float energy = m_Shuttle.Energy;
        float maxEnergy = m_Shuttle.MaxEnergy;
        if (m_EnergyBar != null)
        {
            m_EnergyBar.fillAmount = maxEnergy > 0 ? energy / maxEnergy : 0f;
        }
        if (m_EnergyText != null)
        {
            m_EnergyText.text = m_EnergyTxt == EEnergyTxt.None ? string.Empty
                : m_ShowMax ? Mathf.FloorToInt(energy) + "/" + Mathf.FloorToInt(maxEnergy)
                : Mathf.FloorToInt(energy).ToString();
        }
        if (m_CostText != null)
        {
            m_CostText.gameObject.SetActive(m_DisplayCost);
            m_CostText.text = "-" + Mathf.CeilToInt(m_Cost);
        }
        if (m_Animator != null && m_Animator.isInitialized)
        {
            m_Animator.SetBool("DisplayCost", m_DisplayCost);
            m_Animator.SetBool("NotEnough", m_DisplayCost && m_Cost > energy);
        }
    }

    public void OnReport(CDDispatch aCDDispatch)
    {
        if (aCDDispatch.m_DispatchID == CDDispatchId.SHUTTLE_ENERGY_CHANGE && aCDDispatch.m_Params[0] == m_Shuttle)
        {
            Refresh();
        }
    }
}
