/// <summary>
/// Play a sound
/// </summary>
public class TutorialPlaySound : TutorialStep<DTutorialPlaySound>
{
    #region CONSTRUCTORS
    public TutorialPlaySound(DTutorialPlaySound aData) : base(aData)
    {
    }
    #endregion

    #region METHODS
    public override void Execute()
    {
        base.Execute();
        // The step finishes right after broadcasting, without waiting for the sound to finish
        // playing.
        Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND, Data.SoundItemName);
        NotifyCurrentStepFinished();
    }
    #endregion
}
