/// <summary>
/// This steps sets a tutorial element's active state 
/// </summary>
public class TutorialSetActiveStep : TutorialStep<DTutorialSetActiveStep>
{
    #region CONSTRUCTORS

    public TutorialSetActiveStep(DTutorialSetActiveStep aTemplate) : base(aTemplate)
    {
    }
    #endregion

    #region METHODS

    public override void Execute()
    {
        base.Execute();

        // If the element is already registered, it is toggled and the step finishes; if not, the
        // step stays open and OnReport applies Data.Value when TUTORIAL_ELEMENT_ADDED reports that
        // id.
        TutorialElement tutoElement = Manager.Tutorial.GetTutorialElement(Data.IdToSetActive);
        if (tutoElement != null)
        {
            tutoElement.gameObject.SetActive(Data.Value);
            NotifyCurrentStepFinished();
        }
    }

    public override void OnReport(CDDispatch aCDDispatch)
    {
        base.OnReport(aCDDispatch);
        if (aCDDispatch.m_DispatchID == CDDispatchId.TUTORIAL_ELEMENT_ADDED)
        {
            string elementId = (string)aCDDispatch.m_Params[0];
            if (elementId == Data.IdToSetActive)
            {
                // The registered element is taken from the second dispatch parameter rather than
                // looked up again.
                TutorialElement tutorialElement = (TutorialElement)aCDDispatch.m_Params[1];
                tutorialElement.gameObject.SetActive(Data.Value);
                NotifyCurrentStepFinished();
            }
        }
    }
    #endregion

}
