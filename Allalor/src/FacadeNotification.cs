/*
 * Turns game events into in-game notifications. The component registers with Manager.CDCore as
 * both a command listener and a report listener. OnCommand and OnReport read the event's
 * parameters, and the Configured Events methods look up the races they name. The public builders
 * then load a template through TemplateConfig, attach icon, text or energy parts, and can set a
 * destination screen with a redirect flag. Each finished NotificationData goes back out through
 * CDCore as a NOTIFICATION_ADD command, so this class produces notifications and never displays
 * them.
 */
using System;
using UnityEngine;

/// <summary>
/// Handles the logic to redirect local notification presses.
/// </summary>
public class FacadeNotification : MonoBehaviour, ICDCommandListener, ICDReportListener
{
	/// <summary>
	/// Registers under both listener interfaces. The casts pick the matching Register overload, and
	/// each registration has its own Unregister call in OnDestroy.
	/// </summary>
	public virtual void Start()
	{
		Manager.CDCore.Register((ICDCommandListener)this);
		Manager.CDCore.Register((ICDReportListener)this);
	}

	private void OnDestroy()
	{
		// CDCore may already be null while the scene shuts down, so the null check keeps teardown
		// from throwing.
		if (Manager.CDCore != null)
		{
			Manager.CDCore.Unregister((ICDCommandListener)this);
			Manager.CDCore.Unregister((ICDReportListener)this);
		}
	}

	#region Notification event handlers
	/// <summary>
	/// Every builder ends here. The notification is sent as a command on the same bus this
	/// component listens to, so whatever consumes NOTIFICATION_ADD adds it to the display.
	/// </summary>
	private void DispatchNotification(NotificationData aData)
	{
		Manager.CDCore.BroadcastCommand(CDDispatchId.NOTIFICATION_ADD, aData);
	}

	/// <summary>
	/// Looks up the notification template by id and wraps it. Builders read TitleLocId and
	/// DescLocId from the result, so the template must be created before any text part that uses
	/// them.
	/// </summary>
	private NotificationData CreateData(string aTemplateId)
	{
		TNotification tNotif = TemplateConfig.GetNotification(aTemplateId);
		return new NotificationData(tNotif);
	}

	#region ICDCommandListener

	/// <summary>
	/// Command parameters are read by position, and the positions differ per id. Ids not listed
	/// here are ignored.
	/// </summary>
	public void OnCommand(CDDispatch aDispatch)
    {
        switch(aDispatch.m_DispatchID)
		{
        // Params[0] and Params[1] are the two race ids and Params[2] is the tension state, which
        // is passed on unconverted as an object.
        case CDDispatchId.UPDATE_RACE_TENSION_STATE:
			Conflict(aDispatch.m_Params[2], (string)aDispatch.m_Params[0], (string)aDispatch.m_Params[1]);
			break;
        // For this command the race id sits at Params[1], not Params[0].
        case CDDispatchId.GRID_RACE_DESTROY_RACE:
			HabitatDestroyed((string)aDispatch.m_Params[1]);
			break;
        case CDDispatchId.RACE_REPUTATION_CHANGE:
			Reputation((string)aDispatch.m_Params[0]);
			break;
        case CDDispatchId.RACE_REPUTATION_CLAIM:
			ClaimReputationReward((string)aDispatch.m_Params[0]);
			break;
        }
    }

	#endregion

	#region ICDReportListener

	/// <summary>
	/// The outer switch handles the two shuttle energy reports. Every other id falls into the inner
	/// switch. The result matches a single flat switch: three more ids are handled and the rest are
	/// ignored.
	/// </summary>
	public void OnReport(CDDispatch aDispatch)
    {
		CDDispatchId id = aDispatch.m_DispatchID;
		switch(id)
		{
		case CDDispatchId.SHUTTLE_ENERGY_WARNING:
			ShuttleEnergyWarning((Shuttle)aDispatch.m_Params[0]);
			break;
		case CDDispatchId.SHUTTLE_ENERGY_CRITICAL:
			ShuttleEnergyCritical((Shuttle)aDispatch.m_Params[0]);
			break;
		default:
			switch(id)
			{
			case CDDispatchId.TIMED_ACTION_COMPLETE:
				OnTimedActionCompleted((BaseTimedAction)aDispatch.m_Params[0]);
				break;
			case CDDispatchId.MISSION_ADD:
				Mission((Mission)aDispatch.m_Params[0]);
				break;
			case CDDispatchId.RACE_TENSION_CHANGE:
				ConflictHaveChange();
				break;
			}
			break;
		}		
    }

