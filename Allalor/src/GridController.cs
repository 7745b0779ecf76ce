/*
 * Drives the on-screen hexagon grid. It keeps one pooled NodeView for each occupied position of
 * the currently shown grid, and it reacts to dispatches from Manager.CDCore, both as commands and
 * as reports. GRID_SHOW builds the views and centres the camera, GRID_NODE_REFRESH and
 * GRID_NODE_SWAP keep views and cluster leaders in step with the model, and GRID_HIDE returns
 * everything to the pool. A tap arrives as an INPUT_TAP report and is raycast to a node view. It
 * is then rebroadcast as GRID_NODE_TAP and becomes either a cluster gather or a GRID_NODE_SELECT
 * command, which recentres the camera and opens or refreshes the matching screen.
 * m_PosToNodeViews, m_ClickableNodeViews and the selected and last-selected views are the state
 * all these paths share.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using allalor.localization.driver;
using Allalor.Igloo.ExtensionMethods.Dotnet;
using allalor.common.patterns;

public class GridController : MonoBehaviour, ICDCommandListener, ICDReportListener
{
	[Header("Grid")]
	[SerializeField]
	protected GameObject m_NodeContainer;
	[SerializeField]
	protected Transform m_NodeLinkContainer;
	[SerializeField]
	protected GridInputHandler m_InputHandler;
	[SerializeField]
	protected GridRotationHandler m_RotationHandler;
	[SerializeField]
	protected GridTransitionHandler m_TransitionHandler;
	[SerializeField]
	protected GridZoomHandler m_ZoomHandler;

	/// <summary>
	/// Each NodeView built by AddNodeView receives this Quadratic as its NodeViewClusterSize, and
	/// RefreshPositionsInCluster later feeds it the cluster size through VisualLevel.
	/// </summary>
	[Header("Formulae to tell how much time the hexagone height is, x = nb nodes in the cluster")]
	[SerializeField]
	protected Quadratic m_HexagoneClusterResize;

	[Header("Components")]
	[SerializeField]
	private Camera m_RaycastCamera;
	[SerializeField]
	private Transform m_CameraTarget;
	[SerializeField]
	private Transform m_GridCameraRotater;
	[SerializeField]
	private Camera m_GridCamera;
	[SerializeField]
	private Transform m_WantedPositionRotater;
	[SerializeField]
	private Transform m_WantedPosition;
	[SerializeField]
	private Transform m_DragRotater;
	[SerializeField]
	private Transform m_ContainerTransform;

	[SerializeField]
	protected Sprite m_GatherableInfoSprite;
	[SerializeField]
	protected Sprite m_GatherableInfoShadowSprite;
	[SerializeField]
	protected Sprite m_GatherableCriticalSprite;
	[SerializeField]
	protected Sprite m_GatherableCriticalShadowSprite;
    [SerializeField]
    protected float m_EnergyTransferPulseDelay;

	/// <summary>
	/// Maps a grid position id to its view for the shown grid. AddNodeView fills it,
	/// RefreshNodeViewVisual removes entries whose node is gone, and GRID_HIDE clears it.
	/// </summary>
	protected readonly Dictionary<int /* pos */, NodeView> m_PosToNodeViews = new Dictionary<int, NodeView>();
	/// <summary>
	/// Only views in this list can be hit by GetTouchedNodeView, so a view dropped from it stays
	/// visible but ignores taps.
	/// </summary>
	private List<NodeView> m_ClickableNodeViews;
	protected List<NodeView> m_TemporaryClickableNodeViews;
	private List<NodeAtPos> m_TemporarySelectedNodes;
	private	readonly DualKeyDictionary<int, int, GameObject> m_NodeLinkGameObjectDict = new DualKeyDictionary<int, int, GameObject>();
	/// <summary>
	/// Tension icons keyed by the lower cluster id first and the higher id second, so each pair of
	/// clusters has at most one icon.
	/// </summary>
	private readonly DualKeyDictionary<int, int, TensionIcon> m_TensionIcons = new DualKeyDictionary<int, int, TensionIcon>();
	/// <summary>
	/// Components added by AddGridTutoElement, kept so GRID_HIDE can destroy them with the grid.
	/// </summary>
	private readonly List<TutorialElement3D> m_TutorialElements3D = new List<TutorialElement3D>();
	[SerializeField]
	private float m_SelectionToNodeViewTime = 0.2f;
	/// <summary>
	/// False until the first CenterCamera call, which therefore snaps the camera with zero duration
	/// instead of animating.
	/// </summary>
	private bool m_InitalGridSpawned;

	/// <summary>
	/// Holds the selection that was active before the latest SelectNodeView call; used to detect a
	/// second tap on the same node and to restore the selection after the waste popup.
	/// </summary>
	private NodeView m_LastSelectedNodeView;
	private NodeView m_SelectedNodeView;

	private bool m_IsCameraMoving;

	[SerializeField]
	private GameObject m_NodeLink;

	private EGridCameraType m_GridCameraType = EGridCameraType.Manual;

	public GridInputHandler InputHandler { get { return m_InputHandler; } }
	public GridRotationHandler RotationHandler { get { return m_RotationHandler; } }
	public GridTransitionHandler TransitionHandler { get { return m_TransitionHandler; } }
	public GridZoomHandler ZoomHandler { get { return m_ZoomHandler; } }
	public Camera RaycastCamera { get { return m_RaycastCamera; } }
	public Transform CameraTarget { get { return m_CameraTarget; } }
	public Transform GridCameraRotater { get { return m_GridCameraRotater; } }
	public Camera GridCamera { get { return m_GridCamera; } }
	public Transform WantedPositionRotater { get { return m_WantedPositionRotater; } }
	public Transform WantedPosition { get { return m_WantedPosition; } }
	public Transform DragRotater { get { return m_DragRotater; } }
	public Transform ContainerTransform { get { return m_ContainerTransform; } }
	public EGridCameraType GridCameraType { get { return m_GridCameraType; } set { m_GridCameraType = value; } }
	public bool IsCameraMoving { get { return m_IsCameraMoving; } set { m_IsCameraMoving = value; } }
	public float SelectionToNodeViewTime { get { return m_SelectionToNodeViewTime; } }

	protected GridController()
	{
		
	}

	/// <summary>
	/// Registers this instance as the grid controller, subscribes to both dispatch channels, and
	/// starts broadcasting GRID_DISPLAY_ENERGY_TRANSFER immediately and then every
	/// m_EnergyTransferPulseDelay seconds until OnDestroy cancels it.
	/// </summary>
	protected virtual void Awake()
	{
		Manager.Grid.GridController = this;

		RegisterListener();
        InvokeRepeating(nameof(DisplayEnergyTransferFXs), 0, m_EnergyTransferPulseDelay);
	}

	private void ShowGrid(int aIndex)
	{
		// Creates and colours a view for every node of the current grid before anything else reads
		// m_PosToNodeViews; CenterCamera below indexes that map directly.
		foreach (Node node in Manager.Grid.CurrentGrid)
		{
			// Create the node
			var nodeView = AddNodeView(node);
			nodeView.SetNodeViewColor();
		}
		// Removes all existing node link objects and then resets their lookup, so no link from a
		// previous grid survives.
		for (int i = m_NodeLinkContainer.childCount - 1; i >= 0; i--)
		{
			GameObject.Destroy(m_NodeLinkContainer.GetChild(i).gameObject);
		}
		m_NodeLinkGameObjectDict.Clear();

		if (m_ClickableNodeViews == null)
		{
			m_ClickableNodeViews = new List<NodeView>(m_NodeContainer.transform.childCount);
		}
		// Collects every NodeView under the node container as clickable, so taps reach the views
		// just created.
		for (int i = 0; i < m_NodeContainer.transform.childCount; i++)
		{
			NodeView nodeView = m_NodeContainer.transform.GetChild(i).GetComponent<NodeView>();
			if (nodeView != null)
			{
				// The pos is NOT known at that moment, because it is reassigned after upon a node view movement
				m_ClickableNodeViews.Add(nodeView);
			}
		}

		// Camera centring and the resumption of timed actions both need the views to exist, so
		// they run last.
		CenterCamera();
		// Relaunch the actions timer
        ResumeTimedActions();
    }

	// This method is made to continue the timed action from where they were interrupted
	private void ResumeTimedActions()
	{
        // Every action's node must have a view in the shown grid, or the lookup returns null and
        // the call throws.
        var constructionActions = Manager.Grid.GetConstructionActions(Manager.Grid.CurrentGridIndex);
        // Each running construction gets its view redrawn for the race it will become, and the
        // action is handed to the view to follow.
        for (var i = 0; i < constructionActions.Count; i++)
        {
            var constructionAction = constructionActions[i];
            var nodeView = GetNodeViewAtPos(constructionAction.Node.PositionId);
            var constructionNode = (ConstructionNodeData)constructionAction.Node.Data;
            nodeView.RefreshConstruction(constructionAction.Node, constructionNode.RaceToBe);
            nodeView.CurrentTimedAction = constructionAction;
        }

        var cleaningActions = Manager.Grid.GetCleaningActions(Manager.Grid.CurrentGridIndex);
        // Each running cleaning action gets its progress effect shown again, and the view is bound
        // to the action.
        for (var i = 0; i < cleaningActions.Count; i++)
        {
            var cleaningAction = cleaningActions[i];
            var nodeView = GetNodeViewAtPos(cleaningAction.Node.PositionId);
            var cleaningNode = (CleaningNodeData)cleaningAction.Node.Data;
            nodeView.DisplayCleanProgressFX(default(Color));
            nodeView.CurrentTimedAction = cleaningAction;
        }
    }

	/// <summary>
	/// Stops listening and stops the repeating energy pulse started in Awake.
	/// </summary>
	private void OnDestroy()
	{
		// The CDCore can be cleared before here. so need to check null
		if (Manager.CDCore.IsNotNullExt())
		{
			UnregisterListener();
        }
        CancelInvoke();
	}

	private void RegisterListener()
	{
		Manager.CDCore.Register((ICDCommandListener)this);
		Manager.CDCore.Register((ICDReportListener)this);
	}

	private void UnregisterListener()
	{
		Manager.CDCore.Unregister((ICDCommandListener)this);
		Manager.CDCore.Unregister((ICDReportListener)this);
	}

	/// <summary>
	/// Handles commands. Several cases only broadcast a PLAYSOUND command, while selection, tap,
	/// cluster size, tension icon and tutorial cases change the grid view.
	/// </summary>
	public void OnCommand(CDDispatch aDispatch)
	{
		switch (aDispatch.m_DispatchID)
		{
			case CDDispatchId.GRID_NODE_SELECT:
				NodeView nodeView = (NodeView)aDispatch.m_Params[0];
				OnNodeSelect(nodeView);
				// The tap sound is broadcast after OnNodeSelect, including when OnNodeSelect
				// returned early for a node that is not selectable.
				Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND, SoundStringHolder.GRID_NODE_TAP);
				break;
			case CDDispatchId.GRID_NODE_TAP:
				NodeView touchedNode = (NodeView)aDispatch.m_Params[0];
				NodeTap(touchedNode);
				break;
			case CDDispatchId.GRID_NODE_RACE_CONSTRUCTION_START:
				// The construction start sound plays only while a node is selected.
				if (m_SelectedNodeView != null)
				{
					Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND, SoundStringHolder.GRID_CONSTRUCTION_START);
				}
				break;
			case CDDispatchId.GRID_NODE_RACE_CONSTRUCTION_END:
				Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND, SoundStringHolder.GRID_CONSTRUCTION_END);
				break;
			case CDDispatchId.CLUSTER_REFRESH:
                // The sender supplies a set of clusters; each has its node views resized once.
                HashSet<Cluster> clusterToRefresh = (HashSet<Cluster>)aDispatch.m_Params[0];
				RefreshNodeViewSizesInClusters(clusterToRefresh);
				break;
			case CDDispatchId.CREATE_RACE_TENSION_ICON:
				CreateTensionIcon((Cluster)aDispatch.m_Params[0], (Cluster)aDispatch.m_Params[1]);
				break;
			case CDDispatchId.GRID_NODE_SELL:
			case CDDispatchId.GRID_RACE_DESTROY_RACE:
				Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND, SoundStringHolder.GRID_RACE_DESTROY);
				break;
			case CDDispatchId.GRID_TRANSITION:
				Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND, SoundStringHolder.GRID_DISTRICT_SWITCH);
				break;
			case CDDispatchId.TIMED_ACTION_ADD:
				// Only a tension action being added plays the conflict sound; other timed actions
				// are ignored here.
				if (aDispatch.m_Params[0] is GridRaceTensionAction)
				{
					Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND, SoundStringHolder.GRID_CONFLICT_POP);
				}
				break;
			case CDDispatchId.TUTORIAL_GRID_TUTOELEMENT_ADD:
				AddGridTutoElement((int)aDispatch.m_Params[0], (string)aDispatch.m_Params[1]);
				break;
		}
	}

	/// <summary>
	/// Attaches a TutorialElement3D with the given id to the view at aPos. A position with no view
	/// is silently ignored.
	/// </summary>
	private void AddGridTutoElement(int aPos, string aGridTutoElement)
	{
		NodeView nodeView = GetNodeViewAtPos(aPos);
		if (nodeView == null)
		{
			return;
		}
		TutorialElement3D tutoElem = nodeView.gameObject.AddComponent<TutorialElement3D>();
		tutoElem.Id = aGridTutoElement;
		m_TutorialElements3D.Add(tutoElem);
	}

	/// <summary>
	/// Handles reports that change the shown grid: node refresh, cleaning end, swap, deselection,
	/// taps, gathering, screen closing, tension danger, and grid show, hide and transition.
	/// </summary>
	public void OnReport(CDDispatch aDispatch)
	{
		switch (aDispatch.m_DispatchID)
		{
			case CDDispatchId.GRID_NODE_REFRESH :
				var posChanged = (HashSet<int>)aDispatch.m_Params[0];
				var grid = (Grid)aDispatch.m_Params[1];
				var clusterToRefresh = new HashSet<Cluster>();
				// Do not treat the event if ghe grid is not the one displayed
				// because it would causes to breaks everything
				if (Manager.Grid.CurrentGridIndex == -1 || Manager.Grid.CurrentGrid != grid)
				{
					break;
				}
				// Positions are refreshed one by one while the touched clusters are gathered into
				// a set, so a cluster holding several changed positions is resized once
				// afterwards.
				foreach (var pos in posChanged)
				{
					this.RefreshNodeViewVisual(pos, grid, clusterToRefresh);
				}
				RefreshNodeViewSizesInClusters(clusterToRefresh);
				break;
			case CDDispatchId.GRID_NODE_CLEANING_END:
				var cleanNode = (Node)aDispatch.m_Params[0];
				NodeView changedNode = GetNodeViewAtPos(cleanNode.PositionId);
				if (changedNode != null)
				{
					changedNode.SetNodeViewColor();
				}
				break;
			case CDDispatchId.GRID_NODE_SWAP :
				int pos1 = (int)aDispatch.m_Params[0];
				int pos2 = (int)aDispatch.m_Params[1];
				Grid grid2 = (Grid)aDispatch.m_Params[2];

				OnNodeSwap(pos1, pos2, grid2);
				break;
			case CDDispatchId.GRID_NODE_UNSELECT_CURRENT_NODE :
				SelectNodeView(null);
				break;
			case CDDispatchId.INPUT_TAP :
				// Taps are dropped while Manager.Grid.BlockGridInput is set.
				if (Manager.Grid.BlockGridInput == false)
				{
					OnInputTap((TouchExt)aDispatch.m_Params[0]);
				}
				break;
			case CDDispatchId.CLUSTER_GATHERED :
				Cluster cluster = (Cluster)aDispatch.m_Params[0];
				// Gathers on a grid other than the shown one play neither animation nor sound.
				if (cluster.Grid == Manager.Grid.CurrentGrid)
				{
					List<TemplateItemLot> gatrehedItems = (List<TemplateItemLot>)aDispatch.m_Params[1];
					PlayGatherAnim(cluster, gatrehedItems);
					Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND, SoundStringHolder.GRID_RESOURCE_GATHER);
				}
				break;
			case CDDispatchId.SCREEN_CLOSE :
				BaseScreen screen = (BaseScreen)aDispatch.m_Params[0];
				// Only the closing of the race screen for the currently selected node on the shown
				// grid clears the selection and returns the camera to manual control.
				if (screen.ScreenType == EScreen.HabitatRaceScreen)
				{
					var raceScreen = (HabitatRaceScreen)screen;
					var nodeView = GetNodeViewAtPos(raceScreen.PosId);
					if (raceScreen.Grid == Manager.Grid.CurrentGrid && nodeView == m_SelectedNodeView)
					{
						SelectNodeView(null);
						GridCameraType = EGridCameraType.Manual;
					}
				}
				break;
			case CDDispatchId.UPDATE_RACE_TENSION_STATE :
				ETensionState newState = (ETensionState)aDispatch.m_Params[2];
				// The danger sound plays only for a move into ETensionState.Danger, read from the
				// third parameter.
				if (newState == ETensionState.Danger)
				{
					Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND, SoundStringHolder.GRID_RACE_TENSION_ENTER_DANGER);
				}
				break;
			case CDDispatchId.GRID_SHOW :
				int gridIndex = (int)aDispatch.m_Params[0];
				ShowGrid(gridIndex);
				break;
			case CDDispatchId.GRID_HIDE:
				// Teardown order: tutorial components and tension icons go first, then every
				// clickable view returns to the pool and both lookups are emptied, so the next
				// GRID_SHOW starts from nothing.
				DestroyTutorialElements3D();
				ReturnAllIconsToPool();
				for (int i = 0; i < m_ClickableNodeViews.Count; i++)
				{
					m_ClickableNodeViews[i].ReturnToPool();
				}
				m_ClickableNodeViews.Clear();
				m_PosToNodeViews.Clear();
				break;
			case CDDispatchId.GRID_TRANSITION :
				// Any district transition hands the camera back to manual control.
				m_GridCameraType = EGridCameraType.Manual;
				break;
			default :
				break;

		}
	}
	/// <summary>
	/// Swaps on grids other than the shown one are ignored.
	/// </summary>
	private void OnNodeSwap(int aNodePos1, int aNodePos2, Grid aGrid)
	{
		if (aGrid.GridIndex == Manager.Grid.CurrentGrid.GridIndex)
		{
			UpdateClusterLeaders(aNodePos1, aNodePos2, aGrid);
		}
	}

	/// <summary>
	/// Keeps a cluster leader attached to its node when two positions of the same cluster swap. For
	/// example, with leader 12, swapping 12 and 15 makes 15 the leader. The leader is left as is
	/// when the positions belong to different clusters, when either has no cluster, or when neither
	/// position is the leader.
	/// </summary>
	private void UpdateClusterLeaders(int aNodePos1, int aNodePos2, Grid aGrid)
	{
		Cluster clusterPos1 = Manager.Cluster.GetClusterAtPos(aGrid, aNodePos1);
		Cluster clusterPos2 = Manager.Cluster.GetClusterAtPos(aGrid, aNodePos2);

		if (clusterPos1 != null && clusterPos2 != null && clusterPos1 == clusterPos2)
		{
			if (clusterPos1.LeaderNodeId == aNodePos1)
			{
				clusterPos1.LeaderNodeId = aNodePos2;
			}
			else if (clusterPos1.LeaderNodeId == aNodePos2)
			{
				clusterPos1.LeaderNodeId = aNodePos1;
			}
		}
	}

	/// <summary>
	/// The animation plays on the view of the cluster's leader node, so that position must have a
	/// view in m_PosToNodeViews.
	/// </summary>
	void PlayGatherAnim(Cluster aCluster, List<TemplateItemLot> aGatheredItems)
	{
		// Harvest rewards
		m_PosToNodeViews[aCluster.LeaderNodeId].GatherAnim(aGatheredItems);
	}


	/// <summary>
	/// Destroys only the added components; the node view GameObjects stay.
	/// </summary>
	private void DestroyTutorialElements3D()
	{
		for (int i = 0; i < m_TutorialElements3D.Count; i++)
		{
			Destroy(m_TutorialElements3D[i]);
		}
		m_TutorialElements3D.Clear();
	}

	/// <summary>
	/// Every icon is returned with false, then the whole two-level map is cleared.
	/// </summary>
	private void ReturnAllIconsToPool()
	{
		foreach (var tensionDict in m_TensionIcons.Values)
		{
			foreach (var tensionIcon in tensionDict.Values)
			{
				tensionIcon.ReturnToPool(false);
			}
		}
		m_TensionIcons.Clear();
	}

	/// <summary>
	/// Empty positions do nothing. A tap on the leader node of a cluster that can be gathered
	/// broadcasts CLUSTER_GATHERED; every other tap becomes a GRID_NODE_SELECT command handled by
	/// OnNodeSelect.
	/// </summary>
	private void NodeTap(NodeView aTouchedNode)
	{
		if (aTouchedNode.NodeAtPos.Node == null)
		{
			return;
		}

		Cluster cluster = Manager.Cluster.GetClusterAtPos(aTouchedNode.NodeAtPos.PositionId);
		if (cluster != null && CanGatherCluster(cluster) && cluster.IsLeaderNode(aTouchedNode.NodeAtPos.Node.PositionId))
		{
			Manager.CDCore.BroadcastCommand(CDDispatchId.CLUSTER_GATHERED, cluster);
		}
		else
		{
			Manager.CDCore.BroadcastCommand(CDDispatchId.GRID_NODE_SELECT, aTouchedNode);
		}
	}

	private bool CanGatherCluster(Cluster aCluster)
	{
		return Manager.Cluster.CanGatherCluster(aCluster);
	}

	/// <summary>
	/// Taps on UI are ignored. A tap that hits no clickable node closes an open race screen and
	/// plays a sound, and otherwise does nothing.
	/// </summary>
	private void OnInputTap(TouchExt aTouch)
	{
		// Early out if we tap on UI
		if (aTouch.IsOverUI())
		{
			return;
		}

		var touchView = GetTouchedNodeView(aTouch.Position);
		if (touchView != null)
		{
			Manager.CDCore.BroadcastCommand(CDDispatchId.GRID_NODE_TAP, touchView);
		}
		else
		{
			if (Manager.Screen.IsScreenOpen(EScreen.HabitatRaceScreen))
			{
				Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CLOSE, EScreen.HabitatRaceScreen);
				Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND, SoundStringHolder.GRID_EMPTY_CLICK_CLOSE_RACE_MENU);
			}
		}
	}

	/// <summary>
	/// Views flagged as not selectable are ignored. Otherwise the view becomes the selection, and
	/// the camera is rotated and zoomed toward it. Then the screen named by the node data is
	/// refreshed if it is already open, or opened with arguments chosen by node type.
	/// </summary>
	private void OnNodeSelect(NodeView aNodeView)
	{
		if (aNodeView != null && !aNodeView.IsSelectable)
		{
			return;
		}

		// Set the active view
		SelectNodeView(aNodeView);

		var screen = Manager.Screen.GetScreen(EScreen.HabitatRaceScreen) as HabitatRaceScreen;

        // Close racescreen if we clic 2 times on the node
        if (screen != null && m_LastSelectedNodeView == aNodeView)
        {
			Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CLOSE, EScreen.HabitatRaceScreen);
		}
		else
		{
			BaseNodeData data = aNodeView.NodeAtPos.Node.Data;
			// Nodes without data fall back to the race screen.
			var screenType = (data?.Screen ?? EScreen.HabitatRaceScreen);

            CenterCameraOnNode(aNodeView);
			// in node created, zoom camera
			m_ZoomHandler.ZoomForMenu();

			// Reuse current menu already openned if in the good state
			if (Manager.Screen.IsScreenOpen(screenType))
			{
				ReuseCurrentMenu(screenType, aNodeView);
			}
			else
			{
				// Open the appropriate screen
				object[] screenArg = null;
				if (screenType != EScreen.None)
				{
					ENode enodeType = (data?.Type ?? ENode.Empty);
					switch (enodeType)
					{
						// Empty nodes open with false, grid and position; habitats add true and
						// their race id.
						case ENode.Empty:
							screenArg = new object[] { false, aNodeView.NodeAtPos.Node.Grid, aNodeView.NodeAtPos.Node.PositionId };
							break;
						case ENode.Habitat:
							screenArg = new object[] { true, aNodeView.NodeAtPos.Node.Grid, aNodeView.NodeAtPos.Node.PositionId, aNodeView.NodeAtPos.Node.Data.Race };
							break;
						case ENode.Construction:
						case ENode.SpaceWaste:
							// Construction and waste nodes open their screen with the
							// waste-cleaning buy popup config and skip the generic open below.
							Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, screenType, GetBuyPopupArg(aNodeView.NodeAtPos.Node.Grid));
							return;
						default:
							Debug.LogError("ERROR :: Grid controller, Select unhandled  node type :: " + enodeType);
							break;
					}
				}
				// EScreen.None means the node opens no screen.
				if (screenType != EScreen.None)
				{
					Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, screenType, screenArg);
				}
			}
        }
	}

    /// <summary>
    /// Converts the node's world position into equator and Greenwich distances and asks for a
    /// rotation lasting m_SelectionToNodeViewTime seconds.
    /// </summary>
    private void CenterCameraOnNode(NodeView aNodeView)
    {
		var distanceToEquator = m_RotationHandler.GetDistanceToEquator(aNodeView.transform.position);
		var distanceToGreenwich = m_RotationHandler.GetDistanceToGreenwich(aNodeView.transform.position);
		// Center camera on selected node
		Manager.CDCore.BroadcastCommand(CDDispatchId.GRID_ROTATION, distanceToEquator, distanceToGreenwich, m_SelectionToNodeViewTime);
	}

	/// <summary>
	/// Only a race screen is refreshed in place; other open screen types are left as they are.
	/// </summary>
	private void ReuseCurrentMenu(EScreen aScreen, NodeView aNodeView)
	{
		var menu = Manager.Screen.GetScreen(aScreen);
		EScreen type = menu.ScreenType;
		if (type == EScreen.HabitatRaceScreen)
		{
			var raceMenu = menu as HabitatRaceScreen;
			// A node counts as a habitat when it has data with a non-empty race; a node without
			// data passes an empty race id.
			bool isHabitat = aNodeView.NodeAtPos.Node.Data != null && string.IsNullOrEmpty(aNodeView.NodeAtPos.Node.Data.Race) == false;
			string raceId = aNodeView.NodeAtPos.Node.Data == null ? string.Empty : aNodeView.NodeAtPos.Node.Data.Race;
			Grid grid = aNodeView.NodeAtPos.Node.Grid;
			int pos = aNodeView.NodeAtPos.Node.PositionId;
			raceMenu.Refresh(isHabitat, grid, pos, raceId);
		}
	}

	/// <summary>
	/// Rotates the camera toward the middle of the grid's bounding nodes. The pivot x is the
	/// midpoint of the leftmost and rightmost views, and the pivot y is the midpoint of the highest
	/// and lowest views. For example, leftmost x -4 and rightmost x 6 give x 1. An empty grid uses
	/// the origin.
	/// </summary>
	public void CenterCamera()
	{
		var leftmostNode = Manager.Grid.CurrentGrid.GetLeftmostNode();
		var rightmostNode = Manager.Grid.CurrentGrid.GetRightmostNode();
		var highestNode = Manager.Grid.CurrentGrid.GetHighestNode();
		var lowestNode = Manager.Grid.CurrentGrid.GetLowestNode();

		var horizontalCenter = Manager.Grid.CurrentGrid.NodeCount != 0
			? (m_PosToNodeViews[leftmostNode.PositionId].transform.position +
			   m_PosToNodeViews[rightmostNode.PositionId].transform.position) / 2
			: Vector3.zero;
		var verticalCenter = Manager.Grid.CurrentGrid.NodeCount != 0
			? (m_PosToNodeViews[highestNode.PositionId].transform.position +
			   m_PosToNodeViews[lowestNode.PositionId].transform.position) / 2
			: Vector3.zero;
		var pivotPoint = new Vector3(horizontalCenter.x, verticalCenter.y, 0);

		var distanceToEquator = Manager.Grid.GridRotationHandler.GetDistanceToEquator(pivotPoint);
		var distanceToGreenwich = Manager.Grid.GridRotationHandler.GetDistanceToGreenwich(pivotPoint);

		// Center camera
		var timeToReachCenter = !m_InitalGridSpawned ? 0 : Manager.Grid.GridTransitionHandler.m_LerpTimeToNewGrid / 2;
		Manager.CDCore.BroadcastCommand(CDDispatchId.GRID_ROTATION, distanceToEquator, distanceToGreenwich, timeToReachCenter);

		m_InitalGridSpawned = true;
	}

	/// <summary>
	/// The four edge lookups return null when no grid is shown or the grid has no such node;
	/// otherwise the node must have a view.
	/// </summary>
	public NodeView GetHighestNodeView()
	{
		if (Manager.Grid.CurrentGridIndex == -1)
		{
			return null;
		}
		Node highestNode = Manager.Grid.CurrentGrid.GetHighestNode();
		if (highestNode == null)
		{
			return null;
		}
		return m_PosToNodeViews[highestNode.PositionId];
	}

	public NodeView GetLowestNodeView()
	{
		if (Manager.Grid.CurrentGridIndex == -1)
		{
			return null;
		}
		Node lowestNode = Manager.Grid.CurrentGrid.GetLowestNode();
		if (lowestNode == null)
		{
			return null;
		}
		return m_PosToNodeViews[lowestNode.PositionId];
	}

	public NodeView GetRightmostNodeView()
	{
		if (Manager.Grid.CurrentGridIndex == -1)
		{
			return null;
		}
		Node rightmostNode = Manager.Grid.CurrentGrid.GetRightmostNode();
		if (rightmostNode == null)
		{
			return null;
		}
		return m_PosToNodeViews[rightmostNode.PositionId];
	}

	public NodeView GetLeftmostNodeView()
	{
		if (Manager.Grid.CurrentGridIndex == -1)
		{
			return null;
		}
		Node leftmostNode = Manager.Grid.CurrentGrid.GetLeftmostNode();
		if (leftmostNode == null)
		{
			return null;
		}
		return m_PosToNodeViews[leftmostNode.PositionId];
	}

	private void RefreshNodeViewSizesInClusters(HashSet<Cluster> aClusters)
	{
		foreach (var cluster in aClusters)
		{
			RefreshPositionsInCluster(cluster);
		}
	}

	/// <summary>
	/// Sets each viewed node's VisualLevel to the cluster size, so every node of a three-node
	/// cluster gets 3. Positions without a view are skipped.
	/// </summary>
	private void RefreshPositionsInCluster(Cluster aCluster)
	{
		foreach (int nodePos in aCluster)
		{
			if (m_PosToNodeViews.ContainsKey(nodePos))
			{
				NodeView nodeView = m_PosToNodeViews[nodePos];
				nodeView.VisualLevel = aCluster.Count;
			}
		}
	}

	public NodeView GetNodeViewAtPos(int aPos)
	{
		if (m_PosToNodeViews.ContainsKey(aPos) == false)
		{
			return null;
		}

		return m_PosToNodeViews[aPos];
	}

	/// <summary>
	/// Brings one position's view in line with the model. A view whose node vanished is dropped
	/// from both lookups. A node without a view gets a new clickable view. Otherwise the view is
	/// rebound to the current node. Surviving views are queued for a cluster resize, or reset to
	/// level 1 when outside any cluster.
	/// </summary>
	private void RefreshNodeViewVisual(int aPos, IGrid aGrid, HashSet<Cluster> aClusterToRefresh)
	{
		var node = aGrid.GetNode(Grid.GetPositionIdX(aPos), Grid.GetPositionIdY(aPos));
		NodeView nodeView = GetNodeViewAtPos(aPos);
		if (nodeView != null && node == null)
		{
			// remove
			m_PosToNodeViews.Remove(aPos);
			m_ClickableNodeViews.Remove(nodeView);
			nodeView.SetNodeViewColor();
			// Clearing the local makes the cluster step below skip the removed view.
			nodeView = null;
		}
		else if (nodeView == null && node != null)
		{
			// add
			nodeView = AddNodeView(node);
			m_ClickableNodeViews.Add(nodeView);
			nodeView.SetNodeViewColor();
		}
		else if (nodeView != null)
		{
			// update
			nodeView.NodeAtPos.Node = node;
            nodeView.SetNodeViewColor();
		}

		if (nodeView != null)
		{
            Cluster clusterAtPos = Manager.Cluster.GetClusterAtPos(aGrid, aPos);
            if (clusterAtPos != null)
			{
			    aClusterToRefresh.Add(clusterAtPos);
            }
            else
            {
				nodeView.VisualLevel = 1;
            }
        }
	}

	/// <summary>
	/// Takes a hexagon from the pool, binds it to the node, places it by grid coordinates and
	/// parents it under the node container. The position must not already have a view, because
	/// Dictionary.Add throws on a duplicate key.
	/// </summary>
	private NodeView AddNodeView(Node aNode)
	{
		var pooledBuildingViewObject = Manager.Pool.GetFromPool(PoolObjectId.Hexagone, true, true);
		var nodeView = pooledBuildingViewObject.GetComponent<NodeView>();
		nodeView.NodeViewClusterSize = m_HexagoneClusterResize;

		var nodePos = nodeView.NodeAtPos;
		nodePos.Node = aNode;
		nodeView.SetPoolObject();

		CalculateSetNodePosition(pooledBuildingViewObject.transform, aNode.XPos, aNode.YPos);

		pooledBuildingViewObject.transform.SetParent(m_NodeContainer.transform);

		m_PosToNodeViews.Add(nodePos.PositionId, nodeView);

		return nodeView;
	}

	/// <summary>
	/// Recolours the previous and the new selection, then records the previous selection as the
	/// last one and reports GRID_NODE_SELECT with the new view, which is null on deselect.
	/// </summary>
	private void SelectNodeView(NodeView aNodeView)
	{
		// Unselect previous element
		if (m_SelectedNodeView != null)
		{
			m_SelectedNodeView.SetNodeViewColor();
		}
		if (aNodeView != null)
		{
			aNodeView.SetNodeViewColor();
		}

		m_LastSelectedNodeView = m_SelectedNodeView;
		m_SelectedNodeView = aNodeView;

		Manager.CDCore.BroadcastReport(CDDispatchId.GRID_NODE_SELECT, aNodeView);
	}

	/// <summary>
	/// Nodes are placed only by an override of this method; this base version leaves the transform
	/// unchanged and logs an error.
	/// </summary>
	protected virtual void CalculateSetNodePosition(Transform aTransform, int aX, int aY)
	{
		Debug.LogError("GridController::CalculateSetNodePosition base should not be used");
	}

	/// <summary>
	/// Projects the screen point one unit in front of the grid camera and casts a ray from there,
	/// pointing away from the camera, up to 100 units on the GridNodes layer. A hit counts only
	/// when its collider carries a NodeView that is in m_ClickableNodeViews.
	/// </summary>
	public NodeView GetTouchedNodeView(Vector2 aScreenPos)
	{
		var nearClip = new Vector3(aScreenPos.x, aScreenPos.y, 1);
		var worldProjection = m_GridCamera.ScreenToWorldPoint(nearClip);
		var vectorToWorldPos = worldProjection - m_GridCamera.transform.position;
		Ray ray = new Ray(worldProjection, vectorToWorldPos);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 100, LayerMask.GetMask("GridNodes")))
		{
			NodeView nodeView = hit.collider.GetComponent<NodeView>();
			if (nodeView != null && m_ClickableNodeViews.Contains(nodeView))
			{
				return nodeView;
			}
		}
		return null;
	}

	/// <summary>
	/// Builds the waste-cleaning popup from localized general-section strings. Its cost is the
	/// grid's WasteCleanPrice, and OnBuyPopupWasteClick is its close callback.
	/// </summary>
	public BuyPopupConfig GetBuyPopupArg(Grid aGrid)
	{
		var buyPopupArg = new BuyPopupConfig();
		buyPopupArg.TitleLocKey = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general, "UI_POPUP_CleanWaste_Title");
		buyPopupArg.TextLocKey = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general, "UI_POPUP_CleanWaste_Desc");
		buyPopupArg.ConfirmButtonLocKey = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general, "UI_BTN_CleanWaste");
		buyPopupArg.CancelButtonLocKey = Singleton<LocalizationDriver>.Instance.GetString(ELocSections.general, "UI_BTN_Cancel");
		buyPopupArg.OnClose = OnBuyPopupWasteClick;
		buyPopupArg.SoftCost = aGrid.WasteCleanPrice;
		return buyPopupArg;
	}

	/// <summary>
	/// On Okay with a selected space-waste node, cleaning starts for that node. Every response then
	/// reselects the view that was selected before the current one.
	/// </summary>
	private void OnBuyPopupWasteClick(EScreenResponse aResponse)
	{
		if (aResponse == EScreenResponse.Okay && m_SelectedNodeView != null)
		{
			var cleaningNode = m_SelectedNodeView.NodeAtPos.Node.Data as SpaceWasteNodeData;
			if(cleaningNode != null)
			Manager.CDCore.BroadcastCommand(CDDispatchId.GRID_NODE_CLEANING_START, m_SelectedNodeView.NodeAtPos.Node);
		}
		// Back to the previously opened select window
		SelectNodeView(m_LastSelectedNodeView);
	}

	/// <summary>
	/// Creates one tension icon per pair of clusters. Ordering the ids means clusters 5 and 3 map
	/// to the same key as 3 and 5, and an existing icon for the pair makes the call return early.
	/// The icon sits halfway between a border node of each cluster.
	/// </summary>
	public void CreateTensionIcon(Cluster aCluster, Cluster aOtherCluster)
	{
		Cluster lowCluster, highCluster;

		if (aCluster.Id < aOtherCluster.Id)
		{
			lowCluster = aCluster;
			highCluster = aOtherCluster;
		}
		else
		{
			lowCluster = aOtherCluster;
			highCluster = aCluster;
		}

		if (m_TensionIcons.ContainsKey(lowCluster.Id) == false)
		{
			m_TensionIcons.Add(lowCluster.Id, new Dictionary<int, TensionIcon>());
		}
		else if (m_TensionIcons[lowCluster.Id].ContainsKey(highCluster.Id) == true)
		{
			return;
		}

		Node firstClusterNode = Manager.Grid.FindNodeOfRaceNeighborCluster(lowCluster, highCluster.RaceId);
		NodeView firstClusterView = m_PosToNodeViews[firstClusterNode.PositionId];

		Node firstNode = firstClusterView.NodeAtPos.Node;
		Node secondNode = null;
		// Looks for a neighbour of the first border node that belongs to the other cluster's race;
		// without one no icon is made.
		for (int i = 0; i < firstNode.NeighborNodes.Count; i++)
		{
			if (firstNode.NeighborNodes[i].Data != null && firstNode.NeighborNodes[i].Data.Race == highCluster.RaceId)
			{
				secondNode = firstNode.NeighborNodes[i];
				break;
			}
		}
		if (secondNode == null)
		{
			Debug.LogError("Error :: Impossible to find the second node with creating tension");
			return;
		}

		Node secondClusterNode = Manager.Grid.FindNodeOfRaceNeighborCluster(highCluster, lowCluster.RaceId);
		NodeView secondClusterView = m_PosToNodeViews[secondClusterNode.PositionId];

		// Midpoint of the two border views: (b - a) / 2 + a, so x values 2 and 6 give 4.
		Vector3 middlePosition = (secondClusterView.transform.position - firstClusterView.transform.position) / 2 + firstClusterView.transform.position;

		PoolObject tensionIconPooled = Manager.Pool.GetFromPool(PoolObjectId.TensionIcon, true, true);
		var tensionIcon = tensionIconPooled.GetComponent<TensionIcon>();
		tensionIcon.PoolObject = tensionIconPooled;

		// The icon is parented under the first child of the second cluster's view, placed at the
		// midpoint, and moved 0.2 units along negative z.
		tensionIcon.transform.SetParent(secondClusterView.transform.GetChild(0));
		tensionIcon.transform.position = middlePosition - Vector3.forward * 0.2f;
		tensionIcon.Setup(lowCluster.Id, highCluster.Id, lowCluster.RaceId, highCluster.RaceId);

		m_TensionIcons[lowCluster.Id].Add(highCluster.Id, tensionIcon);
		tensionIcon.OnTensionIconReturnedToPool += TensionIconReturnedToPool;
	}

	/// <summary>
	/// Unsubscribes and deletes the pair entry so a later call can create a fresh icon. This lookup
	/// requires FirstClusterId and SecondClusterId to carry the lower and higher id that were
	/// passed to Setup.
	/// </summary>
	private void TensionIconReturnedToPool(TensionIcon aTensionIcon)
	{
		aTensionIcon.OnTensionIconReturnedToPool -= TensionIconReturnedToPool;
		m_TensionIcons[aTensionIcon.FirstClusterId].Remove(aTensionIcon.SecondClusterId);
	}

    /// <summary>
    /// Returns null when the node has no view or when the view's tile is not of type T.
    /// </summary>
    public T TryGetBaseHexagonTile<T>(Node aNode) where T : BaseHexagoneTile
    {
        NodeView nodeView = GetNodeViewAtPos(aNode.PositionId);
        if (nodeView == null || !(nodeView.BaseHexagonTile is T))
        {
            return null;
        }
        return (T)nodeView.BaseHexagonTile;
    }

    /// <summary>
    /// Called repeatedly by the InvokeRepeating started in Awake; each pulse only broadcasts the
    /// command.
    /// </summary>
    public void DisplayEnergyTransferFXs()
    {
        Manager.CDCore.BroadcastCommand(CDDispatchId.GRID_DISPLAY_ENERGY_TRANSFER);
    }
}
