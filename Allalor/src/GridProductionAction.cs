using System;
using Newtonsoft.Json;

/// <summary>
/// One grid production of a cluster of habitats: every run adds the recipe's product to the
/// quantity waiting to be gathered and reports GRID_PRODUCTION_COMPLETE [Cluster, action]. Full
/// (ProductionLimit per habitat of the cluster), it pauses until the cluster is gathered. The
/// cluster is saved by grid and position and found again once clusters are rebuilt on load.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class GridProductionAction : BaseTimedAction
{
	[JsonProperty("grid")]
	private int m_GridIndex;

	[JsonProperty("pos")]
	private int m_PositionId;

	[JsonProperty("production")]
	private int m_ProductionId;

	[JsonProperty("waiting")]
	private int m_WaitingToBeGatheredQty;

	private Cluster m_Cluster;

	public GridProductionAction()
	{
	}

	public GridProductionAction(TGridProduction aProduction, Cluster aCluster, int aProductionId) : base(aProduction)
	{
		m_ProductionId = aProductionId;
		SetCluster(aCluster);
	}

	public override bool IsRepeating
	{
		get { return true; }
	}

	public Cluster GetCluster
	{
		get
		{
			if (m_Cluster == null)
			{
				Grid grid = Manager.Grid.GetGridByIndex(m_GridIndex);
				Cluster cluster = grid != null ? Manager.Cluster.GetClusterAtPos(grid, m_PositionId) : null;
				if (cluster != null)
				{
					m_Cluster = cluster;
				}
			}
			return m_Cluster;
		}
	}

	/// <summary>
	/// The index of this production in the race's Productions list.
	/// </summary>
	public int ProductionId
	{
		get { return m_ProductionId; }
	}

	public TGridProduction GridProdTemplate
	{
		get { return (TGridProduction)TimedActionTemplate; }
	}

	public TRecipe ProdRecipeConfig
	{
		get { return GridProdTemplate.GetRecipe(); }
	}

	/// <summary>
	/// The most that can wait: the template's limit per habitat of the cluster.
	/// </summary>
	public int ProductionLimit
	{
		get
		{
			Cluster cluster = GetCluster;
			return GridProdTemplate.ProductionLimit * Math.Max(1, cluster != null ? cluster.Count : 1);
		}
	}

	public int WaitingToBeGatheredQty
	{
		get { return m_WaitingToBeGatheredQty; }
		set { m_WaitingToBeGatheredQty = value; }
	}

	/// <summary>
	/// Follows the cluster; the saved position is its leader.
	/// </summary>
	public void SetCluster(Cluster aCluster)
	{
		m_Cluster = aCluster;
		m_GridIndex = aCluster.Grid.GridIndex;
		m_PositionId = aCluster.LeaderNodeId;
	}

	public override void OnComplete()
	{
		int limit = ProductionLimit;
		m_WaitingToBeGatheredQty = Math.Min(limit, m_WaitingToBeGatheredQty + (int)ProdRecipeConfig.Out.Quantity);
		if (m_WaitingToBeGatheredQty >= limit)
		{
			Pause();
		}

		Manager.CDCore.BroadcastReport(CDDispatchId.GRID_PRODUCTION_COMPLETE, GetCluster, this);
	}
}
