/*
 * Shows a hint that slides back and forth between a start point and an end point, and turns real
 * or simulated drags into tutorial reports. Display starts the looping animation, caches both
 * points as screen positions and, in auto-play, simulates the drag itself. TutorialScreen forwards
 * drag events into OnDragStart and OnDragOver, which share the m_Draging flag: a drag must begin
 * near the start point, and the release decides success or failure.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TutorialDragPanel : MonoBehaviour
{
    [SerializeField] private Animator m_Animator;

    [SerializeField] private RectTransform m_TargetPanel;
    [SerializeField] private RectTransform m_StartPoint;
    [SerializeField] private RectTransform m_EndPoint;

    private TutorialDragConfig m_Config;

    private bool m_Draging = false;

    private Vector2 m_StartPointScreenPos;
    private Vector2 m_EndPointScreenPos;

    public RectTransform StartPoint { get { return m_StartPoint; } }
    public RectTransform EndPoint { get { return m_EndPoint; } }

    public void Display(TutorialDragConfig aConfig)
    {
        m_Config = aConfig;

        StartCoroutine(AnimateDrag());

        // The anchorMin values are read as viewport coordinates from 0 to 1 and converted to
        // pixels for the 50-pixel checks in OnDragStart and OnDragOver.
        m_StartPointScreenPos = Camera.main.ViewportToScreenPoint(StartPoint.anchorMin);
        m_EndPointScreenPos = Camera.main.ViewportToScreenPoint(EndPoint.anchorMin);

        if (Manager.Tutorial.IsAutoPlaying)
        {
            StartCoroutine(AutoDrag());
        }
    }

    /// <summary>
    /// Simulated drag: hold and drag start at the start point, then half a second later success and
    /// finished at the end point, with no drag update in between.
    /// </summary>
    private IEnumerator AutoDrag()
    {
        yield return new WaitForSeconds(0.5f);

        VirtualTouch touchStart = new VirtualTouch(0, m_StartPointScreenPos, false);
        touchStart.ByPassUi = true;

        Manager.CDCore.BroadcastReport(CDDispatchId.INPUT_HOLD, touchStart);
        Manager.CDCore.BroadcastReport(CDDispatchId.INPUT_DRAG_START, touchStart);

        yield return new WaitForSeconds(0.5f);

        VirtualTouch touchEnd = new VirtualTouch(0, m_EndPointScreenPos, false);
        touchEnd.ByPassUi = true;

        Manager.CDCore.BroadcastReport(CDDispatchId.TUTORIAL_DRAG_SUCCESS, touchEnd);
        Manager.CDCore.BroadcastReport(CDDispatchId.TUTORIAL_DRAG_FINISHED);
    }

    private void SetAnchors(RectTransform aTransform, Vector2 aAnchors)
    {
        aTransform.anchorMin = aAnchors;
        aTransform.anchorMax = aAnchors;
    }

    private IEnumerator AnimateDrag()
    {
        Vector2 startAnchor = StartPoint.anchorMin;
        Vector2 endAnchor = EndPoint.anchorMin;
        RectTransform targetTransform = (RectTransform)transform;

        float t = 0f;

        // Loops until the coroutine is stopped: snap to the start, show, wait one second, slide,
        // snap to the end, hide, wait one second.
        while (true)
        {
            t = 0f;
            SetAnchors(targetTransform, startAnchor);
            m_Animator.SetBool("isVisible", true);

            yield return new WaitForSeconds(1f);

            while (t < 1)
            {
                // DragSpeed is the slide duration in seconds. With DragSpeed 2 at 60 frames per
                // second, t grows about 0.0083 a frame and reaches 1 after about 120 frames.
                t += (Time.deltaTime / m_Config.DragSpeed);
                SetAnchors(targetTransform, Vector2.Lerp(startAnchor, endAnchor, t));
                yield return null;
            }

            SetAnchors(targetTransform, endAnchor);
            m_Animator.SetBool("isVisible", false);
            yield return new WaitForSeconds(1f);
        }
    }

    public void OnDragStart()
    {
        TouchExt lTouch = new TouchExt(0);
        lTouch.ByPassUi = true;

        if (!m_Draging)
        {
            Vector2 lTouchPos = lTouch.Position;
            // Drags that begin more than 50 pixels from the start point are ignored. The flag
            // stays unset, so later calls keep retrying this check.
            if (Vector3.Distance(lTouchPos, m_StartPointScreenPos) < 50f)
            {
                Manager.CDCore.BroadcastReport(CDDispatchId.INPUT_HOLD, lTouch);
                Manager.CDCore.BroadcastReport(CDDispatchId.INPUT_DRAG_START, lTouch);

                m_Draging = true;
            }          
        }
        else
        {
            Manager.CDCore.BroadcastReport(CDDispatchId.INPUT_DRAG_UPDATE, lTouch);
        }
    }

    public void OnDragUpdate()
    {
    }

    public void OnDragOver()
    {
        m_Draging = false;

        TouchExt lTouch = new TouchExt(0);
        lTouch.ByPassUi = true;

        bool lClickedNode = Manager.Grid.GridController.InputHandler.ClickedNodeView != null;

        Vector2 lTouchPos = lTouch.Position;
        // Success needs a release within 50 pixels of the end point and a node view picked by the
        // grid input handler. A failure reports a touch at the start point, not at the release
        // position.
        if (Vector3.Distance(lTouchPos, m_EndPointScreenPos) < 50f && lClickedNode != false)
        {
            Manager.CDCore.BroadcastReport(CDDispatchId.TUTORIAL_DRAG_SUCCESS, lTouch);
            Manager.CDCore.BroadcastReport(CDDispatchId.TUTORIAL_DRAG_FINISHED);
        }
        else
        {
            VirtualTouch virtualTouch = new VirtualTouch(0, m_StartPointScreenPos, false);
            Manager.CDCore.BroadcastReport(CDDispatchId.TUTORIAL_DRAG_FAIL, virtualTouch);
        }
    }
}
