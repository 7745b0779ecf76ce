using System;
using Newtonsoft.Json;

/// <summary>
/// Cleaning of the space waste on a grid node ("TIMEDACTION_Clean"). When done it sends
/// GRID_NODE_CLEANING_END [Node], which GridManager applies. The node is saved by grid index and
/// position and found again on load.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class CleaningAction : BaseTimedAction
{
	[JsonProperty("grid")]
	private int m_GridIndex;

	[JsonProperty("pos")]
	private int m_PositionId;

	private Node m_Node;

	public CleaningAction()
	{
	}

	public CleaningAction(TTimedAction aTimedActionTemplate, Node aNode) : base(aTimedActionTemplate)
	{
		m_Node = aNode;
		m_GridIndex = aNode.GridId;
		m_PositionId = aNode.PositionId;
	}

	public Node Node
	{
		get
		{
			if (m_Node == null)
			{
				m_Node = GridManager.FindNode(m_GridIndex, m_PositionId);
			}
			// Before the districts are built from a save, its own node (not kept).
			return m_Node ?? GridManager.FindSavedNode(m_GridIndex, m_PositionId);
		}
	}

	public override void OnComplete()
	{
		Manager.CDCore.BroadcastCommand(CDDispatchId.GRID_NODE_CLEANING_END, Node);
	}
}
