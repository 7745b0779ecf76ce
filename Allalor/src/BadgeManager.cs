/*
 * Keeps the list of active badge ids, answers whether any given id is active, and creates badge
 * instances from a prefab. ADD_BADGE_ID and REMOVE_BADGE_ID arrive as commands. Each one updates
 * the list and then rebroadcasts the same id and parameters as a report, so the list has already
 * changed when listeners such as BadgeElement re-evaluate. The list is copied into and out of the
 * saved GameState.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BadgeManager : AbstractManager, ICDCommandListener, ISave
{
    #region Fields

    [SerializeField]
    private GameObject m_BadgePrefab;

    /// <summary>
    /// Duplicates are kept: adding the same id twice stores it twice, so a single non-forced remove
    /// leaves it active.
    /// </summary>
    private List<string> m_ActiveBadgeIdList = new List<string>();
    #endregion

    #region Main Methods

    public override void Register()
    {
        Manager.Badge = this;
        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, "BadgeManager");
    }

    public override IEnumerator Init()
    {
        Manager.CDCore.Register(this);
        Manager.Save.Register(this);

        yield return base.Init();

        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, "BadgeManager");
    }

    void OnDestroy()
    {
        if(Manager.CDCore != null)
        {
            Manager.CDCore.Unregister(this);
        }
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// True if at least one of the ids is in the list; an empty array returns false.
    /// </summary>
    public bool IsBadgeIdActive(params string[] aIds)
    {
        for (int i = 0; i < aIds.Length; i++)
        {
            if (m_ActiveBadgeIdList.Contains(aIds[i])) return true;
        }
        return false;
    }

    /// <summary>
    /// The instance is created without a parent; the caller parents it.
    /// </summary>
    public GameObject GetBadgeInstance()
    {
       return Instantiate(m_BadgePrefab);
    }

    #endregion

    #region Event Handler

    public void OnCommand(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.ADD_BADGE_ID:
                OnAddBadgeId(aCDDispatch);
                Manager.CDCore.BroadcastReport(aCDDispatch.m_DispatchID, aCDDispatch.m_Params);
                break;
            case CDDispatchId.REMOVE_BADGE_ID:
                OnRemoveBadgeId(aCDDispatch);
                Manager.CDCore.BroadcastReport(aCDDispatch.m_DispatchID, aCDDispatch.m_Params);
                break;
        }
    }
    #endregion

    #region Helper

    private void OnAddBadgeId(CDDispatch aCDDispatch)
    {
        var _BadgeId = (string)aCDDispatch.m_Params[0];
        m_ActiveBadgeIdList.Add(_BadgeId);
    }

    private void OnRemoveBadgeId(CDDispatch aCDDispatch)
    {
        var _BadgeId = (string)aCDDispatch.m_Params[0];
        // The second parameter must be present. A non-forced remove drops one occurrence and a
        // forced one drops all: from [A, A], the first leaves [A] and the second leaves [].
        var _Force = (bool)aCDDispatch.m_Params[1];

        if (_Force)
        {
            m_ActiveBadgeIdList.RemoveAll(aX=>aX==_BadgeId);
        }
        else
        {
            m_ActiveBadgeIdList.Remove(_BadgeId);
        }
        
    }

    #endregion

    #region Save/Load

    public void OnGameStateSaved(ref GameState aGameState)
    {
        //copy of the active badges list
        aGameState.m_ActiveBadgeIdList = new List<string>(m_ActiveBadgeIdList);
    }

    public void OnGameStateLoaded(ref GameState aGameState)
    {
        // A saved state with no list leaves the current list unchanged.
        if (aGameState.m_ActiveBadgeIdList != null)
        {
            m_ActiveBadgeIdList = new List<string>(aGameState.m_ActiveBadgeIdList);
        }
    }

    #endregion
}
