/*
 * Turns the grid camera around the sphere at the container's centre, either as a timed lerp run in
 * Update or by following a drag. A GRID_ROTATION command, or LerpCameraOverTimeToPosNodeView,
 * stores start and end angles and sets the controller's camera type to Waiting. Update then steps
 * the rotater each frame. When the lerp ends it restores the camera type, broadcasts a
 * GRID_ROTATION report and may invoke a stored NodeView callback. RotateCameraTo turns the rotater
 * by a drag's change in latitude and longitude, then pulls it back within a margin of the
 * outermost node views, using angles in degrees from GetDistanceToEquator and
 * GetDistanceToGreenwich.
 */
using System;
using Allalor.Igloo.ExtensionMethods.Dotnet;
using UnityEngine;

public class GridRotationHandler : MonoBehaviour, ICDCommandListener, ICDReportListener
{
	/// <summary>
	/// Seeds the point that RotateCameraTo measures the next drag against; the first drag step is
	/// taken from whatever point is stored here.
	/// </summary>
	public Vector3 LastMovePos { set { m_LastMovePos = value; } }
	[SerializeField] private GridController m_GridController;
	/// <summary>
	/// Margin in degrees that the view may pass beyond the highest, lowest, rightmost or leftmost
	/// node view before the clamps pull it back.
	/// </summary>
	[SerializeField] private float m_RotationLockAngleThreshold = 4f;
	/// <summary>
	/// Extra degrees added to the Greenwich clamp's turn, on the side given by the comparison
	/// factor.
	/// </summary>
	readonly float GREENWICH_FLOAT_SAFETY = 0.01f;
	
	Transform m_GridCameraRotater;
	private Camera m_GridCamera;

	private Transform m_WantedPositionRotater;
	private Transform m_GhostRotater;

	private Transform m_ContainerTransform;
	private Transform m_CameraTarget;

	/// <summary>
	/// m_LerpTime counts down from the duration held in m_LerpTimeRemaining, so their ratio runs
	/// from 1 to 0 over the lerp.
	/// </summary>
	private float m_LerpTime;
	private float m_LerpTimeRemaining;
	private float m_LerpCameraStartPosXAxis;
	private float m_LerpCameraEndPosXAxis;
	/// <summary>
	/// Angle already applied; Update rotates only by the difference from it, so each frame adds an
	/// increment rather than an absolute turn.
	/// </summary>
	private float m_LastLerpedAngleXAxis;
	
	private float m_LerpCameraStartPosYAxis;
	private float m_LerpCameraEndPosYAxis;
	private float m_LastLerpedAngleYAxis;

	/// <summary>
	/// Invoked with m_NodeViewForArgs once the lerp ends; cleared by command-driven rotations and
	/// by closing the HabitatRaceScreen.
	/// </summary>
	private Action<NodeView> m_NodeViewActionToCallAfterLerp;
	private NodeView m_NodeViewForArgs;
	private EGridCameraType m_EGridCameraTypeAfterLerp;
	private Vector3 m_LastMovePos;
	private bool m_IsLerpAlsoAroundYAxis;


	/// <summary>
	/// Caches transforms from m_GridController, which must be assigned before this runs, then
	/// registers with the grid manager and with CDCore.
	/// </summary>
	void Awake()
	{
		m_GridCamera = m_GridController.GridCamera;
		m_GridCameraRotater = m_GridController.GridCameraRotater;
		m_WantedPositionRotater = m_GridController.WantedPositionRotater;
		m_GhostRotater = m_GridController.DragRotater;

		m_ContainerTransform = m_GridController.ContainerTransform;
		m_CameraTarget = m_GridController.CameraTarget;
		
		Manager.Grid.GridRotationHandler = this;
		RegisterListener();
	}

	private void OnDestroy()
	{
		if (Manager.CDCore.IsNotNullExt())
		{
			UnregisterListener();
		}
	}

