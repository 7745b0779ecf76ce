/*
 * Turns a tutorial click on a scene object into a synthetic tap at the object's screen position,
 * which is broadcast as ordinary tap input.
 */
using UnityEngine;

public class TutorialElement3D : TutorialElement
{
    public override void Click()
    {

        // Uses the main camera; the depth component is dropped in the conversion to Vector2.
        Vector2 clickPosition = Camera.main.WorldToScreenPoint(transform.position);

        TouchExt touch = new VirtualTouch(0, clickPosition, true);

        Manager.CDCore.BroadcastReport(CDDispatchId.INPUT_TAP, touch);
    }
}