	#endregion

	/// <summary>
	/// The type checks run in this order and the first match wins. Timed actions of any other type
	/// produce no notification.
	/// </summary>
	private void OnTimedActionCompleted(BaseTimedAction aTimedAction)
	{
		if(aTimedAction == null)
		{
			Debug.LogWarning("FacadeNotification :: OnTimedActionCompleted :: Missing timed action parameter!");
			return;
		}

		if(aTimedAction is BaseProductionAction)
		{
			ItemCompleteBasedOnTimedAction((BaseProductionAction)aTimedAction);
		}
		else if(aTimedAction is TravelShuttleAction)
		{
			CrewArrived(((TravelShuttleAction)aTimedAction).Shuttle);
		}
		else if(aTimedAction is TrainingAction)
		{
			TrainingAction ta = (TrainingAction)aTimedAction;
			TrainingComplete(ta.Agent, ta.SkillId);
		}
	}

	/// <summary>
	/// The recipe's output item is passed on. Factory output gives an item notification and Hangar
	/// output gives a construction notification. Any other production type is ignored.
	/// </summary>
	private void ItemCompleteBasedOnTimedAction(BaseProductionAction aAction)
	{
		switch(aAction.ProdTemplate.ProductionType)
		{
		case EProductionType.Factory:
			ItemComplete(aAction.ProdRecipeConfig.GetTItemOut());
			break;
		case EProductionType.Hangar:
			ConstructionComplete(aAction.ProdRecipeConfig.GetTItemOut());
			break;
		}
	}	
	#endregion

	#region Configured Events

	/// <summary>
	/// Each parameter is checked in turn, and the first missing one logs a warning and stops. The
	/// race ids are not checked against Manager.Race. If a lookup returns null, the builder logs
	/// its own warning and sends nothing.
	/// </summary>
	public void Conflict(object aTension, string aRace01, string aRace02)
	{
		if (string.IsNullOrEmpty(aRace01))
		{
			Debug.LogWarning("FacadeNotification :: Conflict :: Missing race 01 parameter!");
			return;
		}

		if (string.IsNullOrEmpty(aRace02))
		{
			Debug.LogWarning("FacadeNotification :: Conflict :: Missing race 02 parameter!");
			return;
		}

		if(aTension == null)
		{
			Debug.LogWarning("FacadeNotification :: Conflict :: Missing ETension parameter!");
			return;
		}

		Race race1 = Manager.Race.GetRace(aRace01);
		Race race2 = Manager.Race.GetRace(aRace02);
		// The object must unbox to ETensionState, or the cast throws. Only Warning and Danger
		// produce a notification. Any other state is silently ignored.
		switch((ETensionState)aTension)
		{
			case ETensionState.Warning:
				NewConflict(race1, race2);
				break;
			case ETensionState.Danger:
				CriticalConflict(race1, race2);
				break;
		}
	}

	public void Mission(Mission aMission)
	{
		if(aMission == null)
		{
			Debug.LogWarning("FacadeNotification :: Mission Story :: Missing Mission parameter!");
			return;
		}

		// Only epic missions that are not yet completed get a story notification. Any other added
		// mission is ignored.
		if(aMission.MissionData.Epic && !aMission.MissionData.Completed)
		{
			NewStoryMission(aMission);
		}
	}

