using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Allalor.Igloo.CheatManager;
using UnityEngine;

/// <summary>
/// The districts (the save's "grids") and what happens on their nodes: unlocking a district,
/// building a habitat (GRID_NODE_RACE_CONSTRUCTION_START/END), cleaning space waste or a sold
/// habitat (GRID_NODE_CLEANING_START/END), selling (GRID_NODE_SELL), gathering a cluster's
/// production (CLUSTER_GATHERED), and the grid shown (GRID_SHOW/GRID_HIDE). Each command is
/// checked, applied, then reported with the node; the clusters follow through GRID_NODE_REFRESH.
/// </summary>
public class GridManager : AbstractManager, ICDCommandListener, ISave
{
	/// <summary>
	/// Where the grid view is in a transition between two districts.
	/// </summary>
	public enum EGridState
	{
		Idle,
		InTransitOut,
		InTransitHalfway,
		InTransitIn,
	}

	[SerializeField]
	private GridController m_GridControllerPrefab;

	private List<Grid> m_Grids = new List<Grid>();
	private int m_CurrentGridIndex = -1;
	private bool m_ShowNodePos;

	/// <summary>
	/// The district a running transition goes to (GridTransitionHandler).
	/// </summary>
	public int m_NextGridIndex;

	public event Action OnShowNodeCheatChange;

	#region AbstractManager