	private void RegisterListener()
	{
		Manager.CDCore.Register((ICDCommandListener) this);
		Manager.CDCore.Register((ICDReportListener) this);
	}

	private void UnregisterListener()
	{
		Manager.CDCore.Unregister((ICDCommandListener) this);
		Manager.CDCore.Unregister((ICDReportListener) this);
	}

	public void OnCommand(CDDispatch aDispatch)
	{
		switch (aDispatch.m_DispatchID)
		{
			case CDDispatchId.GRID_ROTATION:
				// Three or more params are X angle, Y angle and duration; otherwise the two params
				// are X angle and duration. Each must be a boxed float, since unboxing to float
				// fails for any other type.
				if (aDispatch.m_Params.Length >= 3 )
				{
					RotateTwoAxis((float) aDispatch.m_Params[0], (float) aDispatch.m_Params[1],
						(float) aDispatch.m_Params[2]);
				}
				else
				{
					RotateOneAxis((float) aDispatch.m_Params[0], (float) aDispatch.m_Params[1]);
				}
				break;
		}
	}

	public void OnReport(CDDispatch aDispatch)
	{
		switch (aDispatch.m_DispatchID)
		{
			case CDDispatchId.SCREEN_CLOSE:
				BaseScreen closeScreen = (BaseScreen) aDispatch.m_Params[0];
				// Dropping the callback means a lerp that is still running finishes without
				// setting the grid state to Idle or calling back.
				if (closeScreen.ScreenType == EScreen.HabitatRaceScreen) //Ugly
				{
					m_NodeViewActionToCallAfterLerp = null;
				}
				break;
		}
	}

	void Update()
	{
		// Runs only while a lerp has set the camera type to Waiting; finishing sets another type,
		// which stops it.
		if (m_GridController.GridCameraType != EGridCameraType.Waiting)
			return;

		m_LerpTime -= Time.deltaTime;

		// Example: start 10, end 30, duration 1 s; halfway the ratio is 0.5, the angle is 20 and
		// the step is 20 - 10. With a zero duration the ratio becomes negative infinity, which
		// Mathf.Lerp clamps to 0, so the end angle is reached on the first frame.
		float angle = Mathf.Lerp(m_LerpCameraEndPosXAxis, m_LerpCameraStartPosXAxis, m_LerpTime / m_LerpTimeRemaining);
		m_GridCameraRotater.Rotate(Vector3.right, angle - m_LastLerpedAngleXAxis);
		m_LastLerpedAngleXAxis = angle;
		
		if (m_IsLerpAlsoAroundYAxis)
		{
			angle = Mathf.Lerp(m_LerpCameraEndPosYAxis, m_LerpCameraStartPosYAxis, m_LerpTime / m_LerpTimeRemaining);
			m_GridCameraRotater.Rotate(Vector3.up, -(angle - m_LastLerpedAngleYAxis));
			m_LastLerpedAngleYAxis = angle;
		}

		// Clears the z component of the rotation quaternion, then copies the result to the
		// wanted-position rotater so both stay aligned.
		Quaternion resetZ = m_GridCameraRotater.rotation;
		resetZ.z = 0;
		m_GridCameraRotater.rotation = resetZ;
		m_WantedPositionRotater.rotation = m_GridCameraRotater.rotation;

		// The final frame has already applied its step; the clamped ratio makes that step land
		// exactly on the end angle.
		if (m_LerpTime < 0f)
		{
			m_GridController.GridCameraType = m_EGridCameraTypeAfterLerp;
			// GridTransitionHandler advances its transition state on this report.
			Manager.CDCore.BroadcastReport(CDDispatchId.GRID_ROTATION);

			if (m_NodeViewActionToCallAfterLerp != null)
			{
				// The grid is set to Idle before the callback runs, so the callback sees the grid
				// as idle.
				Manager.Grid.GridState = GridManager.EGridState.Idle;
				m_NodeViewActionToCallAfterLerp(m_NodeViewForArgs);
			}
		}
	}

