/// <summary>
/// Broadcasts SPACEMAP_SET_CAMERA_LIMIT with Data.CameraLimitType and finishes in the same call,
/// without waiting for any report.
/// </summary>
public class TutorialSetCameraLimit : TutorialStep<DTutorialSetCameraLimit>
{
    #region CONSTRUCTORS
    public TutorialSetCameraLimit(DTutorialSetCameraLimit aData) : base(aData)
    {
    }

    #endregion

    #region METHODS
    public override void Execute()
    {   
        base.Execute();

        Manager.CDCore.BroadcastCommand(CDDispatchId.SPACEMAP_SET_CAMERA_LIMIT, Data.CameraLimitType);
        NotifyCurrentStepFinished();
    }

    #endregion
}
