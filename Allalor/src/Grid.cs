/*
 * Holds a grid of nodes placed at integer (x, y) positions, plus derived data about it. It can be
 * built from a template, extended, shrunk, counted and priced. Each position packs into one int id
 * through GetPositionId, and the batch methods take sets or lists of these ids. A node's
 * NeighborNodes list, the outskirt set and the four extreme nodes are all derived data. Node
 * creation and removal update the extreme nodes at once, but neighbor lists and outskirt status
 * change only when a whole-grid recalculation or RecalculateNeighborhoodForNodePos runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Opt-in serialization stores only the four tagged fields, so the neighbor lists, outskirt set and
/// extreme nodes must be rebuilt after loading.
/// </summary>
[JsonObject("grid_holder", MemberSerialization = MemberSerialization.OptIn)]
public class Grid : IGrid, IEnumerable<Node>, IEnumerable
{
	[JsonProperty("nodes")] private GridHolder m_Nodes;
	[JsonProperty("index")] private readonly int m_GridIndex;
	[JsonProperty("state")] private EState m_State;
	[JsonProperty("id")] private string m_Id;

	/// <summary>
	/// These four extreme nodes are set in CreateNodeAt and recomputed in RemoveNode, and stay null
	/// while the grid is empty.
	/// </summary>
	private Node m_LeftmostNode;
	private Node m_RightmostNode;
	private Node m_HighestNode;
	private Node m_LowestNode;

	/// <summary>
	/// Holds every node that has fewer than six existing neighbors.
	/// </summary>
	private readonly HashSet<Node> m_OutSkirtNodes = new HashSet<Node>();

	public Grid()
	{
	}


	/// <summary>
	/// Every node is created before CalculateNeighborsAndOutskirtNodes runs, so each neighbor list
	/// sees the whole grid; any template cell greater than zero becomes a node.
	/// </summary>
	public Grid(int aIndex, TGrid aTemplate)
	{
		m_Id = aTemplate.Id;

		m_GridIndex = aIndex;
		m_State = aTemplate.State;

		m_Nodes = new GridHolder(10, -3, -3);

		for (var x = 0; x < aTemplate.Nodes.Length; x++)
		{
			for (var y = 0; y < aTemplate.Nodes[x].Length; y++)
			{
				if (aTemplate.Nodes[x][y] > 0)
				{
					var node = CreateNodeAt(x, y);
					node.Data = GetNodeData((ConfigNodeType)aTemplate.Nodes[x][y]);
				}
			}
		}

		CalculateNeighborsAndOutskirtNodes();
	}

	/// <summary>
	/// Only Waste maps to data, and every other type leaves the node's Data null.
	/// </summary>
	public BaseNodeData GetNodeData(ConfigNodeType aConfigNodeType)
	{
		switch (aConfigNodeType)
		{
			case ConfigNodeType.Waste: return new SpaceWasteNodeData();
		}
		return null;
	}

	private void CalculateNeighborsAndOutskirtNodes()
	{
		m_OutSkirtNodes.Clear();

		foreach(Node node in m_Nodes)
		{
			var neighbors = GetNeighbors(node);
			node.NeighborNodes = neighbors;

			if (neighbors.Count != 6) // == 6 is a valid neighborhood
				m_OutSkirtNodes.Add(node);
		}
	}
	
	/// <summary>
	/// Looks the template up again on every read, so Name and the price and background properties
	/// below all resolve through the stored id.
	/// </summary>
	public TGrid Template
	{
		get { return TemplateConfig.GetGrid(m_Id); }
	}

	public int GridIndex
	{
		get { return m_GridIndex; }
	}

	public int NodeCount
	{
		get { return m_Nodes.Count; }
	}

	public Node GetNode(int aX, int aY)
	{
		return m_Nodes.HasNode(aX, aY) ? m_Nodes[aX, aY] : null;
	}

	public bool HasNode(int aX, int aY)
	{
		return m_Nodes.HasNode(aX, aY);
	}

	public List<Node> GetNeighbors(Node aNode)
	{
		return GetNeighbors(aNode.XPos, aNode.YPos);
	}

	public List<Node> GetNeighbors(int aX, int aY)
	{
		var listToReturn = new List<Node>();

		AddNodeIfExist(listToReturn, aX + 1, aY);
		AddNodeIfExist(listToReturn, aX, aY + 1);
		AddNodeIfExist(listToReturn, aX - 1, aY + 1);
		AddNodeIfExist(listToReturn, aX - 1, aY);
		AddNodeIfExist(listToReturn, aX, aY - 1);
		AddNodeIfExist(listToReturn, aX + 1, aY - 1);

		return listToReturn;
	}

	/// <summary>
	/// Returns position ids, not nodes, for those of the six neighbor positions that hold no node.
	/// </summary>
	public List<int> GetNonNeighbors(int aX, int aY)
	{
		var listToReturn = new List<int>();

		AddNodeIfNotExist(listToReturn, aX + 1, aY);
		AddNodeIfNotExist(listToReturn, aX, aY + 1);
		AddNodeIfNotExist(listToReturn, aX - 1, aY + 1);
		AddNodeIfNotExist(listToReturn, aX - 1, aY);
		AddNodeIfNotExist(listToReturn, aX, aY - 1);
		AddNodeIfNotExist(listToReturn, aX + 1, aY - 1);

		return listToReturn;
	}

	private void AddNodeIfNotExist(List<int> aList, int aX, int aY)
	{
		if (!m_Nodes.HasNode(aX, aY))
		{
			aList.Add(GetPositionId(aX, aY));
		}
	}

	public GridHolder GetNodes()
	{
		return m_Nodes;
	}

	/// <summary>
	/// Copies into a fresh holder rather than keeping the passed one, then rebuilds all neighbor
	/// lists and the outskirt set.
	/// </summary>
	public void SetNodes(GridHolder aNodes)
	{
		m_Nodes = new GridHolder(1, 0, 0);
		m_Nodes.CopyFrom(this, aNodes);
		CalculateNeighborsAndOutskirtNodes();
	}

	public int GetNodesCountByType(ENode aNodeType)
	{
		var counter = 0;

		foreach (var node in m_Nodes)
		{
			if (node.Data != null && node.Data.Type == aNodeType)
				counter++;
		}

		return counter;
	}



	public EState State
	{
		set { m_State = value; }
		get { return m_State; }
	}

	public string Name
	{
		get { return Template.Name; }
	}

	public TemplateItemLot HardPrice
	{
		get { return Template.Price; }
	}

	public TemplateItemLot SoftPrice
	{
		get { return Template.SecondPrice; }
	}

	public List<TemplateItemLot> WasteCleanPrice
	{
		get { return Template.WasteCleanPrice; }
	}

	public Texture DistrictBackground
	{
		get { return Template.DistrictBackground; }
	}

	/// <summary>
	/// Keeps x plus 0x8000 in the low 16 bits and y in the high bits, so x must lie in [-32768,
	/// 32767]. For example, (2, -1) gives 32770 - 65536 = -32766, and then -32766 &amp; 0xFFFF =
	/// 32770, which decodes to x = 2. Because the shift is arithmetic, -32766 &gt;&gt; 16 decodes
	/// to y = -1.
	/// </summary>
	public static int GetPositionId(int aX, int aY)
	{
		return 0x8000 + aX + (aY << 16);
	}

	public static int GetPositionIdX(int aPos)
	{
		return (aPos & 0xFFFF) + -0x8000;
	}

	public static int GetPositionIdY(int aPos)
	{
		return aPos >> 0x10;
	}

	/// <summary>
	/// Each inhabited node adds one habitat, and its race goes into a set so that species counts
	/// distinct races. Each uninhabited node counts as a sector unless its data is SpaceWaste, so a
	/// node with null data does count.
	/// </summary>
	public GridStatInfo GetStatInfo
	{
		get
		{
			var habitatCount = 0;
			var sectorCount = 0;
			HashSet<string> species = new HashSet<string>();

			foreach (Node node in this)
			{
				// count all habitats or species in grid
				if (node.IsInhabited)
				{
					habitatCount++;
					species.Add(node.Data.Race);
				}

				// count all sectors
				if (!node.IsInhabited)
				{
					if (node.Data == null || node.Data.Type != ENode.SpaceWaste)
					{
						sectorCount++;
					}
				}
			}

			return new GridStatInfo(habitatCount, sectorCount, species.Count);
		}
	}

	public int Production
	{
		get
		{
			return Manager.Cluster.ProdHandler.GetProductionCountByGrid(m_GridIndex);
		}
	}

	public int ResourcesToCollect
	{
		get
		{
			return Manager.Cluster.ProdHandler.GetGatherableCountByGrid(this);
		}
	}

	/// <summary>
	/// Adds the race's PopulationBySector once for each inhabited node.
	/// </summary>
	public int CalculateTotalPopulation
	{
		get
		{
			int count = 0;
			foreach (Node node in this)
			{
				if (node.IsInhabited)
				{
					count += TemplateConfig.GetRace(node.Data.Race).PopulationBySector;
				}
			}
			return count;
		}
	}

	//aX and aY is the center of the neighbors
	public static List<int> GetNeighborPositionsAll(int aX, int aY, List<int> aListToUse = null)
	{
		List<int> neighbors = aListToUse ?? new List<int>(6);

		neighbors.Add(GetPositionId(aX + 1, aY));
		neighbors.Add(GetPositionId(aX, aY + 1));
		neighbors.Add(GetPositionId(aX - 1, aY + 1));
		neighbors.Add(GetPositionId(aX - 1, aY));
		neighbors.Add(GetPositionId(aX, aY - 1));
		neighbors.Add(GetPositionId(aX + 1, aY - 1));

		return neighbors;
	}

	public HashSet<Node> GetOutskirtNodes()
	{
		return m_OutSkirtNodes;
	}

	private void AddNodeIfExist(List<Node> aList, int aX, int aY)
	{
		if(m_Nodes.HasNode(aX, aY))
			aList.Add(m_Nodes[aX, aY]);
	}

	/// <summary>
	/// Updates only the extreme nodes, so the caller must refresh neighbors and outskirts
	/// afterwards.
	/// </summary>
	public Node CreateNodeAt(int aX, int aY)
	{
		var newNode = new Node(this, aX, aY);
		m_Nodes.Add(aX, aY, newNode);

		UpdateLimitNode(newNode);

		return newNode;
	}

	public bool RemoveNode(Node aNode)
	{
		return RemoveNode(aNode.XPos, aNode.YPos);
	}

	public bool RemoveNode(int aX, int aY)
	{
		// The node is fetched before removal so that RemoveAsLimitNode can compare it with the
		// stored extremes. If removal fails, the extremes are left untouched.
		Node nodeToRemove = GetNode(aX, aY);

		bool success = m_Nodes.Remove(aX, aY);

		if (success)
		{
			RemoveAsLimitNode(nodeToRemove);
		}

		return success;
	}

	public void RecalculateNeighborhoodForNodePos(List<int> aNodeToRecalculateNeighbors)
	{
		var parsedCalculateNeighborHashSet = new HashSet<int>();
		parsedCalculateNeighborHashSet.UnionWith(aNodeToRecalculateNeighbors);

		RecalculateNeighborhoodForNodePos(parsedCalculateNeighborHashSet);
	}

	/// <summary>
	/// The neighbor lists of nodes at the given positions are refreshed, and positions with no node
	/// are skipped. The positions of their neighbors join the set of affected positions. The
	/// outskirt check for an added neighbor position reads that node's stored NeighborNodes, which
	/// this method does not refresh. So a neighbor's list changes only if its own position is also
	/// in the input.
	/// </summary>
	public void RecalculateNeighborhoodForNodePos(HashSet<int> aNodeToRecalculateNeighbors)
	{
		HashSet<int> nodesAffectedByNeighborhoodRecalculation = new HashSet<int>();
		nodesAffectedByNeighborhoodRecalculation.UnionWith(aNodeToRecalculateNeighbors);

		//recalculate all neighbors
		foreach (var nodePos in aNodeToRecalculateNeighbors)
	    {
			var x = GetPositionIdX(nodePos);
			var y = GetPositionIdY(nodePos);

			List<Node> nodeNeighbors = GetNeighbors(x, y);
			Node node = GetNode(x, y);

			if (node != null)
			{
				node.NeighborNodes = nodeNeighbors;
			}

			AddNodesAsPositionsToHashSet(nodeNeighbors, nodesAffectedByNeighborhoodRecalculation);
	    }

		//reset any nodes which weren't on the outskirts before but are now
		foreach (var position in nodesAffectedByNeighborhoodRecalculation)
		{
			EnsureOutskirtValidityAtPos(GetPositionIdX(position), GetPositionIdY(position));
		}
	}

	private void AddNodesAsPositionsToHashSet(List<Node> aNodes, HashSet<int> aPositions)
	{
		for (int i = 0; i < aNodes.Count; i++)
		{
			aPositions.Add(GetPositionId(aNodes[i].XPos, aNodes[i].YPos));
		}
	}

	/// <summary>
	/// Uses the same six-neighbor rule as CalculateNeighborsAndOutskirtNodes. If no node exists at
	/// the position, the outskirt set is left as it is.
	/// </summary>
	private void EnsureOutskirtValidityAtPos(int aX, int aY)
	{
		var node = GetNode(aX, aY);

		if (node == null)
		{
			return;
		}

		if (node.NeighborNodes.Count != 6)
		{
			m_OutSkirtNodes.Add(node);
		}
		else
		{
			m_OutSkirtNodes.Remove(node);
		}
	}


	/// <summary>
	/// Sets the state first, then broadcasts the purchase report and then the transition and sound
	/// commands, in that order.
	/// </summary>
	public void Buy()
	{
		m_State = EState.Bought;

		Manager.CDCore.BroadcastReport(CDDispatchId.GRID_PURCHASE, this);
		Manager.CDCore.BroadcastCommand(CDDispatchId.GRID_TRANSITION, m_GridIndex);
		Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND, SoundStringHolder.GRID_UNLOCK);
	}

	/// <summary>
	/// When aAllOrNone is set and any position is already occupied, the method returns false and
	/// changes nothing. Otherwise it returns true even if some positions were skipped. The holder
	/// is resized to the bounding box of the requested positions before any node is added.
	/// Neighbors and outskirts are not updated here.
	/// </summary>
	public bool CreateNodes(List<int> aNodeEnumerable, bool aAllOrNone)
	{
		bool nodeCreationSuccess = true;

		if (aAllOrNone)
		{
			if (HasAnyNodes(aNodeEnumerable))
			{
				nodeCreationSuccess = false;
			}
		}

		if (nodeCreationSuccess)
		{
			// The positions in the list replace these starting bounds. With an empty list, the
			// starting values reach ResizeIfNeededToFit unchanged.
			var lowestX = 1337;
			var lowestY = 1337;
			var highestX = -1337;
			var highestY = -1337;

			GetLimits(ref lowestX, ref lowestY, ref highestX, ref highestY, aNodeEnumerable);

			m_Nodes.ResizeIfNeededToFit(lowestX, highestX, lowestY, highestY);

			// Positions that already hold a cell are skipped.
			AddNodes(aNodeEnumerable, true);
		}

		return nodeCreationSuccess;
	}

	/// <summary>
	/// Follows the same rules as the List overload, iterating a set instead.
	/// </summary>
	public bool CreateNodes(HashSet<int> aNodeEnumerable, bool aAllOrNone)
	{
		bool nodeCreationSuccess = true;

		if (aAllOrNone)
		{
			if (HasAnyNodes(aNodeEnumerable))
			{
				nodeCreationSuccess = false;
			}
		}

		if (nodeCreationSuccess)
		{
			var lowestX = 1337;
			var lowestY = 1337;
			var highestX = -1337;
			var highestY = -1337;

			GetLimits(ref lowestX, ref lowestY, ref highestX, ref highestY, aNodeEnumerable);

			m_Nodes.ResizeIfNeededToFit(lowestX, highestX, lowestY, highestY);

			AddNodes(aNodeEnumerable, true);
		}

		return nodeCreationSuccess;
	}

	/// <summary>
	/// With aCheckIfDoesntExist false, CreateNodeAt runs for every position, including occupied
	/// ones.
	/// </summary>
	private void AddNodes(List<int> aNodeEnumerable, bool aCheckIfDoesntExist)
	{
		for (int i = 0; i < aNodeEnumerable.Count; i++)
		{
			var x = GetPositionIdX(aNodeEnumerable[i]);
			var y = GetPositionIdY(aNodeEnumerable[i]);

			if (!aCheckIfDoesntExist || !HasNode(x, y))
			{
				CreateNodeAt(x, y);
			}
		}
	}

	private void AddNodes(HashSet<int> aNodeEnumerable, bool aCheckIfDoesntExist)
	{
		foreach (int node in aNodeEnumerable)
		{
			var x = GetPositionIdX(node);
			var y = GetPositionIdY(node);

			if (!aCheckIfDoesntExist || !HasNode(x, y))
			{
				CreateNodeAt(x, y);
			}
		}
	}

	/// <summary>
	/// Each comparer returns true when the stored extreme is null, so the first node added fills
	/// all four slots. The comparisons are strict, so on a tie the earlier node is kept.
	/// </summary>
	private void UpdateLimitNode(Node aNode)
	{
		if (HighestNodeComparer(m_HighestNode, aNode))
		{
			m_HighestNode = aNode;
		}

		if (LowestNodeComparer(m_LowestNode, aNode))
		{
			m_LowestNode = aNode;
		}

		if (LeftMostComparer(m_LeftmostNode, aNode))
		{
			m_LeftmostNode = aNode;
		}

		if (RightMostComparer(m_RightmostNode, aNode))
		{
			m_RightmostNode = aNode;
		}
	}

	/// <summary>
	/// Runs after the node has left the holder, so the rescan cannot pick it again. When the grid
	/// is empty, the rescan returns null.
	/// </summary>
	private void RemoveAsLimitNode(Node aRemovedNode)
	{
		if (m_HighestNode == aRemovedNode)
		{
			m_HighestNode = CalculateMostExtremeNode(HighestNodeComparer);
		}

		if (m_LowestNode == aRemovedNode)
		{
			m_LowestNode = CalculateMostExtremeNode(LowestNodeComparer);
		}

		if (m_LeftmostNode == aRemovedNode)
		{
			m_LeftmostNode = CalculateMostExtremeNode(LeftMostComparer);
		}

		if (m_RightmostNode == aRemovedNode)
		{
			m_RightmostNode = CalculateMostExtremeNode(RightMostComparer);
		}
	}

	/// <summary>
	/// Height is judged by GridManager.CalculateYDistance, not by raw YPos, while the left and
	/// right comparers use XPos.
	/// </summary>
	private bool HighestNodeComparer(Node aHighestNode, Node aHeightChallenger)
	{
		return	aHighestNode == null
			?	true
			:	GridManager.CalculateYDistance(aHighestNode) < GridManager.CalculateYDistance(aHeightChallenger);
	}

	private bool LowestNodeComparer(Node aLowestNode, Node aNadirChallenger)
	{
		return aLowestNode == null
			? true
			: GridManager.CalculateYDistance(aLowestNode) > GridManager.CalculateYDistance(aNadirChallenger);
	}

	private bool LeftMostComparer(Node aLeftmostNode, Node aLeftChallenger)
	{
		return aLeftmostNode == null
			? true
			: aLeftmostNode.XPos > aLeftChallenger.XPos;
	}

	private bool RightMostComparer(Node aRightmostNode, Node aRightChallenger)
	{
		return aRightmostNode == null
			? true
			: aRightmostNode.XPos < aRightChallenger.XPos;
	}

	/// <summary>
	/// Starts from null so the comparer accepts the first node, then replaces the candidate
	/// whenever a later node beats it.
	/// </summary>
	private Node CalculateMostExtremeNode(Func<Node, Node, bool> aComparer)
	{
		if (NodeCount == 0)
			return null;

		Node extremeNode = null;

		foreach (Node node in m_Nodes)
		{
			if (aComparer(extremeNode, node))
			{
				extremeNode = node;
			}
		}

		return extremeNode;
	}

	/// <summary>
	/// Widens the four bounds in place from the x and y that each id decodes to.
	/// </summary>
	private void GetLimits(ref int aLowestX, ref int aLowestY, ref int aHighestX, ref int aHighestY, List<int> aEnumerable)
	{
		for (int i = 0; i < aEnumerable.Count; i++)
		{
			var xPos = GetPositionIdX(aEnumerable[i]);

			if (xPos < aLowestX)
			{
				aLowestX = xPos;
			}

			if (xPos > aHighestX)
			{
				aHighestX = xPos;
			}

			var yPos = GetPositionIdY(aEnumerable[i]);

			if (yPos < aLowestY)
			{
				aLowestY = yPos;
			}

			if (yPos > aHighestY)
			{
				aHighestY = yPos;
			}
		}
	}

	private void GetLimits(ref int aLowestX, ref int aLowestY, ref int aHighestX, ref int aHighestY, HashSet<int> aEnumerable)
	{
		foreach (int posId in aEnumerable)
		{
			var xPos = GetPositionIdX(posId);

			if (xPos < aLowestX)
			{
				aLowestX = xPos;
			}

			if (xPos > aHighestX)
			{
				aHighestX = xPos;
			}

			var yPos = GetPositionIdY(posId);

			if (yPos < aLowestY)
			{
				aLowestY = yPos;
			}

			if (yPos > aHighestY)
			{
				aHighestY = yPos;
			}
		}
	}

	public Node GetHighestNode()
	{
		return m_HighestNode;
	}

	public Node GetLowestNode()
	{
		return m_LowestNode;
	}

	public Node GetLeftmostNode()
	{
		return m_LeftmostNode;
	}

	public Node GetRightmostNode()
	{
		return m_RightmostNode;
	}

	/// <summary>
	/// Returns true for an empty list, and stops at the first missing position.
	/// </summary>
	public bool HasAllNodes(List<int> aEnumerable)
	{
		var retVal = true;

		for (int i = 0; i < aEnumerable.Count; i++)
		{
			if (!m_Nodes.HasNode(GetPositionIdX(aEnumerable[i]), GetPositionIdY(aEnumerable[i])))
			{
				retVal = false;
				break;
			}
		}

		return retVal;
	}

	/// <summary>
	/// Returns false for an empty list, and stops at the first occupied position.
	/// </summary>
	public bool HasAnyNodes(List<int> aEnumerable)
	{
		var retVal = false;

		for (int i = 0; i < aEnumerable.Count; i++)
		{
			if (m_Nodes.HasNode(GetPositionIdX(aEnumerable[i]), GetPositionIdY(aEnumerable[i])))
			{
				retVal = true;
				break;
			}
		}

		return retVal;
	}

	public bool HasAllNodes(HashSet<int> aEnumerable)
	{
		var retVal = true;

		foreach (int posId in aEnumerable)
		{
			if (!m_Nodes.HasNode(GetPositionIdX(posId), GetPositionIdY(posId)))
			{
				retVal = false;
				break;
			}
		}

		return retVal;
	}

	public bool HasAnyNodes(HashSet<int> aEnumerable)
	{
		var retVal = false;

		foreach (int posId in aEnumerable)
		{
			if (m_Nodes.HasNode(GetPositionIdX(posId), GetPositionIdY(posId)))
			{
				retVal = true;
				break;
			}
		}

		return retVal;
	}

	/// <summary>
	/// Allows roughly seven characters per position when sizing the buffer. Entries are joined with
	/// no separator and follow set order, for example "{(1, 2)(3, 4)}".
	/// </summary>
	public static string GetPositionsAsString(HashSet<int> aHashSet)
	{
		System.Text.StringBuilder sb = new StringBuilder(2 + aHashSet.Count * 7);

		sb.Append("{");

		foreach (int position in aHashSet)
		{
			sb.Append(position.ToPositionString());
		}

		sb.Append("}");

		return sb.ToString();
	}

	/// <summary>
	/// Makes foreach over the grid walk the holder's nodes.
	/// </summary>
	public IEnumerator<Node> GetEnumerator()
	{
		return m_Nodes.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	public GridHolder GetGridHolder()
	{
		return m_Nodes;
	}

	/// <summary>
	/// The numeric values are fixed, so existing numbers in serialized state keep their meaning.
	/// </summary>
	public enum EState
	{
		Locked		= 0x000,
		Unlocked	= 0x001,
		Bought		= 0x002,
	}
}

public static class Extensions
{
	public static string ToPositionString(this Int32 aId)
	{
		return "(" + Grid.GetPositionIdX(aId) + ", " + Grid.GetPositionIdY(aId) + ")";
	}

	public static Int32 XPos(this Int32 aId)
	{
		return Grid.GetPositionIdX(aId);
	}

	public static Int32 YPos(this Int32 aId)
	{
		return Grid.GetPositionIdY(aId);
	}

	/// <summary>
	/// Decodes the id, offsets it, and re-encodes it. For example, the id of (2, -1) translated by
	/// (1, 1) gives the id of (3, 0).
	/// </summary>
	public static Int32 Translate(this Int32 aId, int aX, int aY)
	{
		return Grid.GetPositionId(aId.XPos() + aX, aId.YPos() + aY);
	}
}

/// <summary>
/// The setters are private, so the counts are fixed once the object is built.
/// </summary>
public class GridStatInfo
{
	public GridStatInfo(int aHabitat, int aSector, int aSpecies)
	{
		HabitatCount = aHabitat;
		SectorCount = aSector;
		SpeciesCount = aSpecies;
	}

	public int HabitatCount { get; private set; }
	public int SectorCount { get; private set; }
	public int SpeciesCount { get; private set; }
}
