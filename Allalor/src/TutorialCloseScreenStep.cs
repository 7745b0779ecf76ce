/// <summary>
/// Closes the configured screen and finishes when its SCREEN_CLOSE is reported. A screen that is
/// not open finishes the step at once.
/// </summary>
public class TutorialCloseScreenStep : TutorialStep<DTutorialCloseScreenStep>
{
    #region CONSTRUCTORS
    public TutorialCloseScreenStep(DTutorialCloseScreenStep aData) : base(aData)
    {
    }
    #endregion

    #region METHODS
    public override void Execute()
    {
        base.Execute();

        if (Manager.Screen.IsScreenOpen(Data.ScreenToClose))
        {
            Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CLOSE, Data.ScreenToClose);
        }
        else
        {
            NotifyCurrentStepFinished();
        }
    }

    public override void OnReport(CDDispatch aCDDispatch)
    {
        base.OnReport(aCDDispatch);

        if (aCDDispatch.m_DispatchID == CDDispatchId.SCREEN_CLOSE)
        {
            BaseScreen screen = (BaseScreen)aCDDispatch.m_Params[0];
            if (screen.ScreenType == Data.ScreenToClose)
            {
                NotifyCurrentStepFinished();
            }
        }
    }
    #endregion
}
