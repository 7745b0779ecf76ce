/*
 * Stores nodes in a sparse 2D grid that can grow in any direction. The grid is a jagged array of
 * columns indexed by (x - m_MinX, y - m_MinY), plus a set of every added node that backs Count,
 * enumeration and JSON. Add and the indexer setter grow the array through
 * ResizeArrayToReachIfNeeded before writing. The indexer getter, HasNode and Remove never resize.
 * Only min_x, min_y and the node list take part in JSON.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Random = UnityEngine.Random;


[JsonObject("grid_holder", MemberSerialization = MemberSerialization.OptIn)]
public class GridHolder : IEnumerable<Node>
{
    [JsonProperty("min_x")] private int m_MinX;
    [JsonProperty("min_y")] private int m_MinY;

	/// <summary>
	/// Every node stored through Add or restored from JSON. Count and enumeration read this set, so
	/// their order is not grid order.
	/// </summary>
	private readonly HashSet<Node> m_AllNodes = new HashSet<Node>();
    /// <summary>
    /// Columns by x, then cells by y, both offset by the minimums. Every column keeps the same
    /// length, which ResizeArrayToReachIfNeeded relies on when it reads only column 0.
    /// </summary>
    private Node[][] m_Nodes;
    private readonly int m_InitSize;

    private GridHolder(){}

    /// <summary>
    /// Builds an aSize by aSize array of empty cells whose cell (0,0) stands for coordinate
    /// (aXOffset, aYOffset). aSize is also the column length ResizeX uses when it starts from an
    /// empty array.
    /// </summary>
    public GridHolder(int aSize, int aXOffset, int aYOffset) {
        m_MinX = aXOffset;
        m_MinY = aYOffset;
        m_InitSize = aSize;
        m_Nodes = new Node[aSize][];
        for (int i = 0; i < m_Nodes.Length; i++) {
            m_Nodes[i] = new Node[aSize];
            for (int j = 0; j < m_Nodes[i].Length; j++) {
                m_Nodes[i][j] = null;
            }
        }
    }

    public GridHolder(GridHolder aGridHolder) : this(1, 0, 0) {}

	/// <summary>
	/// Json.NET reads a fresh snapshot list from the getter. With Replace, it hands a newly built
	/// list to the setter, which adds into the existing set, so equal nodes collapse into one.
	/// </summary>
	[JsonProperty("all_nodes", ObjectCreationHandling = ObjectCreationHandling.Replace, DefaultValueHandling = DefaultValueHandling.Populate)] 
	private List<Node> m_AllNodesList {
		get {
			List<Node> nodes = new List<Node>();

			foreach (Node node in m_AllNodes) {
				nodes.Add(node);
			}

			return nodes;
		}
		set {
			for (int i = 0; i < value.Count; i++) {
				m_AllNodes.Add(value[i]);
			}
		}
	}

	/// <summary>
	/// Creates nodes on aGrid for every position held by aGridHolder, then copies each source
	/// node's Data onto the node at the same coordinates here. The indexer read assumes such a node
	/// now exists: it throws outside the array and returns null for an empty cell.
	/// </summary>
	public void CopyFrom(Grid aGrid, GridHolder aGridHolder)
	{
		HashSet<int> thePositionIdsToCreate = new HashSet<int>();
		foreach (Node node in aGridHolder.m_AllNodes)
		{
			thePositionIdsToCreate.Add(node.PositionId);
		}
		aGrid.CreateNodes(thePositionIdsToCreate, false);

		foreach (Node node in aGridHolder.m_AllNodes)
		{
			this[node.XPos, node.YPos].Data = node.Data;
		}
	}

    public bool HasNode(int aX, int aY) {
        // Checks bounds before indexing, so coordinates outside the array give false instead of
        // throwing.
        return aX >= m_MinX && aX - m_MinX < m_Nodes.Length && aY >= m_MinY && aY - m_MinY < m_Nodes[aX - m_MinX].Length &&
               m_Nodes[aX - m_MinX][aY - m_MinY] != null;
    }

    public Node this[int aX, int aY] {
        // No bounds check: coordinates outside the array throw IndexOutOfRangeException.
        get { return m_Nodes[aX - m_MinX][aY - m_MinY]; }
        set { Add(aX, aY, value); }
    }

    public void Add(int aX, int aY, Node aNode) {
        ResizeArrayToReachIfNeeded(aX, aY);

        // An occupied cell is only logged; the new node still overwrites it.
        if (m_Nodes[aX - m_MinX][aY - m_MinY] != null) {
            Debug.LogError("Trying to add an already existing node at (" + aX + "-" + m_MinX + ", " + aY + "-" + m_MinY + ")");
        }

        m_Nodes[aX - m_MinX][aY - m_MinY] = aNode;
		m_AllNodes.Add(aNode);
    }

    public void ResizeIfNeededToFit(int aLowerX, int aHigherX, int aLowerY, int aHigherY) {
        // Growing to both corners covers the whole rectangle, since each call extends whichever
        // side falls short.
        ResizeArrayToReachIfNeeded(aLowerX, aLowerY);
        ResizeArrayToReachIfNeeded(aHigherX, aHigherY);
    }

    private void ResizeArrayToReachIfNeeded(int aX, int aY) {
        // X is grown first so new columns are created with the current row length. The Y pass then
        // lengthens every column, new ones included.
        int xOffset = CalculateOffset(aX, m_Nodes.Length, m_MinX);
        if (xOffset != 0) {
            ResizeX(xOffset);
        }

        int yOffset = CalculateOffset(aY, m_Nodes[0].Length, m_MinY);
        if (yOffset != 0) {
            ResizeY(yOffset);
        }
    }

    /// <summary>
    /// Returns how far aCoord lies outside [aMin, aMin + aLength): negative below, positive past
    /// the end, 0 inside. With min 0 and length 5, coordinate 7 gives 3 (new length 8, last index
    /// 7) and coordinate -2 gives -2.
    /// </summary>
    private int CalculateOffset(int aCoord, int aLength, int aMin) {
        if (aCoord < aMin) {
            return aCoord - aMin;
        }
        if (aCoord >= aMin + aLength) {
            return aCoord - (aMin + aLength) + 1;
        }
        return 0;
    }

    private void ResizeX(int aXOffset) {
        // Growing toward lower x moves the minimum so existing columns keep their coordinates. For
        // example, min 0 with offset -2 makes min -2.
        if (aXOffset < 0) {
            m_MinX += aXOffset;
        }

        int lengthOffset = Mathf.Abs(aXOffset);
        Node[][] newNodes = new Node[m_Nodes.Length + lengthOffset][];
        int newYLength = m_Nodes.Length > 0 && m_Nodes[0].Length > 0 ? m_Nodes[0].Length : m_InitSize;
        // Negative growth prepends. With 4 columns and offset -2, slots 0 and 1 get empty columns
        // and the old columns land at 2 to 5. Positive growth appends after them.
        int offset = aXOffset >= 0 ? 0 : -aXOffset;

        int i = 0;
        for (; i < offset; i++) {
            newNodes[i] = new Node[newYLength];
        }

        for (; i < m_Nodes.Length + offset; i++) {
            newNodes[i] = m_Nodes[i - offset];
        }

        for (; i < newNodes.Length; i++) {
            newNodes[i] = new Node[newYLength];
        }

        m_Nodes = newNodes;
    }

    private void ResizeY(int aYOffset) {
        // Without columns there is no row length to extend, so the call only warns.
        if (m_Nodes.Length <= 0) {
            Debug.LogWarning("Trying to Resize Y without a length");
            return;
        }

        if (aYOffset < 0) {
            m_MinY += aYOffset;
        }

        int numLength = Mathf.Abs(aYOffset);
        int newLength = m_Nodes[0].Length + numLength;
        int offset = aYOffset >= 0 ? 0 : -aYOffset;

        for (int i = 0; i < m_Nodes.Length; i++) {
            Node[] newNodes = new Node[newLength];

            for (int j = 0; j < m_Nodes[i].Length; j++) {
                Node node = m_Nodes[i][j];
                // Shifting by offset keeps each node at its coordinate after m_MinY has dropped.
                newNodes[j + offset] = node;
            }

            m_Nodes[i] = newNodes;
        }
    }
    public bool Remove(int aX, int aY) {
        bool success = true;

        // An empty cell is logged and reported as false, but the clearing below still runs.
        // Coordinates outside the array throw.
        if (m_Nodes[aX - m_MinX][aY - m_MinY] == null) {
            Debug.LogError("Trying to remove an unexisting node");
            success = false;
        }

		m_AllNodes.Remove(m_Nodes[aX - m_MinX][aY - m_MinY]);
        m_Nodes[aX - m_MinX][aY - m_MinY] = null;

        return success;
    }

    public int Count {
		get {return m_AllNodes.Count;}
    }

    public IEnumerator<Node> GetEnumerator()
    {
		return m_AllNodes.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
