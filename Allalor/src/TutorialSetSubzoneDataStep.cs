using UnityEngine;

/// <summary>
/// Deprecated step; it only logs a warning and finishes
/// </summary>
public class TutorialSetSubzoneDataStep : TutorialStep<DTutorialSetSubZoneDataStep>
{
    #region Constructor

    public TutorialSetSubzoneDataStep(DTutorialSetSubZoneDataStep aData) : base(aData)
    {
    }
    #endregion

    #region methods
    public override void Execute()
    {
        base.Execute();
        Debug.LogWarning("TutorialSetSubzoneDataStep is deprecated.");
        // Finishing at once keeps any sequence that contains this step moving.
        NotifyCurrentStepFinished();
    }
    #endregion
}
