/// <summary>
/// Broadcasts a PLAYVIDEO command for Data.MovieId and finishes when playback reports either that
/// it is over or that it failed.
/// </summary>
public class TutorialPlayMovieStep : TutorialStep<DTutorialPlayMovieStep>
{
    #region CONSTRUCTORS
    public TutorialPlayMovieStep(DTutorialPlayMovieStep aData) : base(aData)
    {
    }
    #endregion

    #region METHODS
    public override void Execute()
    {
        base.Execute();

        Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYVIDEO, Data.MovieId);
    }

    public override void OnReport(CDDispatch aCDDispatch)
    {
        base.OnReport(aCDDispatch);

        CDDispatchId dispatchId = aCDDispatch.m_DispatchID;
        // Treating an error like the end keeps a failed video from holding the step open.
        if (dispatchId == CDDispatchId.PLAYVIDEO_ERROR || dispatchId == CDDispatchId.PLAYVIDEO_OVER)
        {
            NotifyCurrentStepFinished();
        }
    }
    #endregion
}
