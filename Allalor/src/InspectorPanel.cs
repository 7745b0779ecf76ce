/*
 * Base panel for the shuttle inspector. It joins the dispatcher as both a command and a report
 * listener when UpdatePanel is called, and leaves it when destroyed. Subclasses override OnCommand
 * and OnReport, which do nothing here.
 */
using UnityEngine;

//-------------------------------------------------------------------------
public class InspectorPanel : MonoBehaviour, ICDCommandListener, ICDReportListener
{
    //-------------------------------------------------------------------------
    public virtual void UpdatePanel(ShuttleInspectorScreen aScreen)
    {
        // Overrides must call this base method to get registered.
        RegisterEvents();
    }

    protected virtual void OnDestroy()
    {
        UnregisterEvents();
    }

    //-----
    private void RegisterEvents()
    {
        Manager.CDCore.Register((ICDCommandListener)this);
        Manager.CDCore.Register((ICDReportListener)this);
    }

    private void UnregisterEvents()
    {
        Manager.CDCore.Unregister((ICDCommandListener)this);
        Manager.CDCore.Unregister((ICDReportListener)this);
    }

    //-------------------------------------------------------------------------
    public virtual void OnCommand(CDDispatch aCDDispatch) { }
    public virtual void OnReport(CDDispatch aCDDispatch) { }
}
