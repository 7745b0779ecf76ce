/*
 * Shows an energy-type icon whose look comes from two Animator integers, the energy type and a
 * display state. Setup stores both as ints, and ApplyState pushes them, again on every enable,
 * only when an Animator is assigned and initialized.
 */
using UnityEngine;

public class ButtonEnergyType : MonoBehaviour
{
    public enum EState
    {
        NormalEmpty,
        NormalFilled,
        Undiscovered,
        Sufficient,
        Insufficient,
        Unavailable,
        Normal,
        NotFilled,
        NotYetMet,
        Unknown
    }

    public static readonly string ENERGY = "EnergyType";

    public static readonly string STATE = "State";

    [SerializeField]
    private Animator m_Animator;

    private int m_EnergyType;

    private int m_State;

    public void Setup(EEnergyTypeUI aEnergyType, EState aState)
    {
        m_EnergyType = (int)aEnergyType;
        m_State = (int)aState;
        ApplyState();
    }

    private void OnEnable()
    {
        ApplyState();
    }

    private void ApplyState()
    {
        if (m_Animator != null && m_Animator.isInitialized)
        {
            m_Animator.SetInteger(ENERGY, m_EnergyType);
            m_Animator.SetInteger(STATE, m_State);
        }
    }
}
