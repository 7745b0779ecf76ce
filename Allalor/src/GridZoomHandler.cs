/*
 * Zooms the grid by sliding the grid camera, its wanted position and the raycast camera along
 * their view directions. The zoom level is a scale where 1 is the starting view. Awake measures
 * each camera's distance to the sphere at level 1, and a level change moves each camera by that
 * distance times the change. In Manual camera mode, with the pointer off UI, scrolling or a
 * two-finger pinch changes the level at once within the clamp range. Menu zoom commands instead
 * lerp the level over time in Update, saving the earlier level so a reset can return to it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GridZoomHandler : MonoBehaviour, ICDCommandListener
{
	[SerializeField] private GridController m_GridController;
    
    private Camera m_RaycastCamera;
	private Transform m_WantedCameraPos;
	private Camera m_GridCamera;
	/// <summary>
	/// Measured once at level 1; every move is scaled by it.
	/// </summary>
	private float m_GridCamInitialDistanceToTarget;
	private float m_RaycastCamInitialDistanceToTarget;
	static readonly float INITIAL_ZOOM = 1f;

	[SerializeField] private float m_CurrentZoomLevel;

	[SerializeField] private float m_ScrollZoomFactor = 0.1f;
	[SerializeField] private float m_PinchZoomFactor = 0.0015f;
	[SerializeField] private float m_MaxZoomOutLevel = 2f;
	[SerializeField] private float m_MaxZoomInLevel = 0.33f;
	[SerializeField] private float m_ZoomLevelDuringMenu = 1.1f;

	[SerializeField] private bool m_ZoomReset = true;

	private float m_ZoomLerpTime;
	/// <summary>
	/// A negative value means no zoom lerp is running.
	/// </summary>
	private float m_ZoomLerpTimeRemaining = -1;

	private float m_ZoomLerpLevelStart;
	private float m_ZoomLerpLevelEnd;

	private bool m_ZoomSaved = false;
	private float m_ZoomSavedLevel;

	public bool m_EnableZoom = true;
	
	public float MaxZoomOutFactor
	{
		get { return m_MaxZoomOutLevel; }
	}

	public float MaxZoomInFactor
	{
		get { return m_MaxZoomInLevel; }
	}

	void Awake()
	{
		m_RaycastCamera = m_GridController.RaycastCamera;
		m_GridCamera = m_GridController.GridCamera;
		m_WantedCameraPos = m_GridController.WantedPosition;
		m_CurrentZoomLevel = INITIAL_ZOOM;
		m_GridCamInitialDistanceToTarget = GetDistanceLookAtSphere(m_GridCamera);
		m_RaycastCamInitialDistanceToTarget = GetDistanceLookAtSphere(m_RaycastCamera);

		Manager.CDCore.Register(this);
	}
    
	float GetDistanceLookAtSphere(Camera aCamera)
	{
		var ray = aCamera.ScreenPointToRay(new Vector3(Screen.width / 2f, Screen.height / 2f));
		RaycastHit hit;

		// On a miss this logs an error and returns NaN.
		if (Physics.Raycast(ray, out hit, 100f, 256))
		{
			return (aCamera.transform.position - hit.point).magnitude;
		}

		Debug.LogError("Couldn't raycast Grid Camera to sphere");
		return float.NaN;
	}

	private void OnDestroy()
	{
		if (Manager.CDCore != null)
		{
			Manager.CDCore.Unregister(this);
		}
	}

	public void OnCommand(CDDispatch aCDDispatch)
	{
		switch (aCDDispatch.m_DispatchID)
		{
			case CDDispatchId.GRID_ZOOM_RESET:
				ResetZoom();
				break;
			 
			case CDDispatchId.GRID_ZOOM_MENU:
				ZoomForMenu();
				break;
		}
	}

	public void ZoomForMenu()
	{
		// Only the first menu zoom saves the level, so repeated menu zooms still reset to the
		// level from before the first one.
		if (!m_ZoomSaved)
		{
			m_ZoomSavedLevel = m_CurrentZoomLevel;
			m_ZoomSaved = true;
		}

		ZoomAtLevelLerp(m_ZoomLevelDuringMenu, m_GridController.SelectionToNodeViewTime);
	}

	private void ResetZoom()
	{
		// Does nothing unless a level was saved and resetting is enabled; the saved level is used
		// only once.
		if (!m_ZoomSaved ||
		    !m_ZoomReset)
		{
			return;
		}

		m_ZoomSaved = false;
		ZoomAtLevelLerp(m_ZoomSavedLevel, m_GridController.SelectionToNodeViewTime);
	}

	void Update()
	{
		bool isNotGoingOnOverUI = !EventSystem.current.IsPointerOverGameObject() &&
		                    m_GridController.GridCameraType == EGridCameraType.Manual;

        if (m_EnableZoom)
        {
            if (isNotGoingOnOverUI)
                DoZoomCameraLogic();
        }
        
        // Lerps keep advancing even while manual zoom is disabled or blocked.
        ZoomLerpLogic();
    }

    private void DoZoomCameraLogic()
    {
	    if (Input.mouseScrollDelta != Vector2.zero)
	    {
		    // Scrolling up gives a negative factor: one notch with factor 0.1 turns level 1 into
		    // 0.9.
		    ZoomGrid(-Input.mouseScrollDelta.y * m_ScrollZoomFactor);
	    }
	    else if (Input.touchCount == 2)
	    {
		    m_GridController.IsCameraMoving = false;
		    // Store both touches.
		    Touch touchZero = Input.GetTouch(0);
		    Touch touchOne = Input.GetTouch(1);

		    // Find the position in the previous frame of each touch.
		    Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
		    Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

		    // Find the magnitude of the vector (the distance) between the touches in each frame.
		    var prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
		    var touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

		    // Find the difference in the distances between each frame.
		    var deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

		    // Spreading the fingers makes the difference negative, which lowers the level; a 100
		    // pixel change gives a factor of 0.15.
		    if (!Manager.Input.BlockInput && deltaMagnitudeDiff != 0)
			    ZoomGrid(deltaMagnitudeDiff * m_PinchZoomFactor);
	    }
	}

    void ZoomGrid(float aFactor)
    {
	    // Multiplying keeps steps proportional to the current level; the result is then clamped,
	    // to 0.33 through 2 with the defaults.
	    var newZoom = m_CurrentZoomLevel * (1 + aFactor);

	    newZoom = Mathf.Clamp(newZoom, m_MaxZoomInLevel, m_MaxZoomOutLevel);
	    
	    ZoomAtLevel(newZoom);
    }

    public void ZoomAtLevel(float aLevel)
	{
		// Example: with an initial distance of 10, going from level 1 to 1.5 moves the camera 5
		// units backward along its forward axis.
		m_GridCamera.transform.position -=
			m_GridCamera.transform.forward.normalized * m_GridCamInitialDistanceToTarget * (aLevel - m_CurrentZoomLevel);
		m_WantedCameraPos.position -=
			m_GridCamera.transform.forward.normalized * m_GridCamInitialDistanceToTarget * (aLevel - m_CurrentZoomLevel);

		m_RaycastCamera.transform.position -=
			m_RaycastCamera.transform.forward.normalized * m_RaycastCamInitialDistanceToTarget *
			(aLevel - m_CurrentZoomLevel);

		m_CurrentZoomLevel = aLevel;
	}

	void ZoomLerpLogic()
	{
		if (m_ZoomLerpTimeRemaining < 0)
			return;

		m_ZoomLerpTimeRemaining -= Time.deltaTime;
		// The ratio runs from 1 to 0; once the remaining time drops below 0, Mathf.Lerp clamps to
		// the end level and the next frame stops the lerp.
		var zoom = Mathf.Lerp(m_ZoomLerpLevelEnd, m_ZoomLerpLevelStart, m_ZoomLerpTimeRemaining / m_ZoomLerpTime);
		ZoomAtLevel(zoom);
	}

	public void ZoomAtLevelLerp(float aLevel, float aTime)
	{
		m_ZoomLerpTime = aTime;
		m_ZoomLerpTimeRemaining = aTime;

		m_ZoomLerpLevelEnd = aLevel;
		m_ZoomLerpLevelStart = m_CurrentZoomLevel;
	}
}
