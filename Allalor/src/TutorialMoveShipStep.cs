/// <summary>
/// Sends a shuttle move command on the space map and finishes when that shuttle's travel ends.
/// Execute broadcasts SPACEMAP_SHUTTLE_MOVE with freshly generated data from the
/// Data.ShuttleTemplate shuttle and SpaceMapManager.ALPHA_ID. OnReport finishes only on a
/// TIMED_ACTION_COMPLETE whose action is a TravelShuttleAction with that shuttle's Id.
/// </summary>
public class TutorialMoveShipStep : TutorialStep<DTutorialMoveShipStep>
{
    #region CONSTRUCTORS
    public TutorialMoveShipStep(DTutorialMoveShipStep aData) : base(aData){}
    #endregion

    #region METHODS
    public override void Execute()
    {
        base.Execute();
        ReachPosition();
    }

    private void ReachPosition()
    {
        TShuttle shuttle = TemplateConfig.GetShuttle(Data.ShuttleTemplate.Id);
        Manager.CDCore.BroadcastCommand(CDDispatchId.SPACEMAP_SHUTTLE_MOVE, shuttle.GenerateData(), 5, SpaceMapManager.ALPHA_ID);
    }


    public override void OnReport(CDDispatch aCDDispatch)
    {
        base.OnReport(aCDDispatch);
        CDDispatchId dispatchId = aCDDispatch.m_DispatchID;
        if (dispatchId == CDDispatchId.TIMED_ACTION_COMPLETE)
        {
            BaseTimedAction ta = (BaseTimedAction)aCDDispatch.m_Params[0];
            // Other completed timed actions, including the travel of other shuttles, leave the
            // step open.
            if (ta is TravelShuttleAction)
            {
                TravelShuttleAction taTravel = ta as TravelShuttleAction;
                TShuttle shuttle = TemplateConfig.GetShuttle(Data.ShuttleTemplate.Id);
                if (taTravel.ShuttleId == shuttle.Id)
                {
                    NotifyCurrentStepFinished();
                }
            }           
        }
    }
    #endregion
} 
