/*
 * Cancels habitat work left in progress on every grid. Nodes under construction get their price
 * refunded in soft currency and their race use count decreased. Nodes being cleaned are cleared,
 * and in both cases the matching timed actions are removed and the node reset to base data.
 * Training actions for agents no longer in the item list are also removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Removes habitats from grids if they are in construction or clean mode
/// </summary>
public class SaveConverterV7 : ISaveConverter
{
	public void Convert(ref GameState a_GameStateToConvert) 
	{
		string _credits = TemplateConfig.GlobalConfig().SoftCurrency.Id;
		// The soft currency stack is the item whose id equals the configured soft currency id, and
		// refunds are added to it.
		BaseStackableItem _credit = (BaseStackableItem)a_GameStateToConvert.m_ItemList.Find(aX => aX.Id == _credits);
		List<Grid> _grids = a_GameStateToConvert.m_GridList;

		foreach (var _g in _grids)
		{
			GridManager.UpdateHabitatCount (a_GameStateToConvert);
		}

		for (int i = 0; i < _grids.Count; i++)
		{
			Grid _grid = _grids[i];

			foreach (var _n in _grid.GetNodes()) 
			{
				if (_n.Data is ConstructionNodeData) 
				{
					//Remove the habitat being built and give credit back.
					ConstructionNodeData _constructionData = (ConstructionNodeData)_n.Data;
					TRace _raceTemplate = TemplateConfig.GetRace(_constructionData.RaceToBe);
					Race _race = a_GameStateToConvert.m_RaceDict[_raceTemplate.Id];
					// The price is read at the current use count before it is decremented; for
					// example, a count of 3 refunds the price at 3 and leaves the count at 2.
					int _priceRefund = _raceTemplate.Price.GetValueFloor(_race.Data.NodeUseCount);
					_credit.Quantity += _priceRefund;
					_race.Data.NodeUseCount -= 1;

					//Stop the action linked to it
					List<BaseTimedAction> _actionsToRemove = a_GameStateToConvert.m_TimedActionList.FindAll(aX => aX is ConstructionAction && ((ConstructionAction)aX).Node.GridId == _grid.GridIndex && ((ConstructionAction)aX).Node.PositionId == _n.PositionId);

					// Removes every construction action whose node matches this grid index and
					// node position.
					for (int j = 0; j < _actionsToRemove.Count; j++)
					{
						a_GameStateToConvert.m_TimedActionList.Remove(_actionsToRemove[j]);
					}

					// Replacing the data returns the node to an empty base state.
					_n.Data = new BaseNodeData();
				} 
				//Remove the habitat being cleared.
				else if(_n.Data is CleaningNodeData) 
				{
					CleaningNodeData _cleaningData = (CleaningNodeData)_n.Data;

					//Stop the action linked to it
					List<BaseTimedAction> _actionsToRemove = a_GameStateToConvert.m_TimedActionList.FindAll(aX => aX is CleaningAction && ((CleaningAction)aX).Node.GridId == _grid.GridIndex && ((CleaningAction)aX).Node.PositionId == _n.PositionId);

					// Removes every cleaning action at this grid index and node position.
					for (int j = 0; j < _actionsToRemove.Count; j++)
					{
						a_GameStateToConvert.m_TimedActionList.Remove(_actionsToRemove[j]);
					}
					_n.Data = new BaseNodeData();
				}
			}
		}

		//Remove eventual training timedAction from deleted agents
		List<BaseTimedAction> _trainingTimedActions = a_GameStateToConvert.m_TimedActionList.FindAll(aX => aX is TrainingAction);
		// Collects the unique ids of the agents still present, so training actions pointing at any
		// other agent id are dropped.
		List<string> agentList = a_GameStateToConvert.m_ItemList.FindAll(aX => aX is Agent).Select(aY => aY.UniqueId).ToList<string>();

		for (int i = _trainingTimedActions.Count - 1; i >= 0; i--)
		{
			if (!agentList.Contains(((TrainingAction)_trainingTimedActions[i]).AgentId))
			{
				a_GameStateToConvert.m_TimedActionList.Remove(_trainingTimedActions[i]);
			}
		}

	}
}
