/*
 * Unity component that ties a scene object to a grid node and caches its coordinates. Setting Node
 * copies the node's position. A null node keeps the previous coordinates, which still drive
 * PositionId.
 */
using UnityEngine;

public class NodeAtPos : MonoBehaviour
{
	private Node m_Node;
	private int m_X;
	private int m_Y;

	public Node Node
	{
		get { return m_Node; }
		set
		{
			m_Node = value;
			if (m_Node != null)
			{
				m_X = m_Node.XPos;
				m_Y = m_Node.YPos;
			}
		}
	}

	public int PosX
	{
		get { return m_X;}
		set { m_X = value; }
	}

	public int PosY
	{
		get { return m_Y; }
		set { m_Y = value; }
	}

	public int PositionId
	{
		get
		{
			return Grid.GetPositionId(m_X, m_Y);
		}
	}

	public override string ToString()
	{
		return "NodeAtPos: (" + m_X + ", " + m_Y + ")" + (m_Node != null ? m_Node.ToString() : "NullNode");
	}
}
