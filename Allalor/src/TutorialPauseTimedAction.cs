/// <summary>
/// Pauses or resumes a timed action chosen by template id, depending on Data.Pause. If Execute
/// finds the action already present, it applies the change and finishes. Otherwise the step stays
/// open until a TIMED_ACTION_ADD report brings an action with that template id, which is changed
/// the same way.
/// </summary>
public class TutorialPauseTimedAction : TutorialStep<DTutorialPauseTimedAction>
{
    #region CONSTRUCTORS
    public TutorialPauseTimedAction(DTutorialPauseTimedAction aData) : base(aData)
    {
    }
    #endregion

    #region METHODS
    public override void Execute()
    {
        base.Execute();

        // Only the single action returned by Find is changed, even if other actions share the
        // template id.
        BaseTimedAction ta = Manager.TimedAction.Find(x => x.TimedActionTemplate.Id == Data.TimedAction.Id);
        if (ta == null)
            return;


        SetTimedAction(ta, Data.Pause);
        NotifyCurrentStepFinished();

    }

    public override void OnReport(CDDispatch aCDDispatch)
    {
        base.OnReport(aCDDispatch);

        CDDispatchId dispatchId = aCDDispatch.m_DispatchID;
        if (dispatchId == CDDispatchId.TIMED_ACTION_ADD)
        {
            BaseTimedAction ta = (BaseTimedAction)aCDDispatch.m_Params[0];
            if (ta.TimedActionTemplate.Id == Data.TimedAction.Id)
            {
                SetTimedAction(ta, Data.Pause);
                NotifyCurrentStepFinished();
            }
        }
    }

    private void SetTimedAction(BaseTimedAction aTimedAction, bool aIsPausing)
    {
        if (aIsPausing)
        {
            aTimedAction.Pause();
        }
        else
        {
            aTimedAction.Resume();
        }
    }
    #endregion
}
