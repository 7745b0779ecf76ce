/*
 * Applies only to saves whose objective index has reached the end of the milestone list. It clears
 * map-related timed actions and all missions, resets every shuttle, and unlocks the full set of
 * features. It then regenerates zone data and replays milestone unlocks up to the last convert
 * milestone. Finally it starts battery spawning in each unlocked zone and makes that milestone
 * current.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class SaveConverterV11 : ISaveConverter
{
	public void Convert (ref GameState aGameState)
	{
		//Return if even the SpaceMap have not been finished
		if (aGameState.m_ObjectiveData.m_Index < TemplateConfig.GlobalConfig().MilestoneList.Count)
		{
			return;
		}

		aGameState.m_TimedActionList.RemoveAll (x => x is ResetSpaceMapAction);
		aGameState.m_TimedActionList.RemoveAll (x => x is DiscoverMissionAction);
		aGameState.m_TimedActionList.RemoveAll (x => x is TravelShuttleAction);
		aGameState.m_TimedActionList.RemoveAll (x => x is TimedMissionAction);
		aGameState.m_TimedActionList.RemoveAll (x => x is BatterySpawnAction);
		aGameState.m_TimedActionList.RemoveAll (x => x is MerchantDiscountAction);

		// Reset every Mission
		aGameState.m_MissionList = new List<Mission> ();

		// reset all shuttles and put their work space to default
		foreach (BaseItem _item in aGameState.m_ItemList) {
			if (_item.Category == EItemCategory.Shuttle) {
				Shuttle _shuttle = _item as Shuttle;
				_shuttle.Data.IsTravelling = false;
				_shuttle.Data.SubZoneId = SpaceMapManager.ALPHA_ID;
				_shuttle.Data.Energy = _shuttle.Data.MaxEnergy;
			}
		}

		// TryUnlockFeature skips features already present, so repeating a feature adds no
		// duplicate entry.
		TryUnlockFeature (ref aGameState, EGameFeature.GridProduction);
		TryUnlockFeature (ref aGameState, EGameFeature.BackButton);
		TryUnlockFeature (ref aGameState, EGameFeature.Notifications);
		TryUnlockFeature (ref aGameState, EGameFeature.MainMenu);
		TryUnlockFeature (ref aGameState, EGameFeature.SpaceMapReset);

		TryUnlockFeature (ref aGameState, EGameFeature.SpaceMap);
		TryUnlockFeature (ref aGameState, EGameFeature.Grid);
		TryUnlockFeature (ref aGameState, EGameFeature.CommandCenter);
		TryUnlockFeature (ref aGameState, EGameFeature.Agency);
		TryUnlockFeature (ref aGameState, EGameFeature.Hangar);
		TryUnlockFeature (ref aGameState, EGameFeature.Factory);
		TryUnlockFeature (ref aGameState, EGameFeature.Shop);

		aGameState.m_Zones = Manager.SpaceMap.GenerateZoneData();
		aGameState.m_SubZones = Manager.SpaceMap.GenerateSubZoneData();

		List<TemplateId> _milestoneList = TemplateConfig.GlobalConfig().MilestoneList;
		// Every qualifying save is moved back to the last entry of ConvertMilestoneList, whatever
		// its old index.
		TemplateId newMilestoneId = TemplateConfig.GlobalConfig().ConvertMilestoneList[TemplateConfig.GlobalConfig().ConvertMilestoneList.Count - 1];
		int _index = TemplateConfig.GlobalConfig().MilestoneList.FindIndex (aX => aX.Id == newMilestoneId.Id);
		// Replays the unlocks of each milestone that comes before that entry in MilestoneList.
		for (int _j = 0; _j < _index; _j++) {
			TMilestone _milestone = TemplateConfig.GetMilestone (_milestoneList [_j].Id);

			for (int i = 0; i < _milestone.UnlockList.Count; i++) {
				switch (_milestone.UnlockList [i].Type) {
				case EMilestoneUnlock.Zone:
					Manager.CDCore.BroadcastCommand (CDDispatchId.SPACEMAP_UNLOCK_ZONE, _milestone.UnlockList [i].Template.Id);
					break;
				case EMilestoneUnlock.SubZone:
					Manager.CDCore.BroadcastCommand (CDDispatchId.SPACEMAP_UNLOCK_SUBZONE, _milestone.UnlockList [i].Template.Id);
					break;
				}
			}
		}
			
		// Runs after regeneration and the unlock broadcasts, and adds one battery spawn action for
		// each zone not locked at that point.
		foreach (DZone _zone in aGameState.m_Zones.Values)
		{
			if (!_zone.IsLocked)
			{
				aGameState.m_TimedActionList.Add(BatterySpawnAction.CreateSpawnActionForZone(_zone));
			}
		}

		// Moves the objective from past the end back onto the milestone at the found index.
		aGameState.m_ObjectiveData.m_Index = _index;
		aGameState.m_ObjectiveData.m_Current = TemplateConfig.GetMilestone (_milestoneList [_index].Id).CreateMilestone ();


	}

	private void TryUnlockFeature (ref GameState aGameState, EGameFeature aGameFeature)
	{
		if (!aGameState.m_UnlockedGameFeatures.Contains (aGameFeature)) {
			aGameState.m_UnlockedGameFeatures.Add (aGameFeature);
		}
	}
}