	/// <summary>
	/// Clearing the callback after setup cancels any NodeView callback pending from an earlier
	/// lerp.
	/// </summary>
	void RotateOneAxis(float aNewXAngle, float aTime)
	{
		LerpCameraOverTimeToPosX(aTime, aNewXAngle, EGridCameraType.Manual, false);
		m_NodeViewActionToCallAfterLerp = null;
	}

	/// <summary>
	/// The Y setup must follow the X call, which resets the timer and turns on the Y step.
	/// </summary>
	void RotateTwoAxis(float aNewXAngle, float aNewYAngle, float aTime)
	{
		LerpCameraOverTimeToPosX(aTime, aNewXAngle, EGridCameraType.Manual, true);
		LerpCameraOverTimeToPosY(aNewYAngle);
		m_NodeViewActionToCallAfterLerp = null;
	}

	public void LerpCameraOverTimeToPosNodeView(float aXLevel, float aYLevel, float aDelay,
		Action<NodeView> aToCallAfterLerp, NodeView aArg, EGridCameraType aCameraTypeAfterLerp)
	{
		LerpCameraOverTimeToPosX(aDelay, aXLevel, aCameraTypeAfterLerp, true);
		LerpCameraOverTimeToPosY(aYLevel);
		// Stored after setup so that Update invokes them when this lerp finishes.
		m_NodeViewActionToCallAfterLerp = aToCallAfterLerp;
		m_NodeViewForArgs = aArg;
	}

	void LerpCameraOverTimeToPosX(float aDelay, float aXLevel, EGridCameraType aEGridCameraTypeAfterLerp,
		bool aIsLerpAlsoAroundYAxis)
	{
		m_LerpTime = aDelay;
		m_LerpTimeRemaining = aDelay;

		// Reads the angle at the screen-centre hit. It is NaN when the raycast misses, and the end
		// angle is then used as the start, so no X rotation is applied.
		m_LerpCameraStartPosXAxis = GetCameraLookAtDistanceToEquator();
		if (float.IsNaN(m_LerpCameraStartPosXAxis))
			m_LerpCameraStartPosXAxis = aXLevel;
		m_LerpCameraEndPosXAxis = aXLevel;
		// Starting the applied angle at the start value makes the first Update step a small
		// increment instead of a jump.
		m_LastLerpedAngleXAxis = m_LerpCameraStartPosXAxis;
		m_IsLerpAlsoAroundYAxis = aIsLerpAlsoAroundYAxis;
		// Setting Waiting lets Update begin stepping; the type stored next is restored when the
		// lerp ends.
		m_GridController.GridCameraType = EGridCameraType.Waiting;
		m_EGridCameraTypeAfterLerp = aEGridCameraTypeAfterLerp;
	}

	void LerpCameraOverTimeToPosY(float aYLevel)
	{
		// The Y start comes from the camera's own position, while the X start comes from the
		// screen-centre raycast.
		m_LerpCameraStartPosYAxis = GetDistanceToGreenwich(m_GridCamera.transform.position);
		m_LerpCameraEndPosYAxis = aYLevel;
		m_LastLerpedAngleYAxis = m_LerpCameraStartPosYAxis;
	}

	float GetCameraLookAtDistanceToEquator()
	{
		// Casts from the screen centre up to 100 units against the given layer mask, and returns
		// the latitude of the hit.
		Ray ray = m_GridCamera.ScreenPointToRay(new Vector3(Screen.width / 2f, Screen.height / 2f));
		RaycastHit hit;

		if (Physics.Raycast(ray, out hit, 100f, 256))
		{
			return GetDistanceToEquator(hit.point);
		}

		Debug.LogWarning("GetCameraLookAtDistanceToEquator::We're out of the sphere D: ; in outer space :o ?");
		return float.NaN;
	}

