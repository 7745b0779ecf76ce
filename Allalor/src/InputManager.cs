using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reads the fingers (or the mouse as finger 0) every frame and reports what they do: TOUCH_BEGIN
/// and TOUCH_END for each finger, and the gestures INPUT_TAP, INPUT_HOLD, INPUT_DRAG_START/UPDATE,
/// INPUT_SWIPE [ESwipeDir, length, TouchExt], INPUT_PINCH_UPDATE [float] and INPUT_PINCH_END.
/// While BlockInput is set no gesture is reported. The device back key reports
/// ON_BACK_BUTTON_PRESSED.
/// </summary>
public class InputManager : AbstractManager
{
    private class Finger
    {
        public TouchExt Touch;
        public Vector2 StartPosition;
        public float StartTime;
        public bool IsDragging;
        public bool IsHoldSent;
        public bool WasMulti;
    }

    /// <summary>
    /// Travel in pixels under which a finger still counts as still (tap, hold).
    /// </summary>
    [SerializeField]
    private float m_TapMaxDistance = 20f;

    [SerializeField]
    private float m_HoldTime = 0.5f;

    /// <summary>
    /// A drag released within this time after touching down, longer than the distance, is a swipe.
    /// </summary>
    [SerializeField]
    private float m_SwipeMaxTime = 0.4f;

    [SerializeField]
    private float m_SwipeMinDistance = 100f;

    private readonly List<TouchExt> m_TouchExtItems = new List<TouchExt>();
    private readonly Dictionary<int, Finger> m_Fingers = new Dictionary<int, Finger>();
    private bool m_IsPinching;
    private float m_PinchDistance;

    /// <summary>
    /// The fingers down this frame, in the order they touched down.
    /// </summary>
    public List<TouchExt> TouchExtItems
    {
        get { return m_TouchExtItems; }
    }

    public bool BlockInput { get; set; }

    public override void Register()
    {
        Manager.Input = this;
        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, gameObject.name);
    }

    public override IEnumerator Init()
    {
        yield return base.Init();

        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, "InputManager");
    }

    private void Update()
    {
        if (!IsInit)
        {
            return;
        }

        UpdateFingers();
        UpdatePinch();

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Manager.CDCore.BroadcastReport(CDDispatchId.ON_BACK_BUTTON_PRESSED);
        }
    }

    private void UpdateFingers()
    {
        List<int> l_Down = new List<int>();
        for (int i = 0; i < Input.touchCount; i++)
        {
            l_Down.Add(Input.GetTouch(i).fingerId);
        }
        if (Input.touchCount == 0 && Input.GetMouseButton(0))
        {
            l_Down.Add(0);
        }

        foreach (int l_FingerId in l_Down)
        {
            Finger l_Finger;
            if (!m_Fingers.TryGetValue(l_FingerId, out l_Finger))
            {
                l_Finger = new Finger { Touch = new TouchExt(l_FingerId), StartTime = Time.time, WasMulti = l_Down.Count > 1 };
                l_Finger.StartPosition = l_Finger.Touch.Position;
                m_Fingers.Add(l_FingerId, l_Finger);
                m_TouchExtItems.Add(l_Finger.Touch);
                Manager.CDCore.BroadcastReportNoTrace(CDDispatchId.TOUCH_BEGIN, l_Finger.Touch);
                continue;
            }

            l_Finger.Touch.Refresh();
            l_Finger.WasMulti |= l_Down.Count > 1;
            if (!l_Finger.WasMulti)
            {
                UpdateSingleFinger(l_Finger);
            }
        }

        foreach (int l_FingerId in new List<int>(m_Fingers.Keys))
        {
            if (!l_Down.Contains(l_FingerId))
            {
                Finger l_Finger = m_Fingers[l_FingerId];
                m_Fingers.Remove(l_FingerId);
                m_TouchExtItems.Remove(l_Finger.Touch);
                if (!l_Finger.WasMulti)
                {
                    EndSingleFinger(l_Finger);
                }
                Manager.CDCore.BroadcastReportNoTrace(CDDispatchId.TOUCH_END, l_Finger.Touch);
            }
        }
    }

    private void UpdateSingleFinger(Finger aFinger)
    {
        if (BlockInput)
        {
            return;
        }

        float l_Travel = Vector2.Distance(aFinger.Touch.Position, aFinger.StartPosition);
        if (!aFinger.IsDragging && l_Travel > m_TapMaxDistance)
        {
            aFinger.IsDragging = true;
            Manager.CDCore.BroadcastReportNoTrace(CDDispatchId.INPUT_DRAG_START, aFinger.Touch);
        }

        if (aFinger.IsDragging)
        {
            if (aFinger.Touch.DeltaPosition != Vector2.zero)
            {
                Manager.CDCore.BroadcastReportNoTrace(CDDispatchId.INPUT_DRAG_UPDATE, aFinger.Touch);
            }
        }
        else if (!aFinger.IsHoldSent && Time.time - aFinger.StartTime >= m_HoldTime)
        {
            aFinger.IsHoldSent = true;
            Manager.CDCore.BroadcastReport(CDDispatchId.INPUT_HOLD, aFinger.Touch);
        }
    }

    private void EndSingleFinger(Finger aFinger)
    {
        if (BlockInput)
        {
            return;
        }

        Vector2 l_Travel = aFinger.Touch.Position - aFinger.StartPosition;
        if (!aFinger.IsDragging && !aFinger.IsHoldSent)
        {
            Manager.CDCore.BroadcastReport(CDDispatchId.INPUT_TAP, aFinger.Touch);
        }
        else if (aFinger.IsDragging && l_Travel.magnitude >= m_SwipeMinDistance && Time.time - aFinger.StartTime <= m_SwipeMaxTime)
        {
            ESwipeDir l_Direction = Mathf.Abs(l_Travel.y) >= Mathf.Abs(l_Travel.x)
                ? (l_Travel.y > 0f ? ESwipeDir.Up : ESwipeDir.Down)
                : (l_Travel.x > 0f ? ESwipeDir.Right : ESwipeDir.Left);
            Manager.CDCore.BroadcastReport(CDDispatchId.INPUT_SWIPE, l_Direction, l_Travel.magnitude, aFinger.Touch);
        }
    }

    /// <summary>
    /// Two fingers down: reports the change of the distance between them each frame it changes,
    /// as the previous distance less the new one (negative when the fingers spread, as the grid's
    /// pinch zoom reads it), then INPUT_PINCH_END when one lifts.
    /// </summary>
    private void UpdatePinch()
    {
        if (m_TouchExtItems.Count >= 2)
        {
            float l_Distance = Vector2.Distance(m_TouchExtItems[0].Position, m_TouchExtItems[1].Position);
            if (m_IsPinching && !BlockInput && l_Distance != m_PinchDistance)
            {
                Manager.CDCore.BroadcastReportNoTrace(CDDispatchId.INPUT_PINCH_UPDATE, m_PinchDistance - l_Distance);
            }
            m_IsPinching = true;
            m_PinchDistance = l_Distance;
        }
        else if (m_IsPinching)
        {
            m_IsPinching = false;
            if (!BlockInput)
            {
                Manager.CDCore.BroadcastReport(CDDispatchId.INPUT_PINCH_END);
            }
        }
    }
}
