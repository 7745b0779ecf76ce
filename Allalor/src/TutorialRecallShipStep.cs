/// <summary>
/// Adds no Execute behaviour of its own and finishes on the first TRAVEL_SHUTTLE_COMPLETE report,
/// whichever shuttle it concerns.
/// </summary>
public class TutorialRecallShipStep : TutorialStep<DTutorialRecallShipStep>
{
    #region CONSTRUCTORS
    public TutorialRecallShipStep(DTutorialRecallShipStep aData) : base(aData){}
    #endregion

    #region METHODS

    public override void OnReport(CDDispatch aCDDispatch)
    {
        base.OnReport(aCDDispatch);
        CDDispatchId dispatchId = aCDDispatch.m_DispatchID;
        if (dispatchId == CDDispatchId.TRAVEL_SHUTTLE_COMPLETE)
        {
            NotifyCurrentStepFinished();
        }
    }

    #endregion
}
