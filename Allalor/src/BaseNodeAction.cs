using System;
using Newtonsoft.Json;

/// <summary>
/// A timed action on one grid node (a construction, a cleaning). The node is saved by grid index
/// and position and found again on load.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public abstract class BaseNodeAction : BaseTimedAction
{
	[JsonProperty("grid")]
	private int m_GridIndex;

	[JsonProperty("pos")]
	private int m_PositionId;

	private Node m_Node;

	protected BaseNodeAction()
	{
	}

	protected BaseNodeAction(TTimedAction aTimedActionTemplate, Node aNode) : base(aTimedActionTemplate)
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
}
