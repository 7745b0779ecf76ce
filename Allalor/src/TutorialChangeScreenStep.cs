/// <summary>
/// Replaces the current screen (SCREEN_CHANGE_CURRENT) and finishes when the change to the
/// configured screen is reported. If that screen is already the active one, it finishes at once.
/// </summary>
public class TutorialChangeScreenStep : TutorialStep<DTutorialChangeScreenStep>
{
    #region CONSTRUCTORS
    public TutorialChangeScreenStep(DTutorialChangeScreenStep aData) : base(aData)
    {
    }
    #endregion

    #region METHODS
    public override void Execute()
    {
        base.Execute();

        if (Manager.Screen.GetActiveScreenType() == Data.NewScreen)
        {
            NotifyCurrentStepFinished();
            return;
        }

        // Like the open screen step, the arguments go along only when some are configured.
        if (Data.Args.Count > 0)
        {
            object[] args = new object[Data.Args.Count];
            for (int i = 0; i < Data.Args.Count; i++)
            {
                args[i] = Data.Args[i];
            }
            Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CHANGE_CURRENT, Data.NewScreen, args);
        }
        else
        {
            Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CHANGE_CURRENT, Data.NewScreen);
        }
    }

    public override void OnReport(CDDispatch aCDDispatch)
    {
        base.OnReport(aCDDispatch);

        if (aCDDispatch.m_DispatchID == CDDispatchId.SCREEN_CHANGE_CURRENT)
        {
            // The report carries the new current screen.
            BaseScreen screen = (BaseScreen)aCDDispatch.m_Params[0];
            if (screen.ScreenType == Data.NewScreen)
            {
                NotifyCurrentStepFinished();
            }
        }
    }
    #endregion
}
