/*
 * Resets a save's space map progress: it drops map-related timed actions, rebuilds the mission
 * list, returns shuttles to the default subzone with full energy, and regenerates zone and subzone
 * data. Then it replays the unlocks of every milestone before the one mapped from the old
 * objective index. It sets the current milestone and unlocks core features when the final tutorial
 * set is complete. Shuttle and milestone handling depend on a flag computed once from the
 * completed tutorials.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class SaveConverterV10 : ISaveConverter
{
	public void Convert (ref GameState aGameState)
	{
		// Removes all six timed action types whose state is rebuilt or reset below.
		aGameState.m_TimedActionList.RemoveAll (x => x is ResetSpaceMapAction);
		aGameState.m_TimedActionList.RemoveAll (x => x is DiscoverMissionAction);
		aGameState.m_TimedActionList.RemoveAll (x => x is TravelShuttleAction);
		aGameState.m_TimedActionList.RemoveAll (x => x is TimedMissionAction);
		aGameState.m_TimedActionList.RemoveAll (x => x is BatterySpawnAction);
		aGameState.m_TimedActionList.RemoveAll (x => x is MerchantDiscountAction);

		// True only when "TUTORIAL_SET_09" is absent from the completed tutorials; mission
		// filtering, shuttle preservation and the milestone guard all read this flag.
		bool isTutorialFinished = !aGameState.m_CompletedTutorials.Contains ("TUTORIAL_SET_09");

		// Missions whose id starts with "MISSION_Tutorial" are kept only when the flag is true;
		// otherwise the list ends up empty.
		List<Mission> _newMissionList = new List<Mission> ();
		// If the tutorial is not finished, find all tutorial missions
		if (isTutorialFinished && aGameState.m_MissionList != null) {
			for (int i = 0; i < aGameState.m_MissionList.Count; i++) {
				Mission _mission = aGameState.m_MissionList [i];
				if (_mission.MissionData.Id.StartsWith ("MISSION_Tutorial")) {
					_newMissionList.Add (_mission);
				}
			}
		}
		
		aGameState.m_MissionList = _newMissionList;

		Shuttle _firstShuttle = null;
		// reset all non-tutorial shuttles and put their work space to default
		foreach (BaseItem _item in aGameState.m_ItemList) {
			if (_item.Category == EItemCategory.Shuttle) {
				Shuttle _shuttle = _item as Shuttle;

				// Save the first shuttle created in the tutorial
				if (isTutorialFinished && (_shuttle.Id == "SHUTTLE_000" || _shuttle.Id == "Shuttle_Tutorial_00")) {
					_firstShuttle = _shuttle;
					continue;
				}

				_shuttle.Data.IsTravelling = false;
				_shuttle.Data.SubZoneId = SpaceMapManager.ALPHA_ID;
				_shuttle.Data.Energy = _shuttle.Data.MaxEnergy;
			}
		}

		// The subzone id is read before the zone data is replaced, because the restore step below
		// needs it.
		string _subZoneId = null;
		if(_firstShuttle != null)
		{
			_subZoneId = _firstShuttle.Data.SubZoneId;
		}

		aGameState.m_Zones = Manager.SpaceMap.GenerateZoneData();
		aGameState.m_SubZones = Manager.SpaceMap.GenerateSubZoneData();

		// Restore first shuttle already upgraded in tutorial
		if(_firstShuttle != null)
		{
			// Puts the preserved shuttle into the regenerated subzone whose key matches its saved
			// subzone id; if no key matches, no subzone gets it.
			foreach(KeyValuePair<string, DSubZone> _pair in aGameState.m_SubZones)
			{
				if(_pair.Key == _subZoneId)
				{
					_pair.Value.Shuttle = _firstShuttle;
					break;
				}
			}
		}


		List<TemplateId> _milestoneList = TemplateConfig.GlobalConfig().MilestoneList;
		// The old objective index selects an entry in ConvertMilestoneList, and that entry's
		// position in MilestoneList becomes the new index.
		TemplateId newMilestoneId = TemplateConfig.GlobalConfig().ConvertMilestoneList[aGameState.m_ObjectiveData.m_Index];
		int _index = TemplateConfig.GlobalConfig().MilestoneList.FindIndex (aX => aX.Id == newMilestoneId.Id);
		// Broadcasts the zone and subzone unlocks of every milestone before the new index, after
		// the zone data has been regenerated; for example, index 3 replays milestones 0 to 2.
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
		

		// If tutorial SpaceMap is not finish then set first milestone
		if (_index < _milestoneList.Count) {
			//Don't change milestone if we are in the tuto
			if(!isTutorialFinished || aGameState.m_ObjectiveData.m_Current.Data.Id != "MILESTONE_001")
			{
				aGameState.m_ObjectiveData.m_Index = _index;
				aGameState.m_ObjectiveData.m_Current = TemplateConfig.GetMilestone (_milestoneList [_index].Id).CreateMilestone ();
			}
		}
		// Finish last milestone and display game
		else {
			// Past the end of the list, the index becomes the list count and no milestone is
			// current.
			aGameState.m_ObjectiveData.m_Index = _milestoneList.Count;
			aGameState.m_ObjectiveData.m_Current = null;
		}

		// If tutorial is finished then unlock all game feature
		if (aGameState.m_CompletedTutorials.Contains ("TUTORIAL_SET_09")) {
			TryUnlockFeature (ref aGameState, EGameFeature.SpaceMap);
			TryUnlockFeature (ref aGameState, EGameFeature.Grid);
			TryUnlockFeature (ref aGameState, EGameFeature.CommandCenter);
			TryUnlockFeature (ref aGameState, EGameFeature.Agency);
			TryUnlockFeature (ref aGameState, EGameFeature.Hangar);
			TryUnlockFeature (ref aGameState, EGameFeature.Factory);
			TryUnlockFeature (ref aGameState, EGameFeature.Shop);
		}
	}

	private void TryUnlockFeature (ref GameState aGameState, EGameFeature aGameFeature)
	{
		if (!aGameState.m_UnlockedGameFeatures.Contains (aGameFeature)) {
			aGameState.m_UnlockedGameFeatures.Add (aGameFeature);
		}
	}
}