	/// <summary>
	/// Overload taking an id string: it resolves the id to a Race and calls the Race overload,
	/// which does the null check on the result.
	/// </summary>
	public void HabitatDestroyed(string aRaceId)
	{
		if (string.IsNullOrEmpty(aRaceId))
		{
			Debug.LogWarning("FacadeNotification :: HabitatDestroyed :: Missing race parameter!");
			return;
		}

		Race race = Manager.Race.GetRace(aRaceId);
		HabitatDestroyed(race);
	}

	/// <summary>
	/// Same pattern: resolves the race id and calls the Race overload, which handles a failed
	/// lookup.
	/// </summary>
	public void Reputation(string aRaceId)
	{
		if (string.IsNullOrEmpty(aRaceId))
		{
			Debug.LogWarning("FacadeNotification :: Reputation :: Missing race idenfitier parameter!");
			return;
		}

		Race race = Manager.Race.GetRace(aRaceId);
		Reputation(race);
	}

	/// <summary>
	/// Resolves the id and calls the Race overload. Its warning text says RewardReady, the same as
	/// the Race overload's.
	/// </summary>
	public void ClaimReputationReward(string aRaceId)
	{
		if (string.IsNullOrEmpty(aRaceId))
		{
			Debug.LogWarning("FacadeNotification :: RewardReady :: Missing race idenfitier parameter!");
			return;
		}

		Race race = Manager.Race.GetRace(aRaceId);
		ClaimReputationReward(race);
	}
	#endregion

	#region Public API

	/// <summary>
	/// Keys passed to CreateData, which looks each one up through TemplateConfig.GetNotification,
	/// so each value must match a configured notification template id.
	/// </summary>
	public static string TEMPLATE_ID_HABITAT_UNLOCKED	= "NOTIFICATION_HABITAT_UNLOCKED";
	public static string TEMPLATE_ID_HABITAT_DESTROYED	= "NOTIFICATION_HABITAT_DESTROYED";
	public static string TEMPLATE_ID_NEW_CONFLICT		= "NOTIFICATION_NEW_CONFLICT";
	public static string TEMPLATE_ID_CRITICAL_CONFLICT	= "NOTIFICATION_CRITICAL_CONFLICT";
	public static string TEMPLATE_ID_CONFLICT_CHANGE    = "NOTIFICATION_CONFLICTS_HAVE_CHANGE";
	public static string TEMPLATE_ID_ITEM_COMPLETE		= "NOTIFICATION_ITEM_COMPLETE";
	public static string TEMPLATE_ID_STORY_MISSION		= "NOTIFICATION_NEW_STORY_MISSION";
	public static string TEMPLATE_ID_CREW_READY  		= "NOTIFICATION_CREW_READY";
	public static string TEMPLATE_ID_CREW_ARRIVED  		= "NOTIFICATION_CREW_ARRIVED";
	public static string TEMPLATE_ID_CONSTRUCTION_COMPLETE = "NOTIFICATION_CONSTRUCTION_COMPLETE";
	public static string TEMPLATE_ID_SHUTTLE_ENERGY_WARNING = "NOTIFICATION_SHUTTLE_ENERGY_WARNING";
	public static string TEMPLATE_ID_SHUTTLE_ENERGY_CRITICAL = "NOTIFICATION_SHUTTLE_ENERGY_CRITICAL";
	public static string TEMPLATE_ID_TRAINING_COMPLETE     = "NOTIFICATION_TRAINING_COMPLETE";
	public static string TEMPLATE_ID_SCAN_COMPLETED     = "NOTIFICATION_SCAN_COMPLETED";
	public static string TEMPLATE_ID_REPUTATION_CHANGE	= "NOTIFICATION_REPUTATION";
	public static string TEMPLATE_ID_CLAIM_REPUTATION	= "NOTIFICATION_REWARD_READY";

