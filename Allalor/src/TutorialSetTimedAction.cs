/// <summary>
/// Sets the remaining time of a timed action, chosen by template id, to
/// Data.TimedActionValue.TimeSpanCompletion. An action that Execute finds is changed at once and
/// the step finishes. Otherwise the step waits for a TIMED_ACTION_ADD with that template id and
/// changes the new action then.
/// </summary>
public class TutorialSetTimedAction : TutorialStep<DTutorialSetTimedAction>
{
    #region CONSTRUCTORS

    public TutorialSetTimedAction(DTutorialSetTimedAction aData) : base(aData)
    {
    }
    #endregion

    #region METHODS

    public override void Execute()
    {
        base.Execute();

        BaseTimedAction ta = Manager.TimedAction.Find(x => x.TimedActionTemplate.Id == Data.TimedAction.Id);
        if (ta == null)
            return;

        ta.SetTimeRemaining(Data.TimedActionValue.TimeSpanCompletion);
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
                ta.SetTimeRemaining(Data.TimedActionValue.TimeSpanCompletion);
                NotifyCurrentStepFinished();
            }
        }
    }
    #endregion
}
