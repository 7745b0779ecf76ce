/// <summary>
/// Open a screen
/// </summary>
public class TutorialOpenScreenStep : TutorialStep<DTutorialOpenScreenStep>
{
    #region CONSTRUCTORS
    public TutorialOpenScreenStep(DTutorialOpenScreenStep aData) : base(aData)
    {
    }
    #endregion

    #region METHODS
    public override void Execute()
    {
        base.Execute();

        // When the screen is already open, no command is sent and the step finishes at once
        // instead of waiting for a SCREEN_OPEN report.
        if (!Manager.Screen.IsScreenOpen(Data.ScreenToOpen))
        {
            // Data.Args is copied into an object array; when it is empty, the overload without
            // arguments is used, so zero args sends only the screen type.
            object[] args = new object[Data.Args.Count];

            for (int i = 0; i < Data.Args.Count; i++)
            {
                args[i] = Data.Args[i];
            }

            if (args.Length > 0)
            {
                Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, Data.ScreenToOpen, args);
            }
            else
            {
                Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, Data.ScreenToOpen);
            }
        }
        else
        {
            NotifyCurrentStepFinished();
        }
    }

    public override void OnReport(CDDispatch aCDDispatch)
    {
        base.OnReport(aCDDispatch);

        CDDispatchId dispatchId = aCDDispatch.m_DispatchID;
        if (dispatchId == CDDispatchId.SCREEN_OPEN)
        {
            // The first parameter is cast to BaseScreen and its ScreenType is compared with
            // Data.ScreenToOpen; other screens opening do not end the step.
            BaseScreen screen = (BaseScreen)aCDDispatch.m_Params[0];
            if (screen.ScreenType == Data.ScreenToOpen)
            {
                NotifyCurrentStepFinished();
            }
        }
    }
    #endregion
}
