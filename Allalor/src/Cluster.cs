using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A connected group of habitats of one race on one grid, built and kept by ClusterManager. It
/// knows its positions, the ones on its edge (outskirt) and its leader, the node that shows the
/// cluster's production and gathers it when tapped.
/// </summary>
public class Cluster : IEnumerable<int>
{
	private static int s_NextId;

	private readonly int m_Id;
	private readonly Grid m_Grid;
	private readonly string m_RaceId;
	private readonly HashSet<int> m_OwnedPos = new HashSet<int>();
	private readonly HashSet<int> m_OutskirtPos = new HashSet<int>();
	private int m_LeaderNodeId = -1;

	public Cluster(Grid aGrid, string aRaceId)
	{
		m_Id = s_NextId++;
		m_Grid = aGrid;
		m_RaceId = aRaceId;
	}

	public int Id
	{
		get { return m_Id; }
	}

	public Grid Grid
	{
		get { return m_Grid; }
	}

	public string RaceId
	{
		get { return m_RaceId; }
	}

	public int Count
	{
		get { return m_OwnedPos.Count; }
	}

	public HashSet<int> OwnedPos
	{
		get { return m_OwnedPos; }
	}

	/// <summary>
	/// The positions that have at least one neighbour position outside the cluster.
	/// </summary>
	public HashSet<int> OutskirtPos
	{
		get { return m_OutskirtPos; }
	}

	/// <summary>
	/// -1 while the cluster is empty.
	/// </summary>
	public int LeaderNodeId
	{
		get { return m_LeaderNodeId; }
		set { m_LeaderNodeId = value; }
	}

	public List<int> OwnedPosCopy()
	{
		return new List<int>(m_OwnedPos);
	}

	public bool IsOwning(int aPos)
	{
		return m_OwnedPos.Contains(aPos);
	}

	public bool IsLeaderNode(int aPos)
	{
		return m_LeaderNodeId == aPos;
	}

	/// <summary>
	/// The first position added leads the cluster.
	/// </summary>
	public void AddPos(int aPos)
	{
		m_OwnedPos.Add(aPos);
		if (m_LeaderNodeId == -1)
		{
			m_LeaderNodeId = aPos;
		}
	}

	/// <summary>
	/// A removed leader hands over to the lowest remaining position id.
	/// </summary>
	public void RemovePosition(int aPos)
	{
		m_OwnedPos.Remove(aPos);
		m_OutskirtPos.Remove(aPos);

		if (m_LeaderNodeId == aPos)
		{
			m_LeaderNodeId = -1;
			foreach (int pos in m_OwnedPos)
			{
				if (m_LeaderNodeId == -1 || pos < m_LeaderNodeId)
				{
					m_LeaderNodeId = pos;
				}
			}
		}

		foreach (int neighbor in Grid.GetNeighborPositionsAll(aPos.XPos(), aPos.YPos()))
		{
			ValidateOutskirtAtPos(neighbor);
		}
	}

	/// <summary>
	/// Rechecks the outskirt membership of aPos and of its neighbours.
	/// </summary>
	public void ValidatePositionAndNeighbor(int aPos)
	{
		ValidateOutskirtAtPos(aPos);
		foreach (int neighbor in Grid.GetNeighborPositionsAll(aPos.XPos(), aPos.YPos()))
		{
			ValidateOutskirtAtPos(neighbor);
		}
	}

	public void ValidateOutskirt()
	{
		m_OutskirtPos.Clear();
		foreach (int pos in m_OwnedPos)
		{
			ValidateOutskirtAtPos(pos);
		}
	}

	/// <summary>
	/// Finds the parts no longer connected to the leader's part. They are returned, one set of
	/// positions per connected part, and stay in this cluster: the caller moves them out.
	/// </summary>
	public List<HashSet<int>> ValidateClusterNodes()
	{
		List<HashSet<int>> detachedParts = new List<HashSet<int>>();
		if (m_OwnedPos.Count == 0)
		{
			return detachedParts;
		}

		HashSet<int> remaining = new HashSet<int>(m_OwnedPos);
		CollectConnected(m_LeaderNodeId != -1 ? m_LeaderNodeId : First(remaining), remaining);

		while (remaining.Count > 0)
		{
			detachedParts.Add(CollectConnected(First(remaining), remaining));
		}

		return detachedParts;
	}

	public IEnumerator<int> GetEnumerator()
	{
		return m_OwnedPos.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	public override string ToString()
	{
		return "Cluster " + m_Id + " (" + m_RaceId + ", " + Count + ")";
	}

	private void ValidateOutskirtAtPos(int aPos)
	{
		if (!m_OwnedPos.Contains(aPos))
		{
			m_OutskirtPos.Remove(aPos);
			return;
		}

		foreach (int neighbor in Grid.GetNeighborPositionsAll(aPos.XPos(), aPos.YPos()))
		{
			if (!m_OwnedPos.Contains(neighbor))
			{
				m_OutskirtPos.Add(aPos);
				return;
			}
		}
		m_OutskirtPos.Remove(aPos);
	}

	/// <summary>
	/// Flood fill from aStart over aRemaining; the positions reached are taken out of aRemaining.
	/// </summary>
	private static HashSet<int> CollectConnected(int aStart, HashSet<int> aRemaining)
	{
		HashSet<int> part = new HashSet<int>();
		Queue<int> toVisit = new Queue<int>();
		if (aRemaining.Remove(aStart))
		{
			part.Add(aStart);
			toVisit.Enqueue(aStart);
		}

		while (toVisit.Count > 0)
		{
			int pos = toVisit.Dequeue();
			foreach (int neighbor in Grid.GetNeighborPositionsAll(pos.XPos(), pos.YPos()))
			{
				if (aRemaining.Remove(neighbor))
				{
					part.Add(neighbor);
					toVisit.Enqueue(neighbor);
				}
			}
		}

		return part;
	}

	private static int First(HashSet<int> aSet)
	{
		foreach (int pos in aSet)
		{
			return pos;
		}
		return -1;
	}
}
