/*
 * A step that finishes when a TIMED_ACTION_COMPLETE report names the timed action template in its
 * data. It only reacts to reports that arrive while it is listening.
 */
using UnityEngine;

public class TutorialWaitForTimedAction : TutorialStep<DTutorialWaitForTimedAction>
{

    public TutorialWaitForTimedAction(DTutorialWaitForTimedAction aData) : base(aData)
    {
    }

    public override void OnReport(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.TIMED_ACTION_COMPLETE:
                {
                    BaseTimedAction timedAction = (BaseTimedAction)aCDDispatch.m_Params[0];
                    // The template is looked up on each report and matched by id.
                    if (timedAction.TimedActionTemplate.Id == GetTimedAction().Id)
                    {
                        NotifyCurrentStepFinished();
                    }
                }
                break;            
        }
    }

    private TTimedAction GetTimedAction()
    {
        return TemplateConfig.GetTimedAction(Data.TimedAction.Id);
    }
}
