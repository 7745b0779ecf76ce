using System.Collections;
using System.Collections.Generic;
using System.Text;
using allalor.common.log;
using UnityEngine;

/// <summary>
/// The command/report bus every module and screen talks through. Delivery is synchronous and
/// re-entrant: a broadcast calls each listener in registration order over a snapshot of the
/// listeners, so handlers may broadcast, register or unregister while it runs. A listener
/// unregistered during a broadcast is not called after that point; one registered during it gets
/// the next broadcasts only. Registering twice is harmless, and destroyed MonoBehaviours that
/// never unregistered are dropped.
/// </summary>
public class CDCore : AbstractManager
{
    private readonly List<ICDCommandListener> m_CommandListeners = new List<ICDCommandListener>();
    private readonly HashSet<ICDCommandListener> m_CommandListenerSet = new HashSet<ICDCommandListener>();
    private readonly List<ICDReportListener> m_ReportListeners = new List<ICDReportListener>();
    private readonly HashSet<ICDReportListener> m_ReportListenerSet = new HashSet<ICDReportListener>();

    /// <summary>
    /// Reports sent from other threads, delivered on the main thread in Update.
    /// </summary>
    private readonly Queue<CDDispatch> m_ThreadSafeReports = new Queue<CDDispatch>();

    #region AbstractManager

