/// <summary>
/// Open a View
/// </summary>
public class TutorialOpenPanelStep : TutorialStep<DTutorialOpenPanelStep> 
{
    #region CONSTRUCTORS
    public TutorialOpenPanelStep(DTutorialOpenPanelStep aTemplate) : base(aTemplate)
    {
    }
    #endregion

    #region METHODS
    public override void Execute()
    {
        base.Execute();
        // The step waits after broadcasting; it finishes only when an OPEN_PANEL dispatch for the
        // same panel reaches OnReport.
        Manager.CDCore.BroadcastCommand(CDDispatchId.OPEN_PANEL, Data.PanelToOpen, Data.PanelData);
    }

    public override void OnReport(CDDispatch aCDDispatch)
    {
        CDDispatchId dispatchId = aCDDispatch.m_DispatchID;
        // The panel check runs before base.OnReport, and an OPEN_PANEL for a different panel
        // leaves the step open.
        if (dispatchId == CDDispatchId.OPEN_PANEL)
        {
            EPanel panel = (EPanel)aCDDispatch.m_Params[0];
            if (panel == Data.PanelToOpen)
            {
                NotifyCurrentStepFinished();
            }
        }
        base.OnReport(aCDDispatch);
    }
    #endregion
}
