/*
 * Broadcasts the tutorial text-button-clicked report through the dispatch core when SendEvent is
 * called.
 */
using UnityEngine;

public class TutorialNextStepEventSender : MonoBehaviour
{
	// Public Methods

    public void SendEvent ()
    {
        Manager.CDCore.BroadcastReport(CDDispatchId.TUTORIAL_TEXT_BUTTON_CLICKED);
    }
}
