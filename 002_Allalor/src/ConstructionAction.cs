using System;
using Newtonsoft.Json;

/// <summary>
/// Construction of a habitat on a grid node, lasting the race's ConstructionTime. When done it
/// sends GRID_NODE_RACE_CONSTRUCTION_END [Node], which GridManager applies.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class ConstructionAction : BaseTimedAction
{
	[JsonProperty("grid")]
	private int m_GridIndex;

	[JsonProperty("pos")]
	private int m_PositionId;

	private Node m_Node;

	public ConstructionAction()
	{
	}

	public ConstructionAction(TTimedAction aTimedActionTemplate, Node aNode) : base(aTimedActionTemplate)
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
		Manager.CDCore.BroadcastCommand(CDDispatchId.GRID_NODE_RACE_CONSTRUCTION_END, Node);
	}
}
