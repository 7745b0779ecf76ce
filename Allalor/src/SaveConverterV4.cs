using System;
using System.Collections.Generic;

/// <summary>
/// Convertor to Reroll agent power level
/// </summary>
public class SaveConverterV4 : ISaveConverter
{
	public void Convert(ref GameState a_GameStateToConvert) 
	{
		// Power is rerolled and duplicates are removed before the current tutorial sequence is
		// restarted.
		RerollPowerLevel (ref a_GameStateToConvert);
		RemoveTimedActionDupes (ref a_GameStateToConvert);
		Manager.Tutorial.RestartCurrentTutorialSequence (ref a_GameStateToConvert);
	}


	/// <summary>
	/// Reroll Power level
	/// </summary>
	/// <param name="a_GameStateToConvert">Game State</param>
	private void RerollPowerLevel(ref GameState a_GameStateToConvert)
	{
		foreach (BaseItem _item in a_GameStateToConvert.m_ItemList) {
			if (_item is Agent) {
				Agent _agent = (Agent)_item;
				// Power is read once, so every range check below uses the value from before any
				// reroll.
				float _power = _agent.GetData<DAgent> ().GetBaseStatValue (ECharacteristic.Power);
				TAgentTier _tAgentTier = TemplateConfig.GetAgentTier(_agent.GetData<DAgent>().Rarity);
				// A reroll happens once when no weighted range contains the power.
				bool _inRange = false;
				for (int i = 0; i < _tAgentTier.WeightedPowersList.Count; i++)
				{
					WeightedPowerRange _weightedRange = _tAgentTier.WeightedPowersList[i];
					// Power is truncated to an int before the check, so 12.9 is checked as 12.
					if (_weightedRange.Value.IsValueInRange ((int)_power)) {
						_inRange = true;
					}
				}
				if (!_inRange) {
					_agent.RollPowerLevel (_agent.GetData<DAgent> (), _tAgentTier, true);
				}
			}
		}
	}

	/// <summary>
	/// Removes timed action duplicates
	/// </summary>
	/// <param name="a_GameStateToConvert">Game State</param>
	private void RemoveTimedActionDupes(ref GameState a_GameStateToConvert)
	{
		List<BaseTimedAction> _tNewActionList = new List<BaseTimedAction>();

		// Walking from the end keeps the last copy of each duplicate and reverses the order. For
		// example, [A, B, A'] becomes [A', B].
		for(int i = a_GameStateToConvert.m_TimedActionList.Count - 1; i >= 0 ; --i)
		{
			bool _alreadyExist = false;
			BaseTimedAction _baseTimedAction = a_GameStateToConvert.m_TimedActionList[i];
			for (int j = 0; j <  _tNewActionList.Count; j++) {
				// Types are compared first because IsSameAction casts the second action to the
				// first action's type.
				if(!IsSameTypeAction(_baseTimedAction, _tNewActionList[j]))
				{
					continue;
				}
				if(IsSameAction(_baseTimedAction, _tNewActionList[j]))
				{
					_alreadyExist = true;
					break;
				}
			} 
			if (!_alreadyExist) {
				_tNewActionList.Add (_baseTimedAction);
			}
		}
		a_GameStateToConvert.m_TimedActionList = new List<BaseTimedAction>(_tNewActionList);
	}

	/// <summary>
	/// Determines if is same type action the specified aActionA aActionB.
	/// </summary>
	/// <returns><c>true</c> if is same type action the specified aActionA aActionB; otherwise, <c>false</c>.</returns>
	/// <param name="aActionA">Action to check.</param>
	/// <param name="aActionB">Action to check.</param>
	private bool IsSameTypeAction (BaseTimedAction aActionA, BaseTimedAction aActionB)
	{
		// This compares exact runtime types, so a subclass and its base never count as the same
		// type.
		return aActionA.GetType() == aActionB.GetType();
	}

	/// <summary>
	/// Determines if is same action the specified aActionA aActionB.
	/// </summary>
	/// <returns><c>true</c> if is same action the specified aActionA aActionB; otherwise, <c>false</c>.</returns>
	/// <param name="aActionA">Action to check.</param>
	/// <param name="aActionB">Action to check.</param>
	private bool IsSameAction (BaseTimedAction aActionA, BaseTimedAction aActionB)
	{
		//Same time info
		if (aActionA.EndDateTime != aActionB.EndDateTime ||
			aActionA.StartDateTime != aActionB.StartDateTime ||
			aActionA.TimeSpanCompletion != aActionB.TimeSpanCompletion) {
			// Actions with differing start, end or completion times are never treated as
			// duplicates.
			return false;
		}

		if (aActionA is BaseProductionAction) {
			BaseProductionAction _productionAction = (aActionA as BaseProductionAction);
			BaseProductionAction _itActionList = (aActionB as BaseProductionAction);
			// Both the template and the production type must match.
			return _productionAction.ProdTemplate.TemplateId.Id == _itActionList.ProdTemplate.TemplateId.Id &&
			_productionAction.ProductionActionType == _itActionList.ProductionActionType; 
		} else if(aActionA is CleaningAction) {
			CleaningAction _cleaningAction = (aActionA as CleaningAction);
			CleaningAction _itActionList = (aActionB as CleaningAction);
			return _cleaningAction.Node == _itActionList.Node;
		}else if(aActionA is ConstructionAction) {
			ConstructionAction _constructAction = (aActionA as ConstructionAction);
			ConstructionAction _itActionList = (aActionB as ConstructionAction);
			return _constructAction.Node == _itActionList.Node;
		}else if(aActionA is DiscoverMissionAction) {
			DiscoverMissionAction _discoverMissionAction = (aActionA as DiscoverMissionAction);
			DiscoverMissionAction _itActionList = (aActionB as DiscoverMissionAction);
			return _discoverMissionAction.SubZoneId == _itActionList.SubZoneId;
		}else if(aActionA is RegenEnergyAction) {
			RegenEnergyAction _regenEnergyAction = (aActionA as RegenEnergyAction);
			RegenEnergyAction _itActionList = (aActionB as RegenEnergyAction);
			return _regenEnergyAction.ShuttleId == _itActionList.ShuttleId;
		}else if(aActionA is TimedMissionAction) {
			TimedMissionAction _timedMissionAction = (aActionA as TimedMissionAction);
			TimedMissionAction _itActionList = (aActionB as TimedMissionAction);
			return _timedMissionAction.MissionUniqueId == _itActionList.MissionUniqueId;
		}else if(aActionA is TrainingAction) {
			TrainingAction _trainingAction = (aActionA as TrainingAction);
			TrainingAction _itActionList = (aActionB as TrainingAction);
			// Both the agent and the skill must match.
			return _trainingAction.AgentId == _itActionList.AgentId &&
			_trainingAction.SkillId == _itActionList.SkillId;
		}else if(aActionA is TravelShuttleAction) {
			TravelShuttleAction _regenEnergyAction = (aActionA as TravelShuttleAction);
			TravelShuttleAction _itActionList = (aActionB as TravelShuttleAction);
			return _regenEnergyAction.ShuttleId == _itActionList.ShuttleId;
		}else{
			// Any other type with identical timing counts as a duplicate, so only one copy
			// survives.
			return true;
		}
	}

}