	public float GetDistanceToEquator(Vector3 aSpherePosition)
	{
		// Latitude around the container centre, from -90 to 90: a point straight above gives 90,
		// one level with the centre gives 0, one straight below gives -90.
		float value = 90f - Vector3.Angle(Vector3.up, aSpherePosition - m_ContainerTransform.position);
		return value;
	}

	public float GetDistanceToGreenwich(Vector3 aSpherePosition)
	{
		// Same measure taken against the right axis: a point along +right gives 90, one on the
		// plane through the centre across right gives 0, one along -right gives -90.
		float value = 90f - Vector3.Angle(Vector3.right, aSpherePosition - m_ContainerTransform.position);
		return value;
	}

	public void RotateCameraTo(Vector3 aPos)
	{
		// Nothing is done when the point has not moved since the last call.
		if (aPos == m_LastMovePos)
			return;

		DoXAxisLogic(aPos);
		DoYAxisLogic(aPos);
		KillZRotation();

		m_LastMovePos = aPos;
	}

	private void KillZRotation()
	{
		Quaternion rot = m_GridCameraRotater.transform.rotation;
		rot.z = 0;
		m_GridCameraRotater.transform.rotation = rot;

		rot = m_WantedPositionRotater.transform.rotation;
		rot.z = 0;
		m_WantedPositionRotater.transform.rotation = rot;
	}

	private void DoXAxisLogic(Vector3 aPos)
	{
		// Projecting both points onto the plane x = 0 keeps only the part of the drag that turns
		// about the right axis.
		Vector3 newPosProjected = aPos;
		newPosProjected.x = 0;
		Vector3 oldPosProjected = m_LastMovePos;
		oldPosProjected.x = 0;
		float angle = Vector3.Angle(newPosProjected, oldPosProjected);
		Vector3 cross = Vector3.Cross(newPosProjected, oldPosProjected);

		// The cross product points along +right or -right depending on drag direction, so
		// Vector3.Angle gives 0 or 180. The cosines of those values, as passed here, are positive
		// and negative, which sets the sign of the turn.
		angle *= Mathf.Sign(Mathf.Cos(Vector3.Angle(cross, Vector3.right)));

		m_GridCameraRotater.transform.Rotate(Vector3.right, angle);
		RespectDistanceToEquator();
	}

	private void RespectDistanceToEquator()
	{
		NodeView highestNodeView = m_GridController.GetHighestNodeView();
		NodeView lowestNodeView = m_GridController.GetLowestNodeView();

		if (highestNodeView == null ||
		    lowestNodeView == null)
		{
			//If we assume this happens, this shouldn't make the game crash lol
			return;
		}

		// A missed raycast gives NaN; every comparison with NaN is false, so no clamp happens.
		float camDistanceToEquator = GetCameraLookAtDistanceToEquator();
		// The lowest node is checked only when the highest one did not clamp.
		if (!CheckDistanceToEquator(highestNodeView, camDistanceToEquator, 1))
		{
			CheckDistanceToEquator(lowestNodeView, camDistanceToEquator, -1);
		}
	}

	private bool CheckDistanceToEquator(NodeView aLimitNodeView, float aCamDistanceToEquator, int aComparisonFactor)
	{
		float nodeDistance = GetDistanceToEquator(aLimitNodeView.transform.position) +
		                     m_RotationLockAngleThreshold * aComparisonFactor;
		float adjustment = aCamDistanceToEquator - nodeDistance;

		// Example with threshold 4: highest node at 30 gives limit 34; a view at 37 gives 3, so
		// the rotater turns -3. Lowest node at -20 gives limit -24; a view at -26 gives -2, times
		// -1 is positive, so it turns 2.
		if (adjustment * aComparisonFactor > 0)
		{
			m_GridCameraRotater.Rotate(Vector3.right, -adjustment, Space.Self);
			return true;
		}

		return false;
	}

