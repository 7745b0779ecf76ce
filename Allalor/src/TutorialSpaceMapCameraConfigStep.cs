/*
 * Points the space map camera at a tutorial element or at the alpha focus, then finishes in the
 * same call on every path. An empty or null Data.Target, or a target not registered with the
 * tutorial, falls back to SPACEMAP_FOCUS_ALPHA with Data.FocusType.
 */
using UnityEngine;

public class TutorialSpaceMapCameraConfigStep : TutorialStep<DTutorialSpaceMapCameraConfigStep>
{
    #region CONSTRUCTORS

    public TutorialSpaceMapCameraConfigStep(DTutorialSpaceMapCameraConfigStep aTemplate) : base(aTemplate)
    {
    }

    #endregion

    #region METHODS

    public override void Execute()
    {
        base.Execute();

        if (string.IsNullOrEmpty(Data.Target))
        {
            Manager.CDCore.BroadcastCommand(CDDispatchId.SPACEMAP_FOCUS_ALPHA, Data.FocusType);
        }
        else
        {
            // The marker for Data.SpecificShuttle is requested before the target lookup, so it is
            // spawned even when the target is then not found.
            if (m_Data.UseTutorialMarker)
            {
                Manager.CDCore.BroadcastCommand(CDDispatchId.TUTORIAL_SPACEMAP_SPAWN_TUTORIAL_MARKER, Data.SpecificShuttle.Id);
            }

            TutorialElement target = Manager.Tutorial.GetTutorialElement(Data.Target);
            if (target == null)
            {
                Debug.LogWarning(string.Format("TutorialSpaceMapCameraConfigStep :: Execute :: Target \"{0}\" not found in tutorial", Data.Target));
                Manager.CDCore.BroadcastCommand(CDDispatchId.SPACEMAP_FOCUS_ALPHA, Data.FocusType);
            }
            else
            {
                Manager.CDCore.BroadcastCommand(CDDispatchId.SPACEMAP_CAMERA_FOCUS, target.gameObject.transform, Data.FocusType);
            }
        }

        NotifyCurrentStepFinished();
    }

    #endregion
}
