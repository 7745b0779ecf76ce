using System;
using UnityEngine;

/// <summary>
/// Icon between two neighbouring clusters whose races are in tension. It shows the tension state
/// (Warning, Danger) reported for its two races by UPDATE_RACE_TENSION_STATE and goes back to its
/// pool once the tension is over or one race is destroyed, telling its owner first.
/// </summary>
public class TensionIcon : MonoBehaviour, ICDReportListener
{
    [SerializeField] private Animator m_Animator;

    private string m_FirstRaceId;
    private string m_SecondRaceId;
    private bool m_IsActive;

    public PoolObject PoolObject { get; set; }
    public int FirstClusterId { get; private set; }
    public int SecondClusterId { get; private set; }

    public event Action<TensionIcon> OnTensionIconReturnedToPool;

    public void Setup(int aFirstClusterId, int aSecondClusterId, string aFirstRaceId, string aSecondRaceId)
    {
        FirstClusterId = aFirstClusterId;
        SecondClusterId = aSecondClusterId;
        m_FirstRaceId = aFirstRaceId;
        m_SecondRaceId = aSecondRaceId;
        m_IsActive = true;
        Manager.CDCore.Register(this);
        SetState(ETensionState.Warning);
    }

    private bool IsAbout(string aRaceId, string aOtherRaceId)
    {
        return (aRaceId == m_FirstRaceId && aOtherRaceId == m_SecondRaceId) || (aRaceId == m_SecondRaceId && aOtherRaceId == m_FirstRaceId);
    }

    private void SetState(ETensionState aState)
    {
        if (m_Animator != null && m_Animator.isInitialized)
        {
            m_Animator.SetInteger("State", (int)aState);
        }
    }

    /// <summary>
    /// aAnimate lets the icon play its exit first when an animator plays it; the icon leaves
    /// either way.
    /// </summary>
    public void ReturnToPool(bool aAnimate)
    {
        if (!m_IsActive)
        {
            return;
        }
        m_IsActive = false;
        if (aAnimate)
        {
            SetState(ETensionState.Normal);
        }
        if (Manager.CDCore != null)
        {
            Manager.CDCore.Unregister(this);
        }
        if (OnTensionIconReturnedToPool != null)
        {
            OnTensionIconReturnedToPool(this);
        }
        if (PoolObject != null)
        {
            PoolObject.ReturnToPool();
        }
    }

    public void OnReport(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.UPDATE_RACE_TENSION_STATE:
                if (IsAbout((string)aCDDispatch.m_Params[0], (string)aCDDispatch.m_Params[1]))
                {
                    ETensionState state = (ETensionState)aCDDispatch.m_Params[2];
                    if (state == ETensionState.Normal)
                    {
                        ReturnToPool(true);
                    }
                    else
                    {
                        SetState(state);
                    }
                }
                break;
            case CDDispatchId.GRID_RACE_DESTROY_RACE:
                if (IsAbout((string)aCDDispatch.m_Params[0], (string)aCDDispatch.m_Params[1]))
                {
                    ReturnToPool(false);
                }
                break;
        }
    }
}
