/// <summary>
/// Clicks the tutorial element with the configured id (TUTORIAL_CLICK_ELEMENT) and finishes. If
/// the element is not registered yet, the step waits for its TUTORIAL_ELEMENT_ADDED report.
/// </summary>
public class TutorialClickElement : TutorialStep<DTutorialClickElement>
{
    #region CONSTRUCTORS
    public TutorialClickElement(DTutorialClickElement aData) : base(aData)
    {
    }
    #endregion

    #region METHODS
    public override void Execute()
    {
        base.Execute();

        if (Manager.Tutorial.GetTutorialElement(Data.ElementId) != null)
        {
            Click();
        }
    }

    public override void OnReport(CDDispatch aCDDispatch)
    {
        base.OnReport(aCDDispatch);

        if (aCDDispatch.m_DispatchID == CDDispatchId.TUTORIAL_ELEMENT_ADDED)
        {
            string elementId = (string)aCDDispatch.m_Params[0];
            if (elementId == Data.ElementId)
            {
                Click();
            }
        }
    }

    private void Click()
    {
        // Every registered element hears the command; the one with this id clicks itself.
        Manager.CDCore.BroadcastCommand(CDDispatchId.TUTORIAL_CLICK_ELEMENT, Data.ElementId);
        NotifyCurrentStepFinished();
    }
    #endregion
}
