/*
 * Turns touch reports from the CDCore dispatcher into grid interaction: dragging on the sphere
 * rotates the camera, and holding a node lifts it and selects it for a swap, with a pooled ghost
 * copy that follows the drag. OnReport routes each report by grid state and by whether a swap node
 * is held. A touch end then either swaps the held node's data with the node under the finger or
 * cancels, and drops the lifted node back. Awake registers for commands and reports and OnDestroy
 * unregisters. Selection changes are broadcast as SELECTION_UPDATE with the affected position ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Allalor.Igloo.ExtensionMethods.Dotnet;
using UnityEngine;

public class GridInputHandler : MonoBehaviour, ICDCommandListener, ICDReportListener {
	private Camera m_RaycastCamera;
	private Transform m_GridCameraRotater;
	private Transform m_WantedPositionRotater;
	private Transform m_CameraTarget;
	private GridRotationHandler m_RotationHandler;

	private Action<NodeView> m_LeftClickAction;

	[SerializeField]
	private float 	m_ZNodeViewModifOnClick = 0.99f;
	[SerializeField]
	private float	m_LerpBackTime = 0.5f;
	[SerializeField]
	private float	m_GhostDistancePct = 1.015f;

	public Action<NodeView> LeftClickAction {
		get { return m_LeftClickAction; }
		set { m_LeftClickAction = value; }
	}

	public float m_LerpBackTimeRemaining = 0f;
	private float m_LastLerpAngle = 0f;

	/// <summary>
	/// Node the current hold acts on; cleared when the touch ends.
	/// </summary>
	private NodeView m_ClickedNodeViewForAction = null;
	/// <summary>
	/// Node currently lifted, cleared by EndFocusingNode. DoSwapLogic acts on a target only while
	/// this is set.
	/// </summary>
	private NodeView m_ClickedNodeViewForAnimation = null;
	public NodeView ClickedNodeView
	{
		get{ return m_ClickedNodeViewForAction; }
	}

	/// <summary>
	/// Node selected for swapping. While set, drag updates move the ghost instead of the camera,
	/// and new drag starts are ignored.
	/// </summary>
	private NodeView m_NodeToSwap = null;
	/// <summary>
	/// Last sphere hit point, used as the start of the next ghost rotation.
	/// </summary>
	private Vector3  m_LastSpherePosGhost;
	private NodeView m_Ghost = null;

	private void Awake() {
		// Dereferences GridController to cache the camera and rotaters, so it must exist at Awake.
		m_RaycastCamera = Manager.Grid.GridController.RaycastCamera;
		m_GridCameraRotater = Manager.Grid.GridController.GridCameraRotater;
		m_WantedPositionRotater = Manager.Grid.GridController.WantedPositionRotater;
		m_CameraTarget = Manager.Grid.GridController.CameraTarget;
		m_RotationHandler = Manager.Grid.GridController.RotationHandler;
		RegisterListener();
	}

	private void Update() {
		// While the camera is moving, rotates the camera rotater about its local right axis by the
		// change in interpolated angle since the previous frame. It then copies that rotation to
		// the wanted-position rotater so both stay aligned.
		if(Manager.Grid.GridController.IsCameraMoving)
		{
			m_LerpBackTimeRemaining -= Time.deltaTime;
			float lerpPct = m_LerpBackTimeRemaining / m_LerpBackTime;

			float lerpAngle = Mathf.LerpAngle(0f,0f, lerpPct*lerpPct);

			m_GridCameraRotater.transform.Rotate(Vector3.right, m_LastLerpAngle - lerpAngle);
			m_WantedPositionRotater.transform.rotation = m_GridCameraRotater.transform.rotation;

			m_LastLerpAngle = lerpAngle;
		}
	}

	#region Listener
	private void OnDestroy() {
		if (Manager.CDCore.IsNotNullExt()) 
		{
			UnregisterListener();
		}
	}

	private void RegisterListener() {
		Manager.CDCore.Register((ICDCommandListener)this);
		Manager.CDCore.Register((ICDReportListener)this);
	}

	private void UnregisterListener() {
		Manager.CDCore.Unregister((ICDCommandListener)this);
		Manager.CDCore.Unregister((ICDReportListener)this);
	}

	public void OnCommand(CDDispatch aDispatch) {
		CDDispatchId type = aDispatch.m_DispatchID;
		switch(type)
		{
			// A grid transition drops any swap selection and its ghost, resets the lerp timer and
			// stops camera movement.
			case CDDispatchId.GRID_TRANSITION:
				UnselectSwapNode();
				Reset();
				Manager.Grid.GridController.IsCameraMoving = false;
				break;
		}
	}

	public void OnReport(CDDispatch aDispatch) {
		CDDispatchId type = aDispatch.m_DispatchID;
		switch (type) 
		{
			case CDDispatchId.INPUT_HOLD:
				// Each input case acts only while the grid is Idle and input is not blocked;
				// m_Params[0] is cast to TouchExt.
				if(Manager.Grid.GridState == GridManager.EGridState.Idle && !Manager.Grid.BlockGridInput)
				{
					OnInputHold((TouchExt)aDispatch.m_Params[0]);
				}
				break;
			case CDDispatchId.INPUT_DRAG_START:
				// A new camera drag cannot start while a node is held for swapping.
				if(Manager.Grid.GridState == GridManager.EGridState.Idle && m_NodeToSwap == null && !Manager.Grid.BlockGridInput)
				{
					OnSphereDragStart((TouchExt)aDispatch.m_Params[0]);
				}
				break;
			case CDDispatchId.INPUT_DRAG_UPDATE:
				if(Manager.Grid.GridState == GridManager.EGridState.Idle && !Manager.Grid.BlockGridInput)
				{
					// The held node takes priority and dragging moves its ghost. Otherwise the
					// camera rotates only if a drag start hit the sphere.
					if(m_NodeToSwap != null)
					{
						OnDragNode((TouchExt)aDispatch.m_Params[0]);
					}
					else if(Manager.Grid.GridController.IsCameraMoving)
					{
						OnSphereDragUpdate((TouchExt)aDispatch.m_Params[0]);
					}
				}
				break;
			// Tutorial drag results are handled like a touch end.
			case CDDispatchId.TUTORIAL_DRAG_SUCCESS:
			case CDDispatchId.TUTORIAL_DRAG_FAIL:
			case CDDispatchId.TOUCH_END:
				if(Manager.Grid.GridController != null)
				{
					TouchExt touch = (TouchExt)aDispatch.m_Params[0];
					bool isOverUI = touch.IsOverUI();

					if(Manager.Grid.GridState == GridManager.EGridState.Idle && !Manager.Grid.BlockGridInput)
					{
						if(m_NodeToSwap != null)
						{
							OnTouchNodeEnd(touch, isOverUI);
						}
						// Camera movement ends on every qualifying touch end, whether or not a
						// swap was finished.
						Manager.Grid.GridController.IsCameraMoving = false;
					}
				}
				break;
		}
	}
	#endregion Listener

	private void OnSphereDragStart(TouchExt aTouch)
	{
		if(Manager.Grid.GridController == null)
			return;
		
		// Ignores touches that began over UI or are now over it. The lerp state is zeroed so
		// Update starts the new drag from angle 0.
		if(!aTouch.IsFirstPointOverUI && !ScreenManager.IsOverUI(aTouch.FingerId))
		{
			m_LerpBackTimeRemaining = 0f;
			m_LastLerpAngle = 0f;

			Ray ray = m_RaycastCamera.ScreenPointToRay(aTouch.Position);
			RaycastHit hitInfo;
			// Only hits within 100 units on layer mask 256 count. A miss leaves IsCameraMoving
			// false, so later drag updates do not rotate.
			if(Physics.Raycast(ray, out hitInfo, 100, 256))
			{
				m_RotationHandler.LastMovePos = m_RotationHandler.CalculateLocalHit(hitInfo);
				Manager.Grid.GridController.IsCameraMoving = true;
			}
		}

	}

	private void OnSphereDragUpdate(TouchExt aTouch)
	{
		Ray ray = m_RaycastCamera.ScreenPointToRay(aTouch.Position);
		RaycastHit hitInfo;
		// A frame whose ray misses the sphere simply skips rotation.
		if(Physics.Raycast(ray, out hitInfo, 100, 256))
		{
			Vector3 newLocalHit = m_RotationHandler.CalculateLocalHit(hitInfo);
			m_RotationHandler.RotateCameraTo(newLocalHit);
		}

	}

	private void OnInputHold(TouchExt aTouch)
	{
		if(!aTouch.IsOverUI() && Manager.Grid.GridController)
		{
			NodeView nodeView = Manager.Grid.GridController.GetTouchedNodeView(aTouch.Position);
			// Only selectable nodes with data whose type is neither SpaceWaste nor None can be
			// picked up.
			if(nodeView != null && nodeView.IsSelectable && nodeView.NodeAtPos.Node.Data != null && nodeView.NodeAtPos.Node.Data.Type != ENode.SpaceWaste && nodeView.NodeAtPos.Node.Data.Type != ENode.None)
			{
				if(Manager.Screen.IsScreenOpen(EScreen.HabitatRaceScreen))
				{
					Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CLOSE, new object[]{EScreen.HabitatRaceScreen});
				}

				// Set before StartFocusingNode, which moves this node's transform.
				m_ClickedNodeViewForAction = nodeView;

				EnterNodeViewSwapSelection(nodeView);

				StartFocusingNode(nodeView);
			}
		}
	}

	private void OnDragNode(TouchExt aTouch)
	{
		Vector3 spherePos = Vector3.zero;
		// Reads Input.mousePosition rather than the touch; on a miss the last ghost position is
		// kept.
		if(GetSphereMousePosition(ref spherePos))
		{
			// The previous and new hit points are passed together so the ghost rotates by the
			// movement between them.
			Vector3 lastPosGhost = m_LastSpherePosGhost;

			m_LastSpherePosGhost = spherePos;

			m_RotationHandler.RotateGhost(lastPosGhost, m_LastSpherePosGhost);

		}
	}

	private void OnTouchNodeEnd(TouchExt aTouch, bool aIsOverUI)
	{
		// Releasing over UI cancels the swap; otherwise the node under the finger, possibly null,
		// decides it.
		if(aIsOverUI)
		{
			DoSwapLogic(null);
		}
		else
		{
			NodeView touchedNodeView = Manager.Grid.GridController.GetTouchedNodeView(aTouch.Position);
			DoSwapLogic(touchedNodeView);
		}

		// Drops the lifted node back whether or not a swap happened.
		EndFocusingNode();

		m_ClickedNodeViewForAction = null;
	}

	private void DoSwapLogic(NodeView aNodeView)
	{
		// No target means cancel. The selected view is saved first because UnselectSwapNode clears
		// m_NodeToSwap, and its position is still needed to refresh the selection display.
		if(aNodeView == null)
		{
			NodeView saveNodeToSwap = m_NodeToSwap;
			UnselectSwapNode();
			Manager.CDCore.BroadcastCommand(CDDispatchId.SELECTION_UPDATE, new HashSet<int>(){saveNodeToSwap.NodeAtPos.Node.PositionId}, saveNodeToSwap.NodeAtPos.Node.Grid);
		}
		else
		{
			if(m_ClickedNodeViewForAnimation != null)
			{
				// Releasing on another node swaps with it. Releasing on the lifted node itself
				// swaps only if that node differs from m_NodeToSwap; otherwise it cancels.
				bool canSwapToTargetedOne = (aNodeView != m_ClickedNodeViewForAnimation);

				bool hasSwapped = canSwapToTargetedOne;

				if(!canSwapToTargetedOne && (aNodeView.NodeAtPos.Node.Data == null || aNodeView.NodeAtPos.Node.Data.Type != ENode.Construction))
				{
					if(m_NodeToSwap != aNodeView)
					{
						hasSwapped = true;
					}
					else
					{
						// Captured before UnselectSwapNode clears m_NodeToSwap.
						int saveNodeToSwapPositionId = m_NodeToSwap.NodeAtPos.Node.PositionId;
						Grid saveNodeToSwapGrid = m_NodeToSwap.NodeAtPos.Node.Grid;

						UnselectSwapNode();
						Manager.CDCore.BroadcastCommand(CDDispatchId.SELECTION_UPDATE, new HashSet<int>(){saveNodeToSwapPositionId}, saveNodeToSwapGrid);
					}
				}
				if(hasSwapped)
				{
					SwapNodes(m_NodeToSwap, aNodeView);
					UnselectSwapNode();
				}
			}


		}
	}

	private void SwapNodes(NodeView aNodeView1, NodeView aNodeView2)
	{
		// Clusters are looked up before any data moves so they can be gathered and their first
		// production start dates saved.
		Cluster clusterToMove1 = Manager.Cluster.GetClusterAtPos(aNodeView1.NodeAtPos.PositionId);
		Cluster clusterToMove2 = Manager.Cluster.GetClusterAtPos(aNodeView2.NodeAtPos.PositionId);

		DateTime dateActionNode1 = DateTime.MinValue;
		DateTime dateActionNode2 = DateTime.MinValue;
		int positionIdNode1 = aNodeView1.NodeAtPos.PositionId;
		int positionIdNode2 = aNodeView2.NodeAtPos.PositionId;
		//Gather ClusterToMove1 if possible
		if(clusterToMove1 != null && Manager.Cluster.CanGatherCluster(clusterToMove1))
		{
			Manager.CDCore.BroadcastCommand(CDDispatchId.CLUSTER_GATHERED, clusterToMove1);
		}

		//Keep the start date of the cluster that might be regrouped with another one
		if(clusterToMove1 != null && clusterToMove1.Count == 1)
		{
			// Only single-node clusters have their date kept; DateTime.MinValue marks that no date
			// was saved.
			var gridProductionActions = Manager.Cluster.GetGridProductionActions(clusterToMove1);
			if(gridProductionActions != null && gridProductionActions.Count > 0)
			{
				dateActionNode1 = gridProductionActions.First().StartDateTime;
			}
		}

		//Gather ClusterToMove2 if possible
		if(clusterToMove2 != null && Manager.Cluster.CanGatherCluster(clusterToMove2))
		{
			Manager.CDCore.BroadcastCommand(CDDispatchId.CLUSTER_GATHERED, clusterToMove2);
		}

		//Keep the start date of the cluster that might be regrouped with another one
		if(clusterToMove2 != null && clusterToMove2.Count == 1)
		{
			var gridProductionActions = Manager.Cluster.GetGridProductionActions(clusterToMove2);
			if(gridProductionActions != null && gridProductionActions.Count > 0)
			{
				dateActionNode2 = gridProductionActions.First().StartDateTime;
			}
		}

		UnselectSwapNode();

		// The swap report goes out even when the data exchange below is skipped.
		Manager.CDCore.BroadcastReport(CDDispatchId.GRID_NODE_SWAP, aNodeView1.NodeAtPos.PositionId, aNodeView2.NodeAtPos.PositionId,aNodeView1.NodeAtPos.Node.Grid);

		// Unswappable nodes, or nodes of the same race, are not exchanged; only their selection
		// display is refreshed.
		if(!aNodeView1.IsSwappable || !aNodeView2.IsSwappable || aNodeView1.GetRace() == aNodeView2.GetRace()) {
			Manager.CDCore.BroadcastCommand(CDDispatchId.SELECTION_UPDATE, new HashSet<int>(){aNodeView1.NodeAtPos.PositionId, aNodeView2.NodeAtPos.PositionId}, aNodeView1.NodeAtPos.Node.Grid);
			return;
		}

		HashSet<NodeAtPos> nodeAtPosToSwap = new HashSet<NodeAtPos>();
		nodeAtPosToSwap.Add(aNodeView1.NodeAtPos);

		Dictionary<int, BaseNodeData> baseNodeToSwapMap = new Dictionary<int, BaseNodeData>();

		foreach (var nodeAtPos in nodeAtPosToSwap)
		{
			int currentPosId = nodeAtPos.PositionId;
			// The target is node 1's position offset by the coordinate difference between the two
			// views. The two map entries cross the data so each position receives the other's.
			int targetPosId  =  Extensions.Translate(nodeAtPos.PositionId, aNodeView2.NodeAtPos.PosX - aNodeView1.NodeAtPos.PosX, aNodeView2.NodeAtPos.PosY - aNodeView1.NodeAtPos.PosY);

			Node currentNode = nodeAtPos.Node;
			Node targetNode = Manager.Grid.CurrentGrid.GetNode(targetPosId.XPos(), targetPosId.YPos());

			baseNodeToSwapMap.Add(targetPosId, currentNode != null ? currentNode.Data : null);
			baseNodeToSwapMap.Add(currentPosId, targetNode != null ? targetNode.Data : null);
		}
		
		//set to the nodes
		foreach (var _keyValuePair in baseNodeToSwapMap)
		{
			// Both writes go through CurrentGrid, so the exchange acts on the current grid.
			Node node = Manager.Grid.CurrentGrid.GetNode(_keyValuePair.Key.XPos(), _keyValuePair.Key.YPos());
			node.Data = _keyValuePair.Value;
		}

		Manager.CDCore.BroadcastCommand(CDDispatchId.SELECTION_UPDATE, new HashSet<int>(){aNodeView1.NodeAtPos.PositionId, aNodeView2.NodeAtPos.PositionId}, aNodeView1.NodeAtPos.Node.Grid);

		//Trying to keep the cluster dates if they have been changed
		clusterToMove1 = Manager.Cluster.GetClusterAtPos(positionIdNode1);
		clusterToMove2 = Manager.Cluster.GetClusterAtPos(positionIdNode2);
		// The data has moved, so the cluster now at node 1's old position receives node 2's saved
		// start date, and vice versa. A date is applied only if one was saved.
		if(clusterToMove1 != null && clusterToMove1.Count >= 1 && Manager.Cluster.GetGridProductionActions(clusterToMove1) != null && Manager.Cluster.GetGridProductionActions(clusterToMove1).Count > 0 && dateActionNode2 != DateTime.MinValue)
		{
			Manager.Cluster.GetGridProductionActions(clusterToMove1).First().SetStartTime(dateActionNode2);
		}
		if(clusterToMove2 != null && clusterToMove2.Count >= 1 && Manager.Cluster.GetGridProductionActions(clusterToMove2) != null && Manager.Cluster.GetGridProductionActions(clusterToMove2).Count > 0 && dateActionNode1 != DateTime.MinValue)
		{
			Manager.Cluster.GetGridProductionActions(clusterToMove2).First().SetStartTime(dateActionNode1);
		}
	}

	private void EnterNodeViewSwapSelection(NodeView aNodeView)
	{
		Manager.Grid.GridController.IsCameraMoving = false;
		m_NodeToSwap = aNodeView;

		// Only swappable nodes get a ghost, with the drag origin set to the current sphere hit.
		if(aNodeView.IsSwappable)
		{
			GetSphereMousePosition(ref m_LastSpherePosGhost);

			m_Ghost = CreateGhost(m_NodeToSwap);
		}
		Manager.CDCore.BroadcastCommand(CDDispatchId.SELECTION_UPDATE, new HashSet<int>(){aNodeView.NodeAtPos.PositionId}, aNodeView.NodeAtPos.Node.Grid);
	}

	private NodeView CreateGhost(NodeView aNodeViewToCopy)
	{
		Transform nodeViewTransform = aNodeViewToCopy.transform;

		PoolObject poolObj = Manager.Pool.GetFromPool(PoolObjectId.Hexagone, true, true);
		NodeView nodeView = poolObj.GetComponent<NodeView>();
		// The collider stays off while the ghost is out; UnselectSwapNode turns it back on before
		// returning it to the pool.
		nodeView.Collider.enabled = false;
		nodeView.transform.position = nodeViewTransform.position;
		nodeView.transform.rotation = nodeViewTransform.rotation;
		// SetParent with true keeps the world pose while attaching the ghost to DragRotater.
		nodeView.transform.SetParent(Manager.Grid.GridController.DragRotater, true);
		nodeView.transform.localScale = nodeViewTransform.localScale;

		//Hack to display it closer to avoid clipping
		Vector3 dir     = nodeView.transform.position - m_CameraTarget.position;
		float   radius = Vector3.Distance(m_CameraTarget.position, nodeView.transform.position);
		nodeView.transform.position = nodeView.transform.position + dir.normalized * radius * (m_GhostDistancePct - 1); //Calculating interpolation manually is way better as we can easily change constant radius in the future.

		nodeView.SetAsGhost(aNodeViewToCopy);

		return nodeView;
	}

	private bool GetSphereMousePosition(ref Vector3 aVector3)
	{
		// Casts from the mouse position with the same 100-unit range and layer mask as the camera
		// drag; aVector3 is written only on a hit.
		Ray ray = m_RaycastCamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit hitInfo;
		bool hasHit = Physics.Raycast(ray, out hitInfo, 100, 256);
		if(hasHit)
		{
			aVector3 = hitInfo.point;
		}
		return hasHit;
	}

	private void StartFocusingNode(NodeView aNodeView)
	{
		Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND, SoundStringHolder.GRID_HABITAT_LIFTHUP);

		m_ClickedNodeViewForAnimation = aNodeView;

		// Lifts the node toward the camera target: with factor 0.99, a node 10 units away ends up
		// 9.9 units away.
		Vector3 nodeViewClickedPos = Vector3.LerpUnclamped(m_CameraTarget.transform.position, m_ClickedNodeViewForAnimation.transform.position, m_ZNodeViewModifOnClick);
		m_ClickedNodeViewForAction.transform.position = nodeViewClickedPos;
	}

	private void EndFocusingNode()
	{
		// The drop sound plays even when nothing is lifted.
		Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND, SoundStringHolder.GRID_HABITAT_DROP);
		if(m_ClickedNodeViewForAnimation == null)
			return;
		
		// Inverse of the lift: 9.9 units times 1/0.99 gives back 10.
		Vector3 nodeViewClickedPos = Vector3.LerpUnclamped(m_CameraTarget.transform.position, m_ClickedNodeViewForAnimation.transform.position, 1f / m_ZNodeViewModifOnClick);
		m_ClickedNodeViewForAnimation.transform.position = nodeViewClickedPos;
		m_ClickedNodeViewForAnimation = null;
	}

	public void Reset()
	{
		// Only the lerp timer is reset; selection state is left to UnselectSwapNode.
		m_LerpBackTimeRemaining = 0f;
	}

	private void UnselectSwapNode()
	{
		m_NodeToSwap = null;
		// Re-enables the collider before returning the ghost so the pooled hexagon is not handed
		// out again with its collider off.
		if(m_Ghost != null)
		{
			m_Ghost.Collider.enabled = true;
			m_Ghost.GetComponent<PoolObject>().ReturnToPool();
			m_Ghost = null;
		}
	}


}
