/// <summary>
/// Opens the dialogue screen with the dialogue template for Data.DialogueId and finishes on the
/// next DIALOGUE_END report.
/// </summary>
public class TutorialPlayDialogueStep : TutorialStep<DTutorialPlayDialogueStep>
{
    #region CONSTRUCTORS
    public TutorialPlayDialogueStep(DTutorialPlayDialogueStep aData) : base(aData)
    {
    }
    #endregion

    #region METHODS
    public override void Execute()
    {
        base.Execute();
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.DialogueScreen, TemplateConfig.GetDialogue(Data.DialogueId.Id));
    }

    public override void OnReport(CDDispatch aCDDispatch)
    {
        base.OnReport(aCDDispatch);

        CDDispatchId dispatchId = aCDDispatch.m_DispatchID;
        // Any DIALOGUE_END ends the step; the report is not checked against Data.DialogueId.
        if (dispatchId == CDDispatchId.DIALOGUE_END)
        {
            NotifyCurrentStepFinished();
        }
    }

    #endregion
}
