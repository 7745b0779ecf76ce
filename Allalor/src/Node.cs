/*
 * A single hex grid cell with serialized coordinates, grid index and payload. Its methods move the
 * payload through a lifecycle: waste becomes empty by cleaning, empty becomes habitat through
 * construction, and a habitat becomes empty again when sold. Along the way they broadcast commands
 * and keep the race's NodeUseCount in step. The Grid property falls back to a lookup by GridId
 * when no grid reference was given. Direction and distance helpers work on the x/y hex
 * coordinates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using UnityEngine;


[JsonObject("node", MemberSerialization = MemberSerialization.OptIn)]
public class Node
{
	private static readonly string JSON_TIMEDACTION_CLEAN = "TIMEDACTION_Clean";

	[JsonProperty("x")]
	private readonly int m_X;

	[JsonProperty("y")]
	private readonly int m_Y;

	[JsonProperty("data")]
	[DefaultValue(null)]
	private BaseNodeData m_Data;

	private List<Node> m_NeighborNodes;

	/// <summary>
	/// Not serialized. When it is null, the Grid property looks the grid up by the serialized
	/// GridId instead.
	/// </summary>
	private readonly Grid m_Grid;

	public Node(Grid aGrid, int aX, int aY)
	{
		m_Grid = aGrid;
		// GridId is only taken from a non-null grid. With a null grid it keeps its default unless
		// it is filled from JSON.
		if (m_Grid != null)
		{
			GridId = m_Grid.GridIndex;
		}

		m_X = aX;
		m_Y = aY;
	}

	private Node()
	{
	}

	[JsonProperty("gridId")]
	public int GridId
	{
		get;
		private set;
	}

	public void StartCleaning()
	{
		Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND, SoundStringHolder.GRID_WASTE_CLEAN_START);
		// The payload is replaced before the start command is sent, so a listener reading Data
		// during that dispatch already sees the cleaning state. The timed action is queued last.
		m_Data = new CleaningNodeData();
		Manager.CDCore.BroadcastCommand(CDDispatchId.GRID_NODE_CLEANING_START, new HashSet<int>() { PositionId }, Grid);

		var timedAction = new CleaningAction(TemplateConfig.GetTimedAction(JSON_TIMEDACTION_CLEAN), this);
		Manager.CDCore.BroadcastCommand(CDDispatchId.TIMED_ACTION_ADD, timedAction);
	}

	public void EndCleaning()
	{
		Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND, SoundStringHolder.GRID_WASTE_CLEAN_FINISH);
		if (m_Data == null)
		{
			Debug.LogError("Trying to end the construction of a node with null data");
			return;
		}
		if (m_Data.Type != ENode.Cleaning)
		{
			Debug.Log("LEG::Ending the cleaning of a node not in cleaning");
		}

		// Any non-null payload is reset to an empty one, even if it was not a cleaning payload;
		// that case is only logged. The finish sound plays even when the method returns early on
		// null data.
		m_Data = new BaseNodeData();
	}

	public void StartConstruction(string aRace)
	{
		var newData = new ConstructionNodeData();
		var race = Manager.Race.GetRace(aRace);
		// The race's use count goes up as soon as construction starts, not when it ends. SellRace
		// decrements it again.
		race.Data.NodeUseCount++;

		newData.SetRaceToBe(aRace);
		newData.TypeToBe = ENode.Habitat;
		m_Data = newData;
	}

	public void EndConstruction()
	{
		if (m_Data == null)
		{
			Debug.LogError("Trying to end the construction of a node with null data");
			return;
		}
		// A construction payload with no race becomes a plain empty tile rather than a habitat.
		if (string.IsNullOrEmpty(m_Data.RaceToBe))
		{
			Debug.LogWarning("LEG::Ending the construction of a node with a null/empty race");
			m_Data = new BaseNodeData();
			return;
		}

		var newData = new HabitatNodeData();
		newData.SetRace(m_Data.RaceToBe);
		m_Data = newData;
	}

	public void SellRace()
	{
		if (m_Data == null)
		{
			Debug.LogError("Trying to sell an empty node (" + m_X +", "+ m_Y + ")");
			return;
		}
		if (string.IsNullOrEmpty(m_Data.Race))
		{
			Debug.LogError("Trying to sell a node without a race");
			return;
		}

		var race = Manager.Race.GetRace(m_Data.Race);
		// Balances the increment made in StartConstruction.
		race.Data.NodeUseCount--;

		m_Data = new BaseNodeData();
	}

	/// <summary>
	///             *  *
	///         SE   |  SW : S
	///           *--+--*
	///     NW : N   |   NE
	///           *--+--*
	///              |
	///
	/// </summary>
	public ETileSideDirection GetNeighborDirection(Node neighborNode)
	{
		// The deltas are this node minus the neighbour. For example, a neighbour at (x, y+1) gives
		// yDelta -1, which is N, and one at (x+1, y) gives xDelta -1 and yDelta 0, which is NE.
		// Pairs that match no branch, such as (x+1, y+1) or a node that is not adjacent, keep the
		// N default.
		int xDelta = XPos - neighborNode.XPos;
		int yDelta = YPos - neighborNode.YPos;
		ETileSideDirection direction = ETileSideDirection.N;
		if (xDelta == 0)
		{
			if (yDelta < 0)
			{
				direction = ETileSideDirection.N;
			}
			else if (yDelta > 0)
			{
				direction = ETileSideDirection.S;
			}
		}
		else if (xDelta < 0)
		{
			if (yDelta > 0)
			{
				direction = ETileSideDirection.SE;
			}
			else if (yDelta == 0)
			{
				direction = ETileSideDirection.NE;
			}
		}
		else
		{
			if (yDelta < 0)
			{
				direction = ETileSideDirection.NW;
			}
			else if (yDelta == 0)
			{
				direction = ETileSideDirection.SW;
			}
		}

		return direction;
	}

	public List<int> GetNonNeighbors()
	{
		return Grid.GetNonNeighbors(m_X, m_Y);
	}

	/// <summary>
	/// Hex distance on these coordinates: when both deltas share a sign (zero counts as positive),
	/// the distance is their summed magnitude, otherwise it is the larger magnitude. For example,
	/// from (0,0): (2,1) gives 3, (-2,-1) gives 3, and (2,-1) gives max(2,-2,-1,1) = 2.
	/// </summary>
	public int GetDistanceToNode(Node aAnotherNode)
	{
		int result = 0;
		int xDelta = aAnotherNode.XPos - XPos;
		int xSign = xDelta < 0 ? -1 : 1;
		int yDelta = aAnotherNode.YPos - YPos;
		int ySign = yDelta < 0 ? -1 : 1;
		if (xSign == ySign)
		{
			result = xDelta < 0 ? -xDelta - yDelta : xDelta + yDelta;
		}
		else
		{
			result = Mathf.Max(xDelta, -xDelta, yDelta, -yDelta);
		}

		return result;
	}

	public BaseNodeData Data
	{
		get { return m_Data; }
		set { m_Data = value; }
	}

	public List<Node> NeighborNodes
	{
		get { return m_NeighborNodes; }
		set { m_NeighborNodes = value; }
	}

	public int XPos
	{
		get { return m_X; }
	}

	public int YPos
	{
		get { return m_Y; }
	}

	public int PositionId
	{
		get
		{
			// Computed through the grid on every read, so it needs Grid to resolve.
			return Grid.GetPositionId(m_X, m_Y);
		}
	}

	public Grid Grid
	{
		get { return m_Grid ?? Manager.Grid.GetGridByIndex(GridId); }
	}

	public override string ToString()
	{
		return "Node: (" + m_X + ", " + m_Y + ")";
	}

	public bool IsInhabited
	{
		get
		{
			// Construction payloads only override RaceToBe, not Race, so a node under construction
			// does not count as inhabited.
			return m_Data != null && !String.IsNullOrEmpty(m_Data.Race);
		}
	}

	public bool IsSelectable
	{
		get
		{
			// A node with no payload counts as selectable, and also as swappable in IsSwappable
			// below.
			if (m_Data == null)
			{
				return true;
			}

			return m_Data.IsSelectable;
		}
	}

	public bool IsSwappable
	{
		get
		{
			if (m_Data == null)
			{
				return true;
			}

			return m_Data.IsSwappable;
		}
	}
}
