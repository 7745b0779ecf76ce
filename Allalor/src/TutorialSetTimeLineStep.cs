/// <summary>
/// This content sets tutorial overriding properties for Timeline and global Manager.
/// </summary>
public class TutorialSetTimeLineStep : TutorialStep<DTutorialSetTimeLineStep>
{
    #region Constructors

    public TutorialSetTimeLineStep(DTutorialSetTimeLineStep aTemplate) : base(aTemplate)
    {
    }

    #endregion

    #region Methods

    /// <summary>
    /// Runs in the order speed, year, up-to-date override, reset. With Data.ResetDefaultData set,
    /// speed and year are skipped; for example, ResetDefaultData true and OverrideUpToDateState
    /// false sends TUTORIAL_RESET_DEFAULT_DATA alone.
    /// </summary>
    public override void Execute()
    {
        base.Execute();

        SetTimeLineSpeed();
        SetTimeLineYear();
        OverrideUpToDateState();
        ResetDefaultData();
    }

    private void SetTimeLineYear()
    {
        if (m_Data.ResetDefaultData)
        {
            return;
        }

        Manager.CDCore.BroadcastCommand(CDDispatchId.TUTORIAL_SET_TIMELINE_YEAR, m_Data.Year);
    }

    private void SetTimeLineSpeed()
    {
        if (m_Data.ResetDefaultData)
        {
            return;
        }

        Manager.CDCore.BroadcastCommand(CDDispatchId.TUTORIAL_SET_TIMELINE_SPEED, m_Data.Speed);
    }

    private void OverrideUpToDateState()
    {
        if (!m_Data.OverrideUpToDateState)
        {
            return;
        }

        // This is the report id that OnReport finishes on; when OverrideUpToDateState is false,
        // Execute sends no such report and the step stays open until one arrives.
        Manager.CDCore.BroadcastReport(CDDispatchId.TIMELINE_IS_UP_TO_DATE);
    }

    private void ResetDefaultData()
    {
        if (!m_Data.ResetDefaultData)
        {
            return;
        }

        Manager.CDCore.BroadcastCommand(CDDispatchId.TUTORIAL_RESET_DEFAULT_DATA);
    }

    public override void OnReport(CDDispatch aCDDispatch)
    {
        // The completion check runs before base.OnReport.
        if (aCDDispatch.m_DispatchID == CDDispatchId.TIMELINE_IS_UP_TO_DATE)
        {
            NotifyCurrentStepFinished();
        }

        base.OnReport(aCDDispatch);
    }

    #endregion
}
