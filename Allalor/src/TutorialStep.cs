/// <summary>
/// Base for tutorial steps that hold typed step data of T, exposed both as T and as DTutorialStep.
/// RegisterListeners subscribes the step to both reports and commands on the dispatch core, and
/// UnregisterListeners removes both. Setup blocks 3D input and broadcasts a UI-block command.
/// Execute then restores both from the data's BlockInputs3D and BlockInputsUI flags, so Setup is
/// meant to run before Execute. Subclasses override OnCommand, OnReport and Exit, and call
/// NotifyCurrentStepFinished to broadcast TUTORIAL_STEP_FINISHED with the step itself as parameter.
/// </summary>
public abstract class TutorialStep<T>
    :   ITutorialStep, ICDReportListener, ICDCommandListener
        where T : DTutorialStep
{
    // Data

    protected T m_Data;

    // Properties

    public T Data
    {
        get { return m_Data; }
    }

    public DTutorialStep BaseData
    {
        get { return m_Data; }
    }

    // Public Methods

    public TutorialStep()
    {
    }

    public TutorialStep(T aData)
    {
        m_Data = aData;
    }

    // Implements ICDDispatchListener

    public virtual void RegisterListeners()
    {
        Manager.CDCore.Register(this as ICDReportListener);
        Manager.CDCore.Register(this as ICDCommandListener);
    }

    public virtual void UnregisterListeners()
    {
        Manager.CDCore.Unregister(this as ICDReportListener);
        Manager.CDCore.Unregister(this as ICDCommandListener);
    }

    // Implements ITutorialStep

    public virtual void Setup()
    {
        // Disable inputs
        Manager.Input.BlockInput = true;
        Manager.CDCore.BroadcastCommand(CDDispatchId.TUTORIAL_SET_BLOCK_UI_INPUTS, true);

        // Flow continues in Execute()
    }

    public virtual void Execute()
    {
        // Restore interactions
        // Individual steps can override this after calling base.Execute() using for example the ...WithException commands
        Manager.Input.BlockInput = m_Data.BlockInputs3D;
        Manager.CDCore.BroadcastCommand(CDDispatchId.TUTORIAL_SET_BLOCK_UI_INPUTS, m_Data.BlockInputsUI);
    }

    public virtual void Exit(DTutorialStep aNextStep)
    {
    }

    // Implements ICDDispatchListener

    public virtual void OnCommand(CDDispatch aCDDispatch)
    {
    }

    public virtual void OnReport(CDDispatch aCDDispatch)
    {
    }

    protected void NotifyCurrentStepFinished()
    {
        Manager.CDCore.BroadcastReport(CDDispatchId.TUTORIAL_STEP_FINISHED, this);
    }
}