	public void HabitatUnlocked(Race aRace)
	{
		if (aRace != null)
		{
			NotificationData data = CreateData(TEMPLATE_ID_HABITAT_UNLOCKED);
			NotifTypeRace notifIcons = new NotifTypeRace(aRace);
			// Text goes into the Content section. It uses the template's description key with the
			// race name as its argument, so DescLocId must exist on data before this line.
			NotifTypeText notifText = new NotifTypeText(NotifTypeText.EPanelSection.Content, ELocSections.general, data.DescLocId, ELocSections.content, aRace.Data.Name);

			data.AddNotifType(notifIcons);
			data.AddNotifType(notifText);
			DispatchNotification(data);
		}
		else
		{
			Debug.LogWarning("FacadeNotification :: HabitatUnlocked :: Race instance is unassigned!");
		}
	}

	public void HabitatDestroyed(Race aRace)
	{
		if (aRace != null)
		{
			// Shows only the race icon. No destination is set and RedirectUserOnClick is not
			// assigned here.
			NotificationData data = CreateData(TEMPLATE_ID_HABITAT_DESTROYED);
			NotifTypeRace notifIcons = new NotifTypeRace(aRace);

			data.AddNotifType(notifIcons);
			DispatchNotification(data);
		}
		else
		{
			Debug.LogWarning("FacadeNotification :: HabitatDestroyed :: Race instance is unassigned!");
		}
	}

	/// <summary>
	/// Both races are needed because NotifTypeConflict shows the pair. If either is null, only a
	/// warning is logged.
	/// </summary>
	public void NewConflict(Race aRace01, Race aRace02)
	{
		if (aRace01 != null && aRace02 != null)
		{
			NotificationData data = CreateData(TEMPLATE_ID_NEW_CONFLICT);
			NotifTypeConflict notifIcons = new NotifTypeConflict(aRace01, aRace02);

			data.AddNotifType(notifIcons);
			DispatchNotification(data);
		}
		else
		{
			Debug.LogWarning("FacadeNotification :: NewConflict :: Race instance is unassigned!");
		}
	}

	public void CriticalConflict(Race aRace01, Race aRace02)
	{
		if (aRace01 != null && aRace02 != null)
		{
			NotificationData data = CreateData(TEMPLATE_ID_CRITICAL_CONFLICT);
			NotifTypeConflict notifIcons = new NotifTypeConflict(aRace01, aRace02);

			data.AddNotifType(notifIcons);
			DispatchNotification(data);
		}
		else
		{
			Debug.LogWarning("FacadeNotification :: CriticalConflict :: Race instance is unassigned!");
		}
	}
	
	/// <summary>
	/// Takes no parameters and attaches no parts. The notification carries only what its template
	/// defines.
	/// </summary>
	public void ConflictHaveChange()
	{
		NotificationData data = CreateData(TEMPLATE_ID_CONFLICT_CHANGE);
		DispatchNotification(data);
	}

	public void ItemComplete(TItem aItem)
	{
		if (aItem != null)
		{
		    NotificationData data = CreateData(TEMPLATE_ID_ITEM_COMPLETE);
		    NotifTypeItemIcon notifIcons = new NotifTypeItemIcon(aItem);

		    data.AddNotifType(notifIcons);
			// The destination screen receives a one-element array holding the item's template id.
			// RedirectUserOnClick tells the notification to open that screen when pressed.
			data.DestinationScreenParams = new object[]{aItem.TemplateId.Id};
		    data.RedirectUserOnClick = true;
		    DispatchNotification(data);
		}
		else
		{
			Debug.LogWarning("FacadeNotification :: ItemComplete :: item instance is unassigned!");
		}
	}

	public void NewStoryMission(Mission aMission)
	{
        if (aMission != null)
        {
            NotificationData data = CreateData(TEMPLATE_ID_STORY_MISSION);
            // The mission name fills the template's description text. RedirectUserOnClick is set
            // but DestinationScreenParams is not, so the redirect has no parameters.
            NotifTypeText notifText = new NotifTypeText(NotifTypeText.EPanelSection.Content, ELocSections.general, data.DescLocId, ELocSections.content, aMission.MissionData.Name);

			data.AddNotifType(notifText);
			data.RedirectUserOnClick = true;
			DispatchNotification(data);
        }
        else
        {
            Debug.LogWarning("FacadeNotification :: NewStoryMission :: Mission instance is unassigned!");
        }
    }

