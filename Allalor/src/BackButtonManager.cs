/*
 * Routes the back button to one handler: the newest registered handle in the highest non-empty
 * priority tier. Start builds one list per priority and registers with Manager.CDCore as a report
 * listener. OnDestroy empties the lists and unregisters. The lists change only through
 * RegisterBackButton and UnregisterBackButton, while the sub-menu methods attach or destroy a
 * BackButtonHandle component. An ON_BACK_BUTTON_PRESSED report triggers OnBackButtonPressed, which
 * walks the chosen tier newest first until a handle reports success.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BackButtonManager : AbstractManager, ICDReportListener
{
    /// <summary>
    /// After Start it holds exactly the keys High, Medium and Low, and each list keeps registration
    /// order, so its last element is the newest handle.
    /// </summary>
    private Dictionary<BackButtonHandle.EBackButtonPriority, List<BackButtonHandle>> m_BackButtonHandleDict;

    public override void Register()
    {
    }

    protected void Start()
    {
        CreatebackButtonList();
        RegisterToCDCore();
    }

    protected void OnDestroy()
    {
        ClearBackButtonDataList();
        UnregisterFromCDCore();
    }

    private void CreatebackButtonList()
    {
        m_BackButtonHandleDict = new Dictionary<BackButtonHandle.EBackButtonPriority, List<BackButtonHandle>>();
        m_BackButtonHandleDict[BackButtonHandle.EBackButtonPriority.High] = new List<BackButtonHandle>();
        m_BackButtonHandleDict[BackButtonHandle.EBackButtonPriority.Medium] = new List<BackButtonHandle>();
        m_BackButtonHandleDict[BackButtonHandle.EBackButtonPriority.Low] = new List<BackButtonHandle>();
    }

    private void ClearBackButtonDataList()
    {
        m_BackButtonHandleDict[BackButtonHandle.EBackButtonPriority.High].Clear();
        m_BackButtonHandleDict[BackButtonHandle.EBackButtonPriority.Medium].Clear();
        m_BackButtonHandleDict[BackButtonHandle.EBackButtonPriority.Low].Clear();
        // Removing the keys as well means any later register, unregister or back press throws
        // KeyNotFoundException.
        m_BackButtonHandleDict.Clear();
    }

    private void RegisterToCDCore()
    {
        Manager.CDCore.Register(this);
    }

    private void UnregisterFromCDCore()
    {
        if (Manager.CDCore == null)
        {
            return;
        }
        Manager.CDCore.Unregister(this);
    }

    public void RegisterBackButton(BackButtonHandle aInstance)
    {
        // Start must have run and OnDestroy must not have. A handle registered twice is listed
        // twice, and Remove drops only one entry per call.
        m_BackButtonHandleDict[aInstance.Priority].Add(aInstance);
    }

    public void UnregisterBackButton(BackButtonHandle aInstance)
    {
        m_BackButtonHandleDict[aInstance.Priority].Remove(aInstance);
    }

    public void AddSubMenuBackButton(GameObject aMainObject, EBackButtonHandle aBackButtonId, BackButtonHandle.EBackButtonPriority aPriority = BackButtonHandle.EBackButtonPriority.Medium)
    {
        AddBackButtonHandle(aMainObject, aBackButtonId, aPriority);
    }

    public void RemoveSubMenuBackButton(EBackButtonHandle aBackButtonId, BackButtonHandle.EBackButtonPriority aPriority = BackButtonHandle.EBackButtonPriority.Medium)
    {
        RemoveBackButtonHandle(aBackButtonId, aPriority);
    }

    private void AddBackButtonHandle(GameObject aMainObject, EBackButtonHandle aBackButtonId, BackButtonHandle.EBackButtonPriority aPriority)
    {
        // Only attaches and configures the component. OnBackButtonPressed reads only the lists, so
        // the handle takes part in back presses only once RegisterBackButton is called for it.
        BackButtonHandle newBackButton = aMainObject.AddComponent<BackButtonHandle>();
        newBackButton.Id = aBackButtonId;
        newBackButton.Priority = aPriority;
    }

    private void RemoveBackButtonHandle(EBackButtonHandle aBackButtonId, BackButtonHandle.EBackButtonPriority aPriority)
    {
        BackButtonHandle backButtonToClose = GetBackButtonHandle(aBackButtonId, aPriority);
        if (backButtonToClose == null)
        {
            return;
        }
        Destroy(backButtonToClose);
    }

    private BackButtonHandle GetBackButtonHandle(EBackButtonHandle aBackButtonId, BackButtonHandle.EBackButtonPriority aPriority)
    {
        List<BackButtonHandle> priorityList = m_BackButtonHandleDict[aPriority];
        // Scans newest first, so among handles sharing an Id the latest one wins. Returns null
        // when the tier has no match.
        for (int i = priorityList.Count - 1; i >= 0; i--)
        {
            BackButtonHandle currentBackButtonHandle = priorityList[i];
            if (currentBackButtonHandle.Id == aBackButtonId)
            {
                return currentBackButtonHandle;
            }
        }
        return null;
    }

    public void OnReport(CDDispatch aCDDispatch)
    {
        if (aCDDispatch.m_DispatchID == CDDispatchId.ON_BACK_BUTTON_PRESSED)
        {
            OnBackButtonPressed();
        }
    }

    private void OnBackButtonPressed()
    {
        // Defaults to High, so when all three lists are empty the loop below runs zero times.
        BackButtonHandle.EBackButtonPriority arriorityToExecute = BackButtonHandle.EBackButtonPriority.High;
        if (m_BackButtonHandleDict[BackButtonHandle.EBackButtonPriority.High].Count > 0)
        {
            arriorityToExecute = BackButtonHandle.EBackButtonPriority.High;
        }
        else if (m_BackButtonHandleDict[BackButtonHandle.EBackButtonPriority.Medium].Count > 0)
        {
            arriorityToExecute = BackButtonHandle.EBackButtonPriority.Medium;
        }
        else if (m_BackButtonHandleDict[BackButtonHandle.EBackButtonPriority.Low].Count > 0)
        {
            arriorityToExecute = BackButtonHandle.EBackButtonPriority.Low;
        }

        // Only one tier is tried per press. With High empty and Medium holding [A, B], B runs
        // first, then A only if B returned false. Low is never reached, even when both return
        // false.
        List<BackButtonHandle> backbuttonList = m_BackButtonHandleDict[arriorityToExecute];
        for (int i = backbuttonList.Count - 1; i >= 0; i--)
        {
            BackButtonHandle currentBackButtonHandle = backbuttonList[i];
            bool result = currentBackButtonHandle.ExecuteBackButton();
            if (result)
            {
                break;
            }
        }
    }
}
