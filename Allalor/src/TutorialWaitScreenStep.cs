/*
 * A step that waits for a given screen to open or close, depending on WaitType. It finishes when
 * the matching SCREEN_OPEN or SCREEN_CLOSE report names that screen type.
 */
using UnityEngine;

public class TutorialWaitScreenStep : TutorialStep<DTutorialWaitScreenStep>
{
    public TutorialWaitScreenStep(DTutorialWaitScreenStep aData) : base(aData)
    {
      
    }


    /// <summary>
    /// If the screen is already open and WaitType is OpenScreen, the step finishes at once.
    /// </summary>
    public override void Execute()
    {
        base.Execute();

        // Only the open wait checks the current state. A close wait always waits for a report.
        if (m_Data.WaitType == TTutorialWaitScreenStep.EWaitType.OpenScreen && Manager.Screen.IsScreenOpen(Data.NewScreen))
            NotifyCurrentStepFinished();
    }

    public override void OnReport(CDDispatch aCDDispatch)
    {
        // Base handling runs first, before this step's own checks.
        base.OnReport(aCDDispatch);

        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.SCREEN_OPEN:

                if (m_Data.WaitType == TTutorialWaitScreenStep.EWaitType.OpenScreen)
                {
                    // The report's first parameter is the screen object, which is compared by its
                    // ScreenType.
                    BaseScreen screen = (BaseScreen)aCDDispatch.m_Params[0];

                    if (screen.ScreenType == Data.NewScreen)
                    {
                        NotifyCurrentStepFinished();
                    }
                }
                break;

            case CDDispatchId.SCREEN_CLOSE:

                if (m_Data.WaitType == TTutorialWaitScreenStep.EWaitType.CloseScreen)
                {
                    BaseScreen screen = (BaseScreen)aCDDispatch.m_Params[0];

                    if (screen.ScreenType == Data.NewScreen)
                    {
                        NotifyCurrentStepFinished();
                    }
                }
                break;
        }
    }   
}
