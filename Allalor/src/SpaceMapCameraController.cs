/*
 * Drives a space-map camera rig from touch input and focus commands. Each LateUpdate, while map
 * input is enabled, a two-finger pinch moves the parent transform along the view ray, the pan
 * bounds are recomputed for the new height, and a one- or two-finger drag projected onto the
 * ground plane is clamped into those bounds and applied. Separately, a focus target received by
 * command is followed with a lerp every frame, and if input was disabled it is re-enabled once the
 * rig is within one unit. Pan bounds come from a CameraLimit instance spawned from a prefab
 * selected by limit type, and a touch begin cancels the follow.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpaceMapCameraController : MonoBehaviour, ICDCommandListener, ICDReportListener
{
    [SerializeField]
    private Camera m_Camera;
    [SerializeField]
    private Transform m_CameraParentTransform;

    [Header("Camera limits")]
    [SerializeField]
    private CameraLimitConfig[] m_CameraLimitConfigs;
    [SerializeField]
    private ECameraLimitType m_DefaultCameraLimit;
    [SerializeField]
    private Transform m_CameraLimitContainer;

    [Header("Camera config")]
    [SerializeField]
    private float m_FollowSmooth;
    [SerializeField]
    private float m_OffsetFocusAngle;

    private CameraLimit m_CameraLimit;
    private Plane m_GroundPlane;

    private EFocusType m_FocusType;
    private Transform m_FocusTarget;

    private Transform m_CameraTransform;

    private Dictionary<EFocusType, FocusData> m_FocusDataDict;

    /// <summary>
    /// NaN means no pinch is in progress: CalculatePinch resets both values to NaN when fewer than
    /// two usable touches exist and seeds them on the first moved frame.
    /// </summary>
    private float m_PreviousDistance = float.NaN;
    private float m_InitialDistance = float.NaN;

    /// <summary>
    /// Holds the shuttle chosen by the last Alpha focus so that a repeat focus on it is turned into
    /// a tap report; a WeakReference does not keep the shuttle alive.
    /// </summary>
    private System.WeakReference m_CurShuttleSelected;

    void Awake()
    {
        // Input starts off, and only LateUpdate's focus-reached check or an external
        // EnableMovements call turns it on.
        DisableMovements();
        // Horizontal plane at y = 0 that GetPointOnGroundPlane intersects screen rays with.
        m_GroundPlane = new Plane(Vector3.up, Vector3.zero);
        m_CameraTransform = m_Camera.transform;
    }

    void Start()
    {
        Manager.CDCore.Register(this);
        // The cast selects the report-listener registration, because the class implements both
        // listener interfaces.
        Manager.CDCore.Register((ICDReportListener)this);

        m_FocusDataDict = new Dictionary<EFocusType, FocusData>();

        List<FocusData> aFocusDataList = TemplateConfig.GlobalConfig().FocusDataList;
        for (int iFocus = 0; iFocus < aFocusDataList.Count; iFocus++)
        {
            // Dictionary.Add throws if FocusDataList contains two entries with the same Type.
            m_FocusDataDict.Add(aFocusDataList[iFocus].Type, aFocusDataList[iFocus]);
        }

        // SetCameraLimit changes nothing when no config matches, so the default type needs an
        // entry, since the clamp methods read m_CameraLimit.
        SetCameraLimit(m_DefaultCameraLimit);
    }

    void OnDestroy()
    {
        // Manager.CDCore may already be gone during teardown.
        if (Manager.CDCore != null)
        {
            Manager.CDCore.Unregister(this);
            Manager.CDCore.Unregister((ICDReportListener)this);
        }
    }

    void LateUpdate()
    {
        if (Manager.SpaceMap.InputEnabled)
        {
            Vector3 aDeltaPos = CalculatePinch();
            // Pinch runs first because it changes camera height, and the limits computed next
            // depend on that height.
            ClampPinch(ref aDeltaPos);
            m_CameraParentTransform.Translate(aDeltaPos);

            // Update limits after pinch zoom
            UpdateLimits();

            aDeltaPos = CalculateMovement();
            ClampMovementWithinLimits(ref aDeltaPos);
            m_CameraParentTransform.Translate(aDeltaPos);
        }

        // Always update even if input is disabled because user might be focusing a target
        if (m_FocusTarget != null)
        {
            Vector3 aWantedPos = CalculateWantedCameraParentPosition();
            // Exponential follow: with m_FollowSmooth 5 and a frame time of 0.02, t is 0.1, so
            // each frame covers 10% of the remaining gap.
            m_CameraParentTransform.position = Vector3.Lerp(m_CameraParentTransform.position, aWantedPos, Time.deltaTime * m_FollowSmooth);

            // Re-enables input only while following a target, once the rig is within one world
            // unit of where it should be.
            if (!Manager.SpaceMap.InputEnabled && Vector3.Distance(m_CameraParentTransform.position, aWantedPos) <= 1.0f)
            {
                EnableMovements();
            }
        }
    }

    void SetCameraLimit(ECameraLimitType aCameraLimitType)
    {
        // The first config whose type matches wins; the previous instance is destroyed before the
        // new one replaces it.
        for (int iCameraLimit = 0; iCameraLimit < m_CameraLimitConfigs.Length; iCameraLimit++)
        {
            if (m_CameraLimitConfigs[iCameraLimit].Type == aCameraLimitType)
            {
                if (m_CameraLimit != null)
                {
                    Destroy(m_CameraLimit.gameObject);
                }
                // worldPositionStays false keeps the prefab's local placement under the container.
                m_CameraLimit = Instantiate<CameraLimit>(m_CameraLimitConfigs[iCameraLimit].Prefab, m_CameraLimitContainer, false);
                return;
            }
        }
    }

    Vector3 CalculateWantedCameraParentPosition()
    {
        Vector3 aWantedPosition = m_FocusTarget.position;
        // Subtracts the camera's local offset so that the camera, not its parent, is placed
        // relative to the target.
        aWantedPosition -= m_Camera.transform.localPosition;

        float aDistance = m_FocusDataDict[m_FocusType].Distance;
        Vector3 aForward = m_Camera.transform.forward;

        // Offset first focus angle because of new drop down list UI
        if (m_FocusType == EFocusType.Alpha)
        {
            // Tilts the view direction about world Z by m_OffsetFocusAngle degrees for Alpha focus
            // only.
            aForward = Quaternion.AngleAxis(m_OffsetFocusAngle, Vector3.forward) * m_Camera.transform.forward;
        }

        // Steps back along the view direction by the configured distance; for example, distance 20
        // puts the camera 20 units behind the target. The lookup throws if the focus type has no
        // FocusData.
        aWantedPosition -= aForward * aDistance;

        return aWantedPosition;
    }

    public void OnCommand(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.SPACEMAP_CAMERA_FOCUS:
                m_FocusTarget = (Transform)aCDDispatch.m_Params[0];
                m_FocusType = (EFocusType)aCDDispatch.m_Params[1];

                // A second Alpha focus on the shuttle already selected is reported as a tap
                // instead; the camera still follows it, since the target was set above.
                if (m_FocusType == EFocusType.Alpha
                    && m_CurShuttleSelected != null
                    && m_CurShuttleSelected.IsAlive
                    && m_FocusTarget.GetComponent<ShuttleMarker>() != null
                    && (Shuttle)m_CurShuttleSelected.Target == m_FocusTarget.GetComponent<ShuttleMarker>().Shuttle)
                {
                    Manager.CDCore.BroadcastReport(CDDispatchId.SPACEMAP_SHUTTLE_TAP,
                        m_FocusTarget.GetComponent<ShuttleMarker>().Shuttle);
                }
                else
                {
                    if (m_FocusType == EFocusType.Alpha
                        && m_FocusTarget.GetComponent<ShuttleMarker>() != null)
                    {
                        // Remembers the shuttle so that the next focus on it can be recognised as
                        // a tap.
                        m_CurShuttleSelected = new System.WeakReference(m_FocusTarget.GetComponent<ShuttleMarker>().Shuttle);
                    }
                    else
                    {
                        m_CurShuttleSelected = null;
                    }

                    // The sound plays only if the camera has more than 0.1 units to travel, the
                    // square root of 0.01.
                    if ((CalculateWantedCameraParentPosition() - m_CameraParentTransform.position).sqrMagnitude > 0.01f)
                    {
                        Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND,
                            SoundStringHolder.SPACEMAP_ZOOM_SHUTTLE);
                    }
                }

                break;
            case CDDispatchId.SPACEMAP_SET_CAMERA_LIMIT:
                SetCameraLimit((ECameraLimitType)aCDDispatch.m_Params[0]);
                break;
        }
    }

    public void OnReport(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.TOUCH_BEGIN:
                if (Manager.SpaceMap.InputEnabled)
                {
                    // Any touch while input is enabled stops following; the selection is kept if
                    // the touch starts over UI.
                    m_FocusTarget = null;
                    if (!ScreenManager.IsOverUI(((TouchExt)aCDDispatch.m_Params[0]).FingerId))
                    {
                        m_CurShuttleSelected = null;
                    }
                }
                break;
        }
    }

    public void EnableMovements()
    {
        Manager.SpaceMap.InputEnabled = true;
    }

    public void DisableMovements()
    {
        Manager.SpaceMap.InputEnabled = false;
    }

    Vector3 CalculateMovement()
    {
        if (Manager.Input.TouchExtItems.Count < 1)
        {
            return Vector3.zero;
        }

        Vector3 aPlayerMovement = Vector3.zero;

        if (Manager.Input.TouchExtItems.Count == 1)
        {
            if (!ScreenManager.IsOverUI(Manager.Input.TouchExtItems[0].FingerId))
            {
                TouchExt aTouch = Manager.Input.TouchExtItems[0];

                // Both the previous and current finger positions are projected to the ground, so
                // the drag is measured in world units.
                Vector3 oldWorldPos = GetPointOnGroundPlane(aTouch.Position - aTouch.DeltaPosition);
                Vector3 currentWorldPos = GetPointOnGroundPlane(aTouch.Position);

                aPlayerMovement = currentWorldPos - oldWorldPos;
            }
        }
        else if (Manager.Input.TouchExtItems.Count > 1)
        {
            if (!ScreenManager.IsOverUI(Manager.Input.TouchExtItems[0].FingerId)
                && !ScreenManager.IsOverUI(Manager.Input.TouchExtItems[1].FingerId))
            {
                TouchExt aTouch1 = Manager.Input.TouchExtItems[0];
                TouchExt aTouch2 = Manager.Input.TouchExtItems[1];

                // These are screen positions; a two-finger drag pans by the movement of the
                // midpoint between the fingers.
                Vector3 oldWorldPosTouch1 = aTouch1.Position - aTouch1.DeltaPosition;
                Vector3 oldWorldPosTouch2 = aTouch2.Position - aTouch2.DeltaPosition;

                Vector3 oldMidPoint = (oldWorldPosTouch1 + oldWorldPosTouch2) / 2;

                Vector3 midPoint = (aTouch1.Position + aTouch2.Position) / 2;
                Vector3 oldWorldPos = GetPointOnGroundPlane(oldMidPoint);
                Vector3 currentWorldPos = GetPointOnGroundPlane(midPoint);

                aPlayerMovement = currentWorldPos - oldWorldPos;
            }
        }

        aPlayerMovement.y = 0;
        // Height is dropped and the vector negated so that the map follows the finger while the
        // camera moves the opposite way.
        return -aPlayerMovement;
    }

    Vector3 CalculatePinch()
    {
        // Reads Unity's Input directly, unlike CalculateMovement, which uses Manager.Input.
        if (Input.touchCount < 2
            || ScreenManager.IsOverUI(Input.GetTouch(0).fingerId)
            || ScreenManager.IsOverUI(Input.GetTouch(1).fingerId))
        {
            m_InitialDistance = float.NaN;
            m_PreviousDistance = float.NaN;
            return Vector3.zero;
        }

        Touch aTouch0 = Input.GetTouch(0);
        Touch aTouch1 = Input.GetTouch(1);

        if (aTouch0.phase == TouchPhase.Moved || aTouch1.phase == TouchPhase.Moved)
        {
            if (float.IsNaN(m_InitialDistance))
            {
                // Seeding both values on the first moved frame makes the first delta zero.
                m_InitialDistance = Vector2.Distance(aTouch0.position, aTouch1.position);
                m_PreviousDistance = m_InitialDistance;
            }

            float aCurDistance = Vector2.Distance(aTouch0.position, aTouch1.position);
            // Change is relative to the starting spread: initial 200 px, previous 200, current 220
            // gives 0.1, so moving the fingers apart is positive and moves toward the midpoint,
            // zooming in.
            float aDeltaDistance = (aCurDistance - m_PreviousDistance) / m_InitialDistance;
            m_PreviousDistance = aCurDistance;

            Vector2 aMidPoint = (aTouch0.position + aTouch1.position) / 2f;
            Vector3 aScreenPoint = new Vector3(aMidPoint.x, aMidPoint.y, 1);

            // z = 1 gives a point one unit in front of the camera, so the result is the direction
            // from the camera through the pinch midpoint.
            Vector3 aMidPointWorld = m_Camera.ScreenToWorldPoint(aScreenPoint);

            return (aMidPointWorld - m_CameraTransform.position).normalized * aDeltaDistance * TemplateConfig.GlobalConfig().MobileZoomSpeed;
        }

        return Vector3.zero;
    }

    void ClampPinch(ref Vector3 aDelta)
    {
        // Performance check
        if (aDelta.y == 0)
        {
            return;
        }

        // Scales the whole vector so y lands exactly on Max while keeping its direction: y 50, Max
        // 60 and delta.y 20 give a ratio of 0.5.
        if (m_CameraTransform.position.y + aDelta.y > m_CameraLimit.AxisY.Max)
        {
            float aDeltaY = m_CameraLimit.AxisY.Max - m_CameraTransform.position.y;
            float aRatio = aDeltaY / aDelta.y;
            aDelta *= aRatio;
        }
        else if (m_CameraTransform.position.y + aDelta.y < m_CameraLimit.AxisY.Min)
        {
            float aDeltaY = m_CameraTransform.position.y - m_CameraLimit.AxisY.Min;
            // delta.y is negative here, hence Abs: y 15, Min 10 and delta.y −10 give a ratio of
            // 0.5.
            float aRatio = Mathf.Abs(aDeltaY / aDelta.y);
            aDelta *= aRatio;
        }
    }

    void UpdateLimits()
    {
        // Angle from straight down to the top edge of view; with pitch 60 and FOV 60 it is 60°,
        // the bottom term is 0, and at height 10 AxisZ.Max becomes Top.z − 17.3 while AxisZ.Min
        // equals Bottom.z.
        float aCameraSightAngleToUp = 90.0f - m_CameraTransform.rotation.eulerAngles.x + m_Camera.fieldOfView / 2.0f;
        float aCameraSiteAngleToCenter = m_Camera.fieldOfView - aCameraSightAngleToUp;
        m_CameraLimit.AxisZ.Max = m_CameraLimit.Top.position.z - Mathf.Tan(aCameraSightAngleToUp * Mathf.Deg2Rad) * m_CameraTransform.position.y;
        m_CameraLimit.AxisZ.Min = m_CameraLimit.Bottom.position.z - Mathf.Tan(aCameraSiteAngleToCenter * Mathf.Deg2Rad) * m_CameraTransform.position.y;

        //calculate far plane size
        float farHalfPlaneSize = 2 * m_Camera.farClipPlane * Mathf.Tan(m_Camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
        // farHalfPlaneSize is the full far-plane height; multiplying by aspect gives its width.
        float farHalfPlaneSizeHorizontal = farHalfPlaneSize * m_Camera.aspect;

        //calculate angle of view
        float cameraSightAngleToRight = Mathf.Atan((farHalfPlaneSizeHorizontal / 2) / m_Camera.farClipPlane);
        float cameraSightAngleToLeft = cameraSightAngleToRight;

        m_CameraLimit.AxisX.Max = m_CameraLimit.Right.position.x - Mathf.Tan(cameraSightAngleToRight) * m_CameraTransform.position.y;
        m_CameraLimit.AxisX.Min = m_CameraLimit.Left.position.x + Mathf.Tan(cameraSightAngleToLeft) * m_CameraTransform.position.y;
    }

    void ClampMovementWithinLimits(ref Vector3 aDeltaPos)
    {
        // Each axis is clamped on its own, and a delta that would cross a bound is replaced so
        // that the camera lands exactly on it.
        if (m_CameraTransform.position.x + aDeltaPos.x >= m_CameraLimit.AxisX.Max)
        {
            aDeltaPos.x = m_CameraLimit.AxisX.Max - m_CameraTransform.position.x;
        }
        else if (m_CameraTransform.position.x + aDeltaPos.x <= m_CameraLimit.AxisX.Min)
        {
            aDeltaPos.x = m_CameraLimit.AxisX.Min - m_CameraTransform.position.x;
        }

        if (m_CameraTransform.position.z + aDeltaPos.z >= m_CameraLimit.AxisZ.Max)
        {
            aDeltaPos.z = m_CameraLimit.AxisZ.Max - m_CameraTransform.position.z;
        }
        else if (m_CameraTransform.position.z + aDeltaPos.z <= m_CameraLimit.AxisZ.Min)
        {
            aDeltaPos.z = m_CameraLimit.AxisZ.Min - m_CameraTransform.position.z;
        }
    }

    Vector3 GetPointOnGroundPlane(Vector2 aScreenPos)
    {
        // Create a ray from the m_Camera going through the mouse position
        Vector3 aScreenPoint = new Vector3(aScreenPos.x, aScreenPos.y, 1);
        // The ray starts one unit in front of the camera and points away from it; the returned
        // point is where Plane.Raycast says it meets y = 0.
        Vector3 aPoint = m_Camera.ScreenToWorldPoint(aScreenPoint);
        Vector3 aDir = aPoint - m_CameraTransform.position;

        Ray aRay = new Ray(aPoint, aDir);

        // Calculate on which distance on the ray you hit the plane
        // Enter is used because this is equal to the point you're looking for
        float aEnter;
        m_GroundPlane.Raycast(aRay, out aEnter);

        return aRay.GetPoint(aEnter);
    }

    /// <summary>
    /// Inspector pairing of a limit type with the CameraLimit prefab that SetCameraLimit
    /// instantiates.
    /// </summary>
    [System.Serializable]
    struct CameraLimitConfig
    {
        public ECameraLimitType Type;
        public CameraLimit Prefab;
    }
}
