using System;
using System.Collections.Generic;

/// <summary>
/// The grid productions of clusters. Each production of a race (TRace.Productions, indexed by
/// ProductionId) runs as a GridProductionAction while the cluster is big enough and touches the
/// clusters its recipe asks for (an energy: a race of that energy; a race energy: that race).
/// Gathering a cluster empties its productions into the inventory.
/// </summary>
[Serializable]
public class ClusterProductionHandler
{
	/// <summary>
	/// Starts the productions a cluster now qualifies for and stops the ones it lost. An emptied
	/// cluster loses them all.
	/// </summary>
	public void RefreshProductions(HashSet<Cluster> aClusters)
	{
		foreach (Cluster cluster in aClusters)
		{
			if (cluster.Count == 0)
			{
				RemoveAllProductionFromCluster(cluster);
				continue;
			}

			List<GridProductionAction> actions = Manager.Cluster.GetGridProductionActions(cluster);
			List<ProductionRequirement> requirements = GetAllProductionRequirements(cluster);
			TRace race = TemplateConfig.GetRace(cluster.RaceId);

			for (int i = 0; i < requirements.Count; i++)
			{
				ProductionRequirement requirement = requirements[i];
				GridProductionAction action = actions.Find(aX => aX.ProductionId == requirement.ProductionId);
				bool isProducing = cluster.Count >= requirement.RequiredClusterSize && requirement.IsAllRequirementFulfilled();

				if (isProducing && action == null)
				{
					action = new GridProductionAction(TemplateConfig.GetGridProduction(race.Productions[requirement.ProductionId].Id), cluster, requirement.ProductionId);
					Manager.CDCore.BroadcastCommand(CDDispatchId.TIMED_ACTION_ADD, action);
					// Productions wait for their feature; a tutorial step may run one before.
					if (!Manager.FeaturesUnlock.IsFeatureUnlocked(EGameFeature.GridProduction))
					{
						action.Pause();
					}
				}
				else if (!isProducing && action != null)
				{
					Manager.CDCore.BroadcastCommand(CDDispatchId.TIMED_ACTION_REMOVE, action);
				}
				else if (action != null)
				{
					action.SetCluster(cluster);
				}
			}

			// Actions left over from productions the race no longer has.
			for (int i = 0; i < actions.Count; i++)
			{
				if (actions[i].ProductionId >= requirements.Count)
				{
					Manager.CDCore.BroadcastCommand(CDDispatchId.TIMED_ACTION_REMOVE, actions[i]);
				}
			}
		}
	}

	/// <summary>
	/// Starts the productions that waited for the GridProduction feature; the full ones keep
	/// waiting to be gathered.
	/// </summary>
	public void ResumeProductions()
	{
		foreach (BaseTimedAction action in Manager.TimedAction.FindAll(aX => aX is GridProductionAction && aX.IsPaused))
		{
			GridProductionAction production = (GridProductionAction)action;
			if (production.WaitingToBeGatheredQty < production.ProductionLimit)
			{
				production.Resume();
			}
		}
	}

	public void RemoveAllProductionFromCluster(Cluster aCluster)
	{
		List<GridProductionAction> actions = Manager.Cluster.GetGridProductionActions(aCluster);
		for (int i = 0; i < actions.Count; i++)
		{
			Manager.CDCore.BroadcastCommand(CDDispatchId.TIMED_ACTION_REMOVE, actions[i]);
		}
	}