    /// <summary>
    /// CDCore registers first, so its own report reaches nobody yet; it calls itself directly
    /// rather than through the Manager getter.
    /// </summary>
    public override void Register()
    {
        Manager.CDCore = this;
        BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, gameObject.name);
    }

    public override IEnumerator Init()
    {
        yield return base.Init();

        BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, "CDCore");
    }

    #endregion

    #region Registration

    public void Register(ICDCommandListener aListener)
    {
        if (aListener != null && m_CommandListenerSet.Add(aListener))
        {
            m_CommandListeners.Add(aListener);
        }
    }

    public void Register(ICDReportListener aListener)
    {
        if (aListener != null && m_ReportListenerSet.Add(aListener))
        {
            m_ReportListeners.Add(aListener);
        }
    }

    /// <summary>
    /// For an object implementing both listener interfaces (an uncast Register(this) would
    /// otherwise be ambiguous): registers it for each interface it implements.
    /// </summary>
    public void Register<T>(T aListener) where T : class
    {
        ICDCommandListener l_CommandListener = aListener as ICDCommandListener;
        if (l_CommandListener != null)
        {
            Register(l_CommandListener);
        }

        ICDReportListener l_ReportListener = aListener as ICDReportListener;
        if (l_ReportListener != null)
        {
            Register(l_ReportListener);
        }
    }

    public void Unregister(ICDCommandListener aListener)
    {
        if (aListener != null && m_CommandListenerSet.Remove(aListener))
        {
            m_CommandListeners.Remove(aListener);
        }
    }

    public void Unregister(ICDReportListener aListener)
    {
        if (aListener != null && m_ReportListenerSet.Remove(aListener))
        {
            m_ReportListeners.Remove(aListener);
        }
    }

    public void Unregister<T>(T aListener) where T : class
    {
        ICDCommandListener l_CommandListener = aListener as ICDCommandListener;
        if (l_CommandListener != null)
        {
            Unregister(l_CommandListener);
        }

        ICDReportListener l_ReportListener = aListener as ICDReportListener;
        if (l_ReportListener != null)
        {
            Unregister(l_ReportListener);
        }
    }

    #endregion

    #region Broadcast

    public void BroadcastCommand(CDDispatchId aDispatchId, params object[] aParams)
    {
        CDDispatch l_Dispatch = new CDDispatch(CDDispatchType.COMMAND, aDispatchId, aParams);
        Trace(l_Dispatch);
        DispatchCommand(l_Dispatch);
    }

    public void BroadcastCommandNoTrace(CDDispatchId aDispatchId, params object[] aParams)
    {
        DispatchCommand(new CDDispatch(CDDispatchType.COMMAND, aDispatchId, aParams));
    }

    public void BroadcastReport(CDDispatchId aDispatchId, params object[] aParams)
    {
        CDDispatch l_Dispatch = new CDDispatch(CDDispatchType.REPORT, aDispatchId, aParams);
        Trace(l_Dispatch);
        DispatchReport(l_Dispatch);
    }

    public void BroadcastReportNoTrace(CDDispatchId aDispatchId, params object[] aParams)
    {
        DispatchReport(new CDDispatch(CDDispatchType.REPORT, aDispatchId, aParams));
    }

    /// <summary>
    /// May be called from any thread (platform callbacks): the report is queued and broadcast on
    /// the main thread at CDCore's next Update.
    /// </summary>
    public void BroadcastReportThreadSafe(CDDispatchId aDispatchId, params object[] aParams)
    {
        lock (m_ThreadSafeReports)
        {
            m_ThreadSafeReports.Enqueue(new CDDispatch(CDDispatchType.REPORT, aDispatchId, aParams));
        }
    }

    private void Update()
    {
        while (true)
        {
            CDDispatch l_Dispatch;
            lock (m_ThreadSafeReports)
            {
                if (m_ThreadSafeReports.Count == 0)
                {
                    return;
                }
                l_Dispatch = m_ThreadSafeReports.Dequeue();
            }
            BroadcastReport(l_Dispatch.m_DispatchID, l_Dispatch.m_Params);
        }
    }

    private void DispatchCommand(CDDispatch aDispatch)
    {
        Dispatch(m_CommandListeners, m_CommandListenerSet, aListener => aListener.OnCommand(aDispatch));
    }

    private void DispatchReport(CDDispatch aDispatch)
    {
        Dispatch(m_ReportListeners, m_ReportListenerSet, aListener => aListener.OnReport(aDispatch));
    }

    /// <summary>
    /// Calls each listener of a snapshot that is still registered when its turn comes; a destroyed
    /// one is unregistered instead.
    /// </summary>
    private static void Dispatch<T>(List<T> aListeners, HashSet<T> aListenerSet, System.Action<T> aCall)
    {
        T[] l_Snapshot = aListeners.ToArray();
        for (int i = 0; i < l_Snapshot.Length; i++)
        {
            T l_Listener = l_Snapshot[i];
            if (!aListenerSet.Contains(l_Listener))
            {
                continue;
            }
            if (IsDestroyed(l_Listener))
            {
                aListenerSet.Remove(l_Listener);
                aListeners.Remove(l_Listener);
                continue;
            }
            aCall(l_Listener);
        }
    }

    /// <summary>
    /// A MonoBehaviour destroyed without unregistering compares equal to null.
    /// </summary>
    private static bool IsDestroyed(object aListener)
    {
        Object l_UnityObject = aListener as Object;
        return !ReferenceEquals(l_UnityObject, null) && l_UnityObject == null;
    }

    private static void Trace(CDDispatch aDispatch)
    {
        StringBuilder l_Line = new StringBuilder("CDCore :: ");
        l_Line.Append(aDispatch.m_DispatchType).Append(" :: ").Append(aDispatch.m_DispatchID);
        for (int i = 0; i < aDispatch.m_Params.Length; i++)
        {
            l_Line.Append(i == 0 ? " [" : ", ").Append(Describe(aDispatch.m_Params[i]));
        }
        if (aDispatch.m_Params.Length > 0)
        {
            l_Line.Append(']');
        }
        Debug.Log(l_Line.ToString(), LogLevel.Debug);
    }

    private static string Describe(object aParam)
    {
        if (aParam == null)
        {
            return "null";
        }
        Object l_UnityObject = aParam as Object;
        if (!ReferenceEquals(l_UnityObject, null))
        {
            return l_UnityObject == null ? "null" : l_UnityObject.GetType().Name + "(" + l_UnityObject.name + ")";
        }
        return aParam.ToString();
    }

    #endregion
}
