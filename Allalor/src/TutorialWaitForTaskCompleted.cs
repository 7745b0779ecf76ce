/*
 * A step that finishes when a given task of the current milestone is complete, either already at
 * Execute or later on a TASK_COMPLETE report for that task id.
 */
using UnityEngine;

public class TutorialWaitForTaskCompleted : TutorialStep<DTutorialWaitForTaskCompleted>
{

    public TutorialWaitForTaskCompleted(DTutorialWaitForTaskCompleted aData) : base(aData)
    {
    }

    public override void Execute()
    {
        base.Execute();

        BaseTask task = Manager.Objective.CurrentMilestone.GetTaskById(Data.Task.Id);

        // A task that is missing from the current milestone also finishes the step. A Completion
        // of exactly 1 counts as done.
        if (task == null || (task != null && task.Completion == 1)) // if Task is already completed
        {
            NotifyCurrentStepFinished();
        }
    }

    public override void OnReport(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.TASK_COMPLETE:
                {
                    BaseTask task = (BaseTask)aCDDispatch.m_Params[0];

                    if (task.Data.Id == Data.Task.Id)
                    {
                        NotifyCurrentStepFinished();
                    }
                }
                break;           
        }
    }   
}