	private void DoYAxisLogic(Vector3 aPos)
	{
		// Same as the X step, projected onto the plane y = 0 and signed against up.
		Vector3 newPosProjected = aPos;
		newPosProjected.y = 0;
		Vector3 oldPosProjected = m_LastMovePos;
		oldPosProjected.y = 0;

		float angle = Vector3.Angle(newPosProjected, oldPosProjected);
		Vector3 cross = Vector3.Cross(newPosProjected, oldPosProjected);

		angle *= Mathf.Sign(Mathf.Cos(Vector3.Angle(cross, Vector3.up)));

		m_GridCameraRotater.Rotate(Vector3.up, angle);
		RespectDistanceToGreenwich();
	}

	private void RespectDistanceToGreenwich()
	{
		NodeView rightNodeView = m_GridController.GetRightmostNodeView();
		NodeView leftNodeView = m_GridController.GetLeftmostNodeView();

		if (rightNodeView == null ||
		    leftNodeView == null)
		{
			//If we assume this happens, this shouldn't make the game crash lol
			return;
		}

		float camDistanceToGreenwich = GetDistanceToGreenwich(m_GridCamera.transform.position);
		// Only the node on the camera's side of Greenwich is checked: the rightmost for zero or
		// above, the leftmost below zero.
		if (camDistanceToGreenwich >= 0)
		{
			CheckDistanceToGreenwich(rightNodeView, camDistanceToGreenwich, 1);
		}
		else
		{
			CheckDistanceToGreenwich(leftNodeView, camDistanceToGreenwich, -1);
		}
	}

	private void CheckDistanceToGreenwich(NodeView aLimitNodeView, float aCamDistanceToGreenwich,
		int aComparisonFactor)
	{
		float nodeDistance = GetDistanceToGreenwich(aLimitNodeView.transform.position) +
		                     m_RotationLockAngleThreshold * aComparisonFactor;
		// Example: rightmost node at 40 with threshold 4 gives limit 44; a camera at 45 gives 1 +
		// 0.01 = 1.01, so the rotater turns 1.01 about up.
		float adjustment = aCamDistanceToGreenwich - nodeDistance + (GREENWICH_FLOAT_SAFETY * aComparisonFactor);

		if (adjustment * aComparisonFactor > 0)
		{
			m_GridCameraRotater.Rotate(Vector3.up, adjustment, Space.Self);
		}
	}

	public void RotateCamera(Vector3 aPos)
	{
		Vector3 toVector = aPos - m_ContainerTransform.position;
		Vector3 fromVector = m_GridCamera.transform.position - m_ContainerTransform.position;
		Vector3 crossVector = Vector3.Cross(fromVector, toVector);
		float signedAngle = Vector3.Angle(fromVector, toVector);
		// Turns in world space about the axis perpendicular to both offsets, by the angle between
		// them, so the camera's offset from the container swings toward aPos.
		m_GridCameraRotater.transform.Rotate(crossVector, signedAngle, Space.World);

		m_WantedPositionRotater.transform.rotation = m_GridCameraRotater.transform.rotation;
	}

	public Vector3 CalculateLocalHit(RaycastHit aHit)
	{
		return aHit.point - m_CameraTarget.transform.position;
	}

	public void RotateGhost(Vector3 aPreviousPos, Vector3 aNewPos)
	{
		Vector3 fromVector = aPreviousPos - m_ContainerTransform.position;
		Vector3 toVector = aNewPos - m_ContainerTransform.position;
		Vector3 crossVector = Vector3.Cross(fromVector, toVector);
		float signedAngle = Vector3.Angle(fromVector, toVector);
		// Applies the same swing between the two points to the drag rotater, then clears its z
		// component.
		m_GhostRotater.transform.Rotate(crossVector, signedAngle, Space.World);

		Quaternion rot = m_GhostRotater.transform.rotation;
		rot.z = 0;
		m_GhostRotater.transform.rotation = rot;
	}
}