	public void CrewArrived(Shuttle aShuttle)
	{
		if (aShuttle != null)
		{
			NotificationData data = CreateData(TEMPLATE_ID_CREW_ARRIVED);
			NotifTypeShuttleIcon notifIcons = new NotifTypeShuttleIcon(aShuttle);
			// The shuttle's SubZoneId must resolve in SpaceMap. subZone.Name is read without a
			// null check, so a failed lookup throws here instead of logging a warning.
			DSubZone subZone = Manager.SpaceMap.GetSubZone(aShuttle.Data.SubZoneId);
			NotifTypeText notifText = new NotifTypeText(NotifTypeText.EPanelSection.Content, ELocSections.general, data.DescLocId, ELocSections.content, subZone.Name);

			data.AddNotifType(notifIcons);
			data.AddNotifType(notifText);
		    data.DestinationScreenParams = new object[]{aShuttle.Data.TemplateId.Id};
		    data.RedirectUserOnClick = true;
		    DispatchNotification(data);
		}
		else
		{
			Debug.LogWarning("FacadeNotification :: CrewArrived :: Shuttle instance is unassigned!");
		}
	}

	public void ConstructionComplete(TItem aShuttleItem)
	{
		if (aShuttleItem != null)
		{
			NotificationData data = CreateData(TEMPLATE_ID_CONSTRUCTION_COMPLETE);
			// Built from a TItem, not a live Shuttle, because it is called with a hangar recipe's
			// output item.
			NotifTypeShuttleIcon notifIcons = new NotifTypeShuttleIcon(aShuttleItem);

			data.AddNotifType(notifIcons);
			DispatchNotification(data);
		}
		else 
		{
			Debug.LogWarning("FacadeNotification :: ConstructionComplete :: Shuttle item instance is unassigned!");
		}
	}

	/// <summary>
	/// Warning and critical produce the same parts: the shuttle icon, an energy part and a redirect
	/// to the shuttle's template id. They differ only in the template that is loaded.
	/// </summary>
	public void ShuttleEnergyWarning(Shuttle aShuttle)
	{
		if (aShuttle != null)
		{
			NotificationData data = CreateData(TEMPLATE_ID_SHUTTLE_ENERGY_WARNING);
			NotifTypeShuttleIcon notifIcon = new NotifTypeShuttleIcon(aShuttle);
			NotifTypeShuttleEnergy notifInfo = new NotifTypeShuttleEnergy(aShuttle);

			data.AddNotifType(notifIcon);
			data.AddNotifType(notifInfo);
		    data.DestinationScreenParams = new object[]{aShuttle.Data.TemplateId.Id};
		    data.RedirectUserOnClick = true;
		    DispatchNotification(data);
		}
		else 
		{
			Debug.LogWarning("FacadeNotification :: ShuttleDamaged :: Shuttle instance is unassigned!");
		}
	}

	public void ShuttleEnergyCritical(Shuttle aShuttle)
	{
		if (aShuttle != null)
		{
			NotificationData data = CreateData(TEMPLATE_ID_SHUTTLE_ENERGY_CRITICAL);
			NotifTypeShuttleIcon notifIcon = new NotifTypeShuttleIcon(aShuttle);
			NotifTypeShuttleEnergy notifInfo = new NotifTypeShuttleEnergy(aShuttle);

			data.AddNotifType(notifIcon);
			data.AddNotifType(notifInfo);
		    data.DestinationScreenParams = new object[]{aShuttle.Data.TemplateId.Id};
		    data.RedirectUserOnClick = true;
		    DispatchNotification(data);
		}
		else 
		{
			Debug.LogWarning("FacadeNotification :: ShuttleCritical :: Shuttle instance is unassigned!");
		}
	}

