/*
 * A step that finishes when a SUB_SCREEN_OPEN command names its WaitScreen. It listens on the
 * command channel rather than reports.
 */
using UnityEngine;

public class TutorialWaitSubScreenStep : TutorialStep<DTutorialWaitSubScreenStep>
{
	public TutorialWaitSubScreenStep(DTutorialWaitSubScreenStep aData) : base(aData)
    {
      
    }


    public override void Execute()
    {
        base.Execute();
    }

	public override void OnCommand(CDDispatch aCDDispatch)
	{
		switch (aCDDispatch.m_DispatchID)
		{
		case CDDispatchId.SUB_SCREEN_OPEN:

			ESubScreen screen = (ESubScreen)aCDDispatch.m_Params[0];

			if (screen == Data.WaitScreen)
			{
				NotifyCurrentStepFinished();
			}
			break;
		}

		// Base handling runs after the check, including when the step has just finished.
		base.OnCommand(aCDDispatch);
	}

}