	public bool CanGatherCluster(Cluster aCluster)
	{
		List<GridProductionAction> actions = Manager.Cluster.GetGridProductionActions(aCluster);
		for (int i = 0; i < actions.Count; i++)
		{
			if (actions[i].WaitingToBeGatheredQty > 0)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Puts everything waiting in the cluster's productions into the inventory (ITEM_ADD), gives
	/// the race as much reputation as items gathered, restarts the full productions and reports
	/// CLUSTER_GATHERED [Cluster, List of TemplateItemLot gathered].
	/// </summary>
	public void GatherCluster(Cluster aCluster)
	{
		List<TemplateItemLot> gatheredItems = new List<TemplateItemLot>();
		int gatheredCount = 0;
		List<GridProductionAction> actions = Manager.Cluster.GetGridProductionActions(aCluster);

		for (int i = 0; i < actions.Count; i++)
		{
			GridProductionAction action = actions[i];
			int quantity = action.WaitingToBeGatheredQty;
			if (quantity <= 0)
			{
				continue;
			}

			TemplateItemLot product = action.ProdRecipeConfig.Out;
			gatheredItems.Add(new TemplateItemLot(product.TemplateId, quantity));
			gatheredCount += quantity;
			Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_ADD, new DispatchAddItemContent(Manager.Inventory.Create(product.TemplateId.Id), quantity, EventReasons.BonusFeatures, "Grid Screen", "Cluster production gathered"));

			action.WaitingToBeGatheredQty = 0;
			if (action.IsPaused && Manager.FeaturesUnlock.IsFeatureUnlocked(EGameFeature.GridProduction))
			{
				action.Resume();
			}
		}

		if (gatheredCount > 0)
		{
			Manager.CDCore.BroadcastCommand(CDDispatchId.RACE_REPUTATION_CHANGE, aCluster.RaceId, gatheredCount);
		}

		Manager.CDCore.BroadcastReport(CDDispatchId.CLUSTER_GATHERED, aCluster, gatheredItems);
	}

	/// <summary>
	/// One requirement per production of the cluster's race, in the race's order.
	/// </summary>
	public List<ProductionRequirement> GetAllProductionRequirements(Cluster aCluster)
	{
		List<ProductionRequirement> requirements = new List<ProductionRequirement>();
		TRace race = TemplateConfig.GetRace(aCluster.RaceId);

		for (int i = 0; i < race.Productions.Count; i++)
		{
			TGridProduction production = TemplateConfig.GetGridProduction(race.Productions[i].Id);
			List<RecipeRequirement> recipeRequirements = new List<RecipeRequirement>();
			TRecipe recipe = production.GetRecipe();

			for (int j = 0; j < recipe.In.Count; j++)
			{
				TItem item = recipe.In[j].GetItem();
				recipeRequirements.Add(new RecipeRequirement(item, IsRequirementFulfilled(aCluster, item)));
			}

			requirements.Add(new ProductionRequirement(i, production.RequiredClusterSize, recipeRequirements));
		}

		return requirements;
	}

	/// <summary>
	/// The first production the cluster is too small for, or null when it has them all.
	/// </summary>
	public ProductionRequirement GetNextProductionRequirements(Cluster aCluster)
	{
		List<ProductionRequirement> requirements = GetAllProductionRequirements(aCluster);
		for (int i = 0; i < requirements.Count; i++)
		{
			if (aCluster.Count < requirements[i].RequiredClusterSize)
			{
				return requirements[i];
			}
		}
		return null;
	}

	public GridProductionAction GetGridProductionAction(Cluster aCluster, int aProductionId)
	{
		return Manager.Cluster.GetGridProductionActions(aCluster).Find(aX => aX.ProductionId == aProductionId);
	}

	/// <summary>
	/// The number of running productions on the grid.
	/// </summary>
	public int GetProductionCountByGrid(int aGridIndex)
	{
		return Manager.TimedAction.FindAll(aX => aX is GridProductionAction && ((GridProductionAction)aX).GetCluster != null && ((GridProductionAction)aX).GetCluster.Grid.GridIndex == aGridIndex).Count;
	}

	/// <summary>
	/// The quantity waiting to be gathered on the grid.
	/// </summary>
	public int GetGatherableCountByGrid(Grid aGrid)
	{
		int count = 0;
		List<BaseTimedAction> actions = Manager.TimedAction.FindAll(aX => aX is GridProductionAction && ((GridProductionAction)aX).GetCluster != null && ((GridProductionAction)aX).GetCluster.Grid == aGrid);
		for (int i = 0; i < actions.Count; i++)
		{
			count += ((GridProductionAction)actions[i]).WaitingToBeGatheredQty;
		}
		return count;
	}

	private static bool IsRequirementFulfilled(Cluster aCluster, TItem aItem)
	{
		if (aItem is TRaceEnergy)
		{
			return Manager.Cluster.LinkHandler.IsClusterHasNeighborRace(aCluster, ((TRaceEnergy)aItem).RaceId.Id);
		}

		if (aItem is TEnergy)
		{
			foreach (Cluster neighbor in Manager.Cluster.GetNeighborCluster(aCluster))
			{
				if (neighbor.Count > 0 && TemplateConfig.GetRace(neighbor.RaceId).Energy.Id == aItem.Id)
				{
					return true;
				}
			}
			return false;
		}

		return true;
	}
}
