/*
 * Short-lived popup for a currency gain. Setup sets the animator type and the amount text, stores
 * the completion callback and registers a per-frame update. Once m_Duration seconds have built up,
 * the callback runs and the object destroys itself, and OnDestroy removes the update registration.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class CurrencyFeedback : MonoBehaviour
{
    public enum EType
    {
        SoftCurrency,
        HardCurrency,
        CardCurrency
    }

    [SerializeField]
    private Animator m_Animator;
    [SerializeField]
    private TextMeshProUGUI m_TxtAmount;
    [SerializeField]
    private float m_Duration;

    private EType m_Type;
    private float m_Counter;
    private Action m_OnComplete;

    private void OnDestroy()
    {
        if (Manager.Update != null)
        {
            Manager.Update.Unregister(EUpdateType.Normal, OnUpdate);
        }
    }

    /// <summary>
    /// Reapplies the stored type on enable, because SetAnimatorInteger skips the call while the
    /// animator is not yet initialized.
    /// </summary>
    private void OnEnable()
    {
        SetType(m_Type);
    }

    private void OnUpdate()
    {
        // Elapsed time is counted from Setup's registration, not from enabling.
        m_Counter += Time.deltaTime;
        if (m_Counter >= m_Duration)
        {
            m_OnComplete();
            Destroy(gameObject);
        }
    }

    private void SetType(EType aType)
    {
        m_Type = aType;
        SetAnimatorInteger("Type", (int)m_Type);
    }

    private void SetAnimatorInteger(string aId, int aValue)
    {
        if (m_Animator.isInitialized)
        {
            m_Animator.SetInteger(aId, aValue);
        }
    }

    public void Setup(CurrencyFeedbackData aData, Action aOnComplete)
    {
        SetType(aData.m_Type);
        // Amount text uses thousands grouping from FormatUtil.
        m_TxtAmount.text = FormatUtil.SpacedThousandsInteger(aData.m_Amount);
        m_OnComplete = aOnComplete;
        Manager.Update.Register(EUpdateType.Normal, OnUpdate);
    }
}