	public override void Register()
	{
		Manager.Grid = this;
		Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, "GridManager");
	}

	public override IEnumerator Init()
	{
		Manager.CDCore.Register((ICDCommandListener)this);
		Manager.Save.Register((ISave)this);

		yield return base.Init();

		Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, "GridManager");
	}

	private void OnDestroy()
	{
		if (Manager.CDCore != null)
		{
			Manager.CDCore.Unregister((ICDCommandListener)this);
		}
	}

	#endregion

	#region Properties

	public Grid this[int aIndex]
	{
		get { return GetGridByIndex(aIndex); }
	}

	/// <summary>
	/// -1 when no district is shown yet and none is owned.
	/// </summary>
	public int CurrentGridIndex
	{
		get { return m_CurrentGridIndex; }
	}

	public Grid CurrentGrid
	{
		get { return GetGridByIndex(m_CurrentGridIndex); }
	}

	public GridController GridController { get; set; }

	public GridRotationHandler GridRotationHandler { get; set; }

	public GridTransitionHandler GridTransitionHandler { get; set; }

	public EGridState GridState { get; set; }

	/// <summary>
	/// Set while something (a tutorial step, a popup) keeps taps off the grid.
	/// </summary>
	public bool BlockGridInput { get; set; }

	public bool ShowNodePos
	{
		get { return m_ShowNodePos; }
	}

	#endregion

	#region Queries

	public Grid GetGridByIndex(int aIndex)
	{
		return aIndex >= 0 && aIndex < m_Grids.Count ? m_Grids[aIndex] : null;
	}

	public Grid GetGridByTemplate(TGrid aTemplate)
	{
		return aTemplate == null ? null : m_Grids.Find(aX => aX.Template != null && aX.Template.Id == aTemplate.Id);
	}

	public List<Grid> GetUnlockedGridList()
	{
		return m_Grids.FindAll(aX => aX.State != Grid.EState.Locked);
	}

	/// <summary>
	/// The next owned district above the current one, or the current one.
	/// </summary>
	public int GetGridSwipeUpIndex()
	{
		for (int i = m_CurrentGridIndex + 1; i < m_Grids.Count; i++)
		{
			if (m_Grids[i].State == Grid.EState.Bought)
			{
				return i;
			}
		}
		return m_CurrentGridIndex;
	}

	/// <summary>
	/// The next owned district below the current one, or the current one.
	/// </summary>
	public int GetGridSwipeDownIndex()
	{
		for (int i = m_CurrentGridIndex - 1; i >= 0; i--)
		{
			if (m_Grids[i].State == Grid.EState.Bought)
			{
				return i;
			}
		}
		return m_CurrentGridIndex;
	}

	public int GetTotalPopulation()
	{
		int population = 0;
		for (int i = 0; i < m_Grids.Count; i++)
		{
			population += m_Grids[i].CalculateTotalPopulation;
		}
		return population;
	}

	/// <summary>
	/// A node of aCluster next to a habitat of race aRaceId, or null.
	/// </summary>
	public Node FindNodeOfRaceNeighborCluster(Cluster aCluster, string aRaceId)
	{
		foreach (int pos in aCluster.OutskirtPos)
		{
			Node node = aCluster.Grid.GetNode(pos.XPos(), pos.YPos());
			if (node == null)
			{
				continue;
			}

			foreach (Node neighbor in aCluster.Grid.GetNeighbors(node))
			{
				if (neighbor.Data != null && neighbor.Data.Race == aRaceId)
				{
					return node;
				}
			}
		}
		return null;
	}

	public List<ConstructionAction> GetConstructionActions(int aGridIndex)
	{
		return GetNodeActions<ConstructionAction>(aGridIndex);
	}

	public ConstructionAction GetConstructionAction(int aGridIndex, Node aNode)
	{
		return GetConstructionActions(aGridIndex).Find(aX => aX.Node.PositionId == aNode.PositionId);
	}

	public List<CleaningAction> GetCleaningActions(int aGridIndex)
	{
		return GetNodeActions<CleaningAction>(aGridIndex);
	}

	/// <summary>
	/// The running actions of type T on the nodes of district aGridIndex.
	/// </summary>
	private static List<T> GetNodeActions<T>(int aGridIndex) where T : BaseNodeAction
	{
		List<T> actions = new List<T>();
		foreach (BaseTimedAction action in Manager.TimedAction.FindAll(aX => aX is T))
		{
			T nodeAction = (T)action;
			if (nodeAction.Node != null && nodeAction.Node.GridId == aGridIndex)
			{
				actions.Add(nodeAction);
			}
		}
		return actions;
	}

	/// <summary>
	/// The node at aPositionId of district aGridIndex, or null.
	/// </summary>
	public static Node FindNode(int aGridIndex, int aPositionId)
	{
		Grid grid = Manager.Grid.GetGridByIndex(aGridIndex);
		return grid != null ? grid.GetNode(aPositionId.XPos(), aPositionId.YPos()) : null;
	}

	/// <summary>
	/// The node at aPositionId of district aGridIndex in the save being loaded, or null: while the
	/// save converters run, the districts are not built from it yet.
	/// </summary>
	public static Node FindSavedNode(int aGridIndex, int aPositionId)
	{
		GameState state = Manager.Save.GameState;
		Grid grid = state == null || state.m_GridList == null ? null : state.m_GridList.Find(aX => aX.GridIndex == aGridIndex);
		return grid == null ? null : grid.GetNodes().FirstOrDefault(aX => aX.PositionId == aPositionId);
	}

	/// <summary>
	/// The height of a node on the hexagonal grid: a step in x climbs half a row.
	/// </summary>
	public static float CalculateYDistance(Node aNode)
	{
		return aNode.YPos + aNode.XPos * 0.5f;
	}

	/// <summary>
	/// Recounts every race's habitats (built or being built) on the grids of aGameState; the count
	/// is not saved.
	/// </summary>
	public static void UpdateHabitatCount(GameState aGameState)
	{
		if (aGameState.m_RaceDict == null)
		{
			return;
		}

		foreach (Race race in aGameState.m_RaceDict.Values)
		{
			race.Data.NodeUseCount = 0;
		}

		if (aGameState.m_GridList == null)
		{
			return;
		}

		foreach (Grid grid in aGameState.m_GridList)
		{
			foreach (Node node in grid.GetNodes())
			{
				string raceId = node.Data == null ? null : (node.Data.Type == ENode.Construction ? node.Data.RaceToBe : node.Data.Race);
				Race race;
				if (!string.IsNullOrEmpty(raceId) && aGameState.m_RaceDict.TryGetValue(raceId, out race))
				{
					race.Data.NodeUseCount++;
				}
			}
		}
	}

	#endregion

	#region Display

	/// <summary>
	/// Makes sure a grid view exists (the GridController prefab) and shows the current district.
	/// </summary>
	public void ShowCurrentGrid()
	{
		if (GridController == null)
		{
			if (m_GridControllerPrefab != null)
			{
				Instantiate(m_GridControllerPrefab);
			}
			else
			{
				Debug.LogError("GridManager :: no GridController prefab to show the grid");
			}
		}

		if (m_CurrentGridIndex == -1)
		{
			m_CurrentGridIndex = GetFirstBoughtGridIndex();
		}
		Manager.CDCore.BroadcastCommand(CDDispatchId.GRID_SHOW, m_CurrentGridIndex);
	}

	#endregion

	#region Commands

	public void OnCommand(CDDispatch aCDDispatch)
	{
		object[] p = aCDDispatch.m_Params;
		switch (aCDDispatch.m_DispatchID)
		{
			case CDDispatchId.GRID_NODE_RACE_CONSTRUCTION_START:
				StartConstruction((string)p[0], (Grid)p[1], (int)p[2]);
				break;

			case CDDispatchId.GRID_NODE_RACE_CONSTRUCTION_END:
				EndConstruction((Node)p[0]);
				break;

			case CDDispatchId.GRID_NODE_CLEANING_START:
				OnCleaningStart(p);
				break;

			case CDDispatchId.GRID_NODE_CLEANING_END:
				EndCleaning((Node)p[0]);
				break;

			case CDDispatchId.GRID_NODE_SELL:
				SellRace((Node)p[0]);
				break;

			case CDDispatchId.SELECTION_UPDATE:
				// Nodes swapped by the input handler: their clusters are rebuilt.
				Manager.CDCore.BroadcastCommand(CDDispatchId.GRID_NODE_REFRESH, new HashSet<int>((HashSet<int>)p[0]), (Grid)p[1]);
				break;

			case CDDispatchId.CLUSTER_GATHERED:
				GatherCluster((Cluster)p[0]);
				break;

			case CDDispatchId.GRID_UNLOCK:
				UnlockGrid((string)p[0]);
				break;

			case CDDispatchId.GRID_SHOW:
				m_CurrentGridIndex = (int)p[0];
				Manager.CDCore.BroadcastReport(CDDispatchId.GRID_SHOW, m_CurrentGridIndex);
				break;

			case CDDispatchId.GRID_HIDE:
				Manager.CDCore.BroadcastReport(CDDispatchId.GRID_HIDE, p);
				break;
		}
	}

	/// <summary>
	/// Refused on a node that holds anything, for a race not met, or when the race has as many
	/// habitats as its level allows. The price is paid by the screen's transaction button.
	/// </summary>
	public bool StartConstruction(string aRaceId, Grid aGrid, int aPositionId)
	{
		Node node = aGrid != null ? aGrid.GetNode(aPositionId.XPos(), aPositionId.YPos()) : null;
		if (node == null)
		{
			Debug.LogError("GridManager :: no node at " + aPositionId.ToPositionString());
			return false;
		}

		if (node.Data != null && node.Data.Type != ENode.Empty)
		{
			Debug.LogWarning("GridManager :: node " + aPositionId.ToPositionString() + " is occupied (" + node.Data.Type + ")");
			return false;
		}

		Race race = Manager.Race.GetRace(aRaceId);
		if (race == null || !race.Data.IsDiscovered)
		{
			Debug.LogWarning("GridManager :: race " + aRaceId + " is not discovered");
			return false;
		}

		if (race.Data.NodeUseCount >= race.GetMaxHabitatInCluster())
		{
			Debug.LogWarning("GridManager :: race " + aRaceId + " has no habitat left");
			return false;
		}

		node.StartConstruction(aRaceId);
		TTimedAction constructionTime = TemplateConfig.GetTimedAction(race.Template.ConstructionTime.Id);
		Manager.CDCore.BroadcastCommand(CDDispatchId.TIMED_ACTION_ADD, new ConstructionAction(constructionTime, node));
		Manager.CDCore.BroadcastReport(CDDispatchId.GRID_NODE_RACE_CONSTRUCTION_START, aRaceId, node);
		Manager.CDCore.BroadcastCommand(CDDispatchId.SAVE_GAME);
		return true;
	}

	/// <summary>
	/// The habitat is finished: its node holds the race and joins its clusters. Ignored on a node
	/// no longer under construction.
	/// </summary>
	private void EndConstruction(Node aNode)
	{
		if (aNode == null || aNode.Data == null || aNode.Data.Type != ENode.Construction)
		{
			return;
		}

		aNode.EndConstruction();
		RefreshNode(aNode);
		Manager.CDCore.BroadcastReport(CDDispatchId.GRID_NODE_RACE_CONSTRUCTION_END, aNode);
		Manager.CDCore.BroadcastCommand(CDDispatchId.SAVE_GAME);
	}

	/// <summary>
	/// The senders give [Node] (waste bought clean), [Grid, positions] (a habitat sold) or
	/// [positions, Grid] (sent by Node.StartCleaning once the node is cleaning, which is reported).
	/// </summary>
	private void OnCleaningStart(object[] aParams)
	{
		if (aParams[0] is Node)
		{
			StartCleaning((Node)aParams[0]);
		}
		else if (aParams[0] is Grid)
		{
			Grid grid = (Grid)aParams[0];
			foreach (int pos in (HashSet<int>)aParams[1])
			{
				StartCleaning(grid.GetNode(pos.XPos(), pos.YPos()));
			}
		}
		else
		{
			Grid grid = (Grid)aParams[1];
			foreach (int pos in (HashSet<int>)aParams[0])
			{
				Node node = grid.GetNode(pos.XPos(), pos.YPos());
				if (node != null)
				{
					Manager.CDCore.BroadcastReport(CDDispatchId.GRID_NODE_CLEANING_START, node);
				}
			}
		}
	}

	/// <summary>
	/// Space waste is cleaned; a habitat is sold first, then its node cleaned. Other nodes are
	/// refused.
	/// </summary>
	private void StartCleaning(Node aNode)
	{
		if (aNode == null || aNode.Data == null)
		{
			return;
		}

		if (aNode.IsInhabited)
		{
			Manager.CDCore.BroadcastCommand(CDDispatchId.GRID_NODE_SELL, aNode);
		}
		else if (aNode.Data.Type != ENode.SpaceWaste)
		{
			Debug.LogWarning("GridManager :: nothing to clean on " + aNode);
			return;
		}

		aNode.StartCleaning();
		Manager.CDCore.BroadcastCommand(CDDispatchId.SAVE_GAME);
	}

	private void EndCleaning(Node aNode)
	{
		if (aNode == null || aNode.Data == null || aNode.Data.Type != ENode.Cleaning)
		{
			return;
		}

		aNode.EndCleaning();
		RefreshNode(aNode);
		Manager.CDCore.BroadcastReport(CDDispatchId.GRID_NODE_CLEANING_END, aNode);
		Manager.CDCore.BroadcastCommand(CDDispatchId.SAVE_GAME);
	}

	/// <summary>
	/// The habitat's race leaves the node, which the race's sell price (at its current habitat
	/// count) pays back in soft currency. The sale is reported (GRID_NODE_SELL [Grid, positions])
	/// while the node still holds the race.
	/// </summary>
	private void SellRace(Node aNode)
	{
		if (aNode == null || !aNode.IsInhabited)
		{
			return;
		}

		string raceId = aNode.Data.Race;
		Race race = Manager.Race.GetRace(raceId);
		int refund = race != null ? Mathf.FloorToInt(race.Template.SellPrice.GetValueFloat(race.Data.NodeUseCount)) : 0;

		Manager.CDCore.BroadcastReport(CDDispatchId.GRID_NODE_SELL, aNode.Grid, new HashSet<int>() { aNode.PositionId });
		aNode.SellRace();
		RefreshNode(aNode);

		if (refund > 0)
		{
			Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_ADD, new DispatchAddItemContent(Manager.Inventory.Create(TemplateConfig.GlobalConfig().SoftCurrency.Id), refund, EventReasons.ItemSold, "HabitatRace Screen", "Habitat of " + raceId + " sold"));
		}
	}

	private void GatherCluster(Cluster aCluster)
	{
		if (aCluster != null && Manager.Cluster.CanGatherCluster(aCluster))
		{
			Manager.Cluster.ProdHandler.GatherCluster(aCluster);
			Manager.CDCore.BroadcastCommand(CDDispatchId.SAVE_GAME);
		}
	}

	/// <summary>
	/// A locked district becomes for sale (milestone reward).
	/// </summary>
	private void UnlockGrid(string aGridTemplateId)
	{
		Grid grid = GetGridByTemplate(TemplateConfig.GetGrid(aGridTemplateId));
		if (grid != null && grid.State == Grid.EState.Locked)
		{
			grid.State = Grid.EState.Unlocked;
			Manager.CDCore.BroadcastReport(CDDispatchId.GRID_UNLOCK, aGridTemplateId);
		}
	}

	/// <summary>
	/// Rebuilds the neighbourhood and the clusters around a changed node.
	/// </summary>
	private void RefreshNode(Node aNode)
	{
		Manager.CDCore.BroadcastCommand(CDDispatchId.GRID_NODE_REFRESH, new HashSet<int>() { aNode.PositionId }, aNode.Grid);
	}

	private int GetFirstBoughtGridIndex()
	{
		int index = m_Grids.FindIndex(aX => aX.State == Grid.EState.Bought);
		return index != -1 || m_Grids.Count == 0 ? index : 0;
	}

	#endregion

	#region ISave

	/// <summary>
	/// A new game builds one district per grid template, in id order. Loaded districts get their
	/// neighbourhoods back, then their clusters (GRID_NODE_REFRESH_ON_LOAD).
	/// </summary>
	public void OnGameStateLoaded(ref GameState aGameState)
	{
		if (aGameState.m_GridList == null || aGameState.m_GridList.Count == 0)
		{
			aGameState.m_GridList = CreateGrids();
			m_Grids = aGameState.m_GridList;
		}
		else
		{
			m_Grids = aGameState.m_GridList;
			for (int i = 0; i < m_Grids.Count; i++)
			{
				m_Grids[i].SetNodes(m_Grids[i].GetNodes());
			}
		}

		m_CurrentGridIndex = GetFirstBoughtGridIndex();

		for (int i = 0; i < m_Grids.Count; i++)
		{
			HashSet<int> positions = new HashSet<int>();
			foreach (Node node in m_Grids[i])
			{
				positions.Add(node.PositionId);
			}
			Manager.CDCore.BroadcastCommand(CDDispatchId.GRID_NODE_REFRESH_ON_LOAD, m_Grids[i].GridIndex, positions);
		}
	}

	public void OnGameStateSaved(ref GameState aGameState)
	{
		aGameState.m_GridList = new List<Grid>(m_Grids);
	}

	private static List<Grid> CreateGrids()
	{
		List<TGrid> templates = new List<TGrid>(TemplateConfig.TemplateGrid.Values);
		templates.Sort((aX, aY) => string.CompareOrdinal(aX.Id, aY.Id));

		List<Grid> grids = new List<Grid>();
		for (int i = 0; i < templates.Count; i++)
		{
			grids.Add(new Grid(i, templates[i]));
		}
		return grids;
	}

	#endregion

	#region Cheats

	[Cheat("Grid", "Show Node Positions")]
	public static void Cheat_ToggleShowNodePos()
	{
		Manager.Grid.m_ShowNodePos = !Manager.Grid.m_ShowNodePos;
		if (Manager.Grid.OnShowNodeCheatChange != null)
		{
			Manager.Grid.OnShowNodeCheatChange();
		}
	}

	#endregion
}
