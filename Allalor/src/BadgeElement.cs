/*
 * Shows a badge under m_Container when any of its m_Ids is active in Manager.Badge, and hides it
 * while a tutorial plays. It registers for reports on Start and re-evaluates on tutorial start or
 * finish and on badge add or remove reports. It keeps at most one badge instance and destroys it
 * when it is no longer wanted.
 */
using UnityEngine;

public class BadgeElement : MonoBehaviour, ICDReportListener
{
    #region Fields
    [SerializeField]
    private RectTransform m_Container;
    [SerializeField]
    private string[] m_Ids;

    private GameObject m_Badge;
    #endregion

    #region Main Methods

    void Start()
    {
        Manager.CDCore.Register(this);
        UpdateBadge();
    }

    void OnDestroy()
    {
        // Unregisters only when a core exists, so destruction does not fail on a null core.
        if (Manager.CDCore != null)
        {
            Manager.CDCore.Unregister(this);
        }
    }
    #endregion

    #region Public Methods
    #endregion

    #region Event Handler

    public void OnReport(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.TUTORIAL_STARTED:
            case CDDispatchId.TUTORIAL_FINISHED:
            case CDDispatchId.ADD_BADGE_ID:
            case CDDispatchId.REMOVE_BADGE_ID:
                UpdateBadge();
                break;
        }
    }
    #endregion

    #region Helper

    /// <summary>
    /// update the badge displayed (or not) in the container
    /// </summary>
    void UpdateBadge()
    {
        if (Manager.Tutorial.IsTutorialPlaying)
        {
            if(m_Badge != null)
                Destroy(m_Badge);
            // A playing tutorial removes the badge whatever ids are active.
            return;
        }

        if (Manager.Badge.IsBadgeIdActive(m_Ids))
        {
            // Keeps an already shown badge instead of stacking a second one.
            if (m_Badge == null)
            {
                m_Badge = Manager.Badge.GetBadgeInstance();
                m_Badge.transform.SetParent(m_Container, false);
            }
        }
        else if (m_Badge != null)
        {
            Destroy(m_Badge);
        }
    }
    #endregion
}