	public void TrainingComplete(Agent aAgent, string aSkillId)
	{
		if (aAgent != null)
		{
			NotificationData data = CreateData(TEMPLATE_ID_TRAINING_COMPLETE);
			NotifTypeAgentPortrait agentIcon = new NotifTypeAgentPortrait(aAgent);
			// aSkillId is not checked. It is passed straight to GetSkill, so whatever that call
			// returns for an unknown id goes into NotifTypeSkillIcon.
			NotifTypeSkillIcon skillIcon = new NotifTypeSkillIcon(aAgent.GetSkill(aSkillId, false));

			data.AddNotifType(agentIcon);
			data.AddNotifType(skillIcon);
			// Unlike the other builders, the destination is the agent's UniqueId itself, not
			// wrapped in an object array. The receiving screen must accept that form.
			data.DestinationScreenParams = aAgent.UniqueId;
			data.RedirectUserOnClick = true;
			DispatchNotification(data);
		}
		else 
		{
			Debug.LogWarning("FacadeNotification :: TrainingComplete :: Agent instance is unassigned!");
		}
	}

	public void ScanComplete(TItem aScanItem, DSubZone aSubzone)
	{
        // Both arguments are required. The scan item supplies the shuttle-style icon and the
        // redirect target, and the subzone name fills the description text.
        if (aScanItem != null && aSubzone != null)		
        {
            NotificationData data = CreateData(TEMPLATE_ID_SCAN_COMPLETED);
            NotifTypeShuttleIcon notifIcons = new NotifTypeShuttleIcon(aScanItem);
            NotifTypeText notifText = new NotifTypeText(NotifTypeText.EPanelSection.Content, ELocSections.general, data.DescLocId, ELocSections.content, aSubzone.Name);

		    data.AddNotifType(notifIcons);
			data.AddNotifType(notifText);
		    data.DestinationScreenParams = new object[]{aScanItem.TemplateId.Id};
		    data.RedirectUserOnClick = true;
		    DispatchNotification(data);
        }
        else
        {
			Debug.LogWarning("FacadeNotification :: ScanComplete :: ScanItem or Subzone instance is unassigned!");
        }
	}

	public void Reputation(Race aRace)
	{
		if (aRace != null)
		{
			NotificationData data      = CreateData(TEMPLATE_ID_REPUTATION_CHANGE);
			NotifTypeRace notifRace    = new NotifTypeRace(aRace);
			NotifTypeReputation notifR = new NotifTypeReputation(aRace);
			// The race name goes into the Type section and uses the title key, not the description
			// key used by the other text parts.
			NotifTypeText notifText    = new NotifTypeText(NotifTypeText.EPanelSection.Type, ELocSections.general, data.TitleLocId, ELocSections.content, aRace.Data.Name);

			data.AddNotifType(notifRace);
			data.AddNotifType(notifR);
			data.AddNotifType(notifText);
		    // Two destination parameters: the Reputation tab of ObjectiveScreen and the race's
		    // energy type, which selects that race's entry.
		    data.DestinationScreenParams = new object[]{ObjectiveScreen.ETabType.Reputation, aRace.Energy.EnergyType};
		    data.RedirectUserOnClick = true;
		    DispatchNotification(data);
		}
		else
		{
			Debug.LogWarning("FacadeNotification :: Reputation :: Race instance is unassigned!");
		}
	}

	public void ClaimReputationReward(Race aRace)
	{
		if (aRace != null)
		{
			NotificationData data   = CreateData(TEMPLATE_ID_CLAIM_REPUTATION);
			NotifTypeRace notifRace = new NotifTypeRace(aRace);

			data.AddNotifType(notifRace);
			// Only the Reputation tab is passed, with no race parameter, so the redirect opens the
			// tab without picking a race.
			data.DestinationScreenParams = new object[]{ObjectiveScreen.ETabType.Reputation};
			data.RedirectUserOnClick = true;
			DispatchNotification(data);
		}
		else
		{
			Debug.LogWarning("FacadeNotification :: RewardReady :: Race instance is unassigned!");
		}
	}
	#endregion
}
