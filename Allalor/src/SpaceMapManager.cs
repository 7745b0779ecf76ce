/*
 * Keeps the run-time state of the space map, one dictionary of zones and one of subzones, and
 * drives shuttle travel, probe travel and mission discovery on it through the dispatch core.
 * Commands that reach OnCommand change that state and often re-broadcast the same id as a report.
 * Reports that reach OnReport keep shuttle and probe positions and mission marker slots in step.
 * Travel, probe lifetime, discovery and battery spawns are all timed actions queued with
 * TIMED_ACTION_ADD, and the matching completion commands land back here to start the next stage.
 * Both dictionaries stay null until GenerateZoneData and GenerateSubZoneData, or
 * OnGameStateLoaded, fill them, and most methods index them directly.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Allalor.Igloo.CheatManager;
using Allalor.Igloo.ExtensionMethods;

public class SpaceMapManager : AbstractManager, ICDCommandListener, ICDReportListener, ISave
{
    /// <summary>
    /// Subzone id of the home base. Shuttles are never recorded as occupying it, recalls travel to
    /// it, and arriving there plays a sound instead of starting discovery.
    /// </summary>
    public static readonly string ALPHA_ID = "SPACEMAP_Zone000_Alpha";

    private Dictionary<string, DZone> m_Zones;
    private Dictionary<string, DSubZone> m_SubZones;

    /// <summary>
    /// While false, every discovery action is paused and any new one is paused as soon as it is
    /// queued.
    /// </summary>
    private bool m_DiscoveryEnabled = true;
    private bool m_MissionMarkersDisplayed = true;

    public SpaceMapManager()
    {
    }
    
    #region Accessor
    public bool InputEnabled { get; set; }
    
    public bool MissionMarkersDisplayed
    {
        get { return m_MissionMarkersDisplayed; }
    }
    #endregion
    #region AbstractManager Inherited

    /// <summary>
    /// Publishes the instance through Manager.SpaceMap before reporting the end of registration, so
    /// listeners of that report can already reach it.
    /// </summary>
    public override void Register()
    {
        Manager.SpaceMap = this;
        
        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, gameObject.name);
    }

    /// <summary>
    /// Registers as command listener, report listener and save participant before the base init
    /// runs, and reports readiness only after it has finished.
    /// </summary>
    public override IEnumerator Init()
    {
        Manager.CDCore.Register(this);
        Manager.CDCore.Register(this as ICDReportListener);
        Manager.Save.Register(this);

        yield return base.Init();

        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, "SpaceMapManager");
    }

    void OnDestroy()
    {
        if (Manager.CDCore != null)
        {
            Manager.CDCore.Unregister(this);
            Manager.CDCore.Unregister(this as ICDReportListener);
        }
    }

    #endregion

    #region CDCore Implementation

    /// <summary>
    /// Each case casts m_Params by position, so the sender must pass the parameters in the order
    /// and with the types used below. A wrong cast throws InvalidCastException.
    /// </summary>
    public void OnCommand(CDDispatch aCDDispatch)
    {
        CDDispatchId ID = aCDDispatch.m_DispatchID;

        switch (ID)
        {
            // The zone is unlocked first, and only then is the command re-sent as a report with
            // the original parameters, so report listeners see the updated state.
            case CDDispatchId.SPACEMAP_UNLOCK_ZONE:
                {
                    UnlockZone((string)aCDDispatch.m_Params[0]);

                    Manager.CDCore.BroadcastReport(CDDispatchId.SPACEMAP_UNLOCK_ZONE, aCDDispatch.m_Params);
                    break;
                }
            // No report here; LockSubZone and UnlockSubZone broadcast their own report, and only
            // when the lock state actually changes.
            case CDDispatchId.SPACEMAP_LOCK_SUBZONE:
                {
                    LockSubZone((string)aCDDispatch.m_Params[0]);
                    break;
                }
            case CDDispatchId.SPACEMAP_UNLOCK_SUBZONE:
                {
                    UnlockSubZone((string)aCDDispatch.m_Params[0]);
                    break;
                }
            case CDDispatchId.SPACEMAP_LAUNCH_SHUTTLE:
                {
                    OnLaunchShuttle((Shuttle)aCDDispatch.m_Params[0], (string)aCDDispatch.m_Params[1]);
                    break;
                }
            case CDDispatchId.TRAVEL_SHUTTLE_COMPLETE:
                {
                    OnTravelShuttleActionComplete((TravelShuttleAction)aCDDispatch.m_Params[0]);
                    Manager.CDCore.BroadcastReport(CDDispatchId.TRAVEL_SHUTTLE_COMPLETE, aCDDispatch.m_Params);
                    break;
                }
            case CDDispatchId.TRAVEL_PROBE_COMPLETE:
                {
                    OnTravelProbeActionComplete((TravelProbeAction)aCDDispatch.m_Params[0]);
                    Manager.CDCore.BroadcastReport(CDDispatchId.TRAVEL_PROBE_COMPLETE, aCDDispatch.m_Params);
                    break;
                }
            // No report follows; a new mission, if any, comes from the mission manager.
            case CDDispatchId.DISCOVER_MISSION_COMPLETE:
                {
                    OnDiscoverMissionComplete((DiscoverMissionAction)aCDDispatch.m_Params[0]);
                    break;
                }
            case CDDispatchId.SPACEMAP_SHUTTLE_RECALL:
                {
                    OnShuttleRecall((Shuttle)aCDDispatch.m_Params[0]);
                    Manager.CDCore.BroadcastReport(CDDispatchId.SPACEMAP_SHUTTLE_RECALL, aCDDispatch.m_Params);
                    break;
                }
            case CDDispatchId.SPACEMAP_RESET:
                {
                    OnSpaceMapReset((ResetSpaceMapAction)aCDDispatch.m_Params[0]);
                    Manager.CDCore.BroadcastReport(CDDispatchId.SPACEMAP_RESET, aCDDispatch.m_Params);
                    break;
                }
            case CDDispatchId.PROBE_EXPIRE_COMPLETE:
                {
                    OnProbeExpireComplete((ProbeExpireAction)aCDDispatch.m_Params[0]);
                    Manager.CDCore.BroadcastReport(CDDispatchId.PROBE_EXPIRE_COMPLETE, aCDDispatch.m_Params);
                    break;
                }
            case CDDispatchId.SPACEMAP_MISSION_MARKERS_DISPLAY:
                {
                    SetMissionMarkersDisplayed((bool)aCDDispatch.m_Params[0]);
                    break;
                }
            case CDDispatchId.SPACEMAP_ENABLE_DISCOVERY:
                {
                    SetDiscoveryEnabled((bool)aCDDispatch.m_Params[0]);
                    break;
                }
        }
    }

    /// <summary>
    /// Reports keep local bookkeeping in step with events raised elsewhere: mission markers are
    /// returned and travel actions update positions.
    /// </summary>
    public void OnReport(CDDispatch aCDDispatch)
    {
        CDDispatchId ID = aCDDispatch.m_DispatchID;

        switch (ID)
        {
            case CDDispatchId.MISSION_END:
                {
                    OnMissionEnd((Mission)aCDDispatch.m_Params[0]);
                    break;
                }
            case CDDispatchId.MISSION_EXPIRED:
                {
                    OnMissionExpired((Mission)aCDDispatch.m_Params[0]);
                    break;
                }
            case CDDispatchId.TIMED_ACTION_ADD:
                {
                    OnTimedActionAdd((BaseTimedAction)aCDDispatch.m_Params[0]);
                    break;
                }
        }
    }

    #endregion

    #region Logic

    private void SetMissionMarkersDisplayed(bool aDisplayed)
    {
        m_MissionMarkersDisplayed = aDisplayed;
        Manager.CDCore.BroadcastReport(CDDispatchId.SPACEMAP_MISSION_MARKERS_DISPLAY, aDisplayed);
    }

    /// <summary>
    /// Pausing or resuming happens only on a real change, so sending false twice does not pause the
    /// actions twice. The flag is stored in every case because SetupDiscoverMissionAction reads it.
    /// </summary>
    private void SetDiscoveryEnabled(bool aEnabled)
    {
        if (aEnabled != m_DiscoveryEnabled)
        {
            List<BaseTimedAction> list = GetAllDiscoverMissionActions();
            for (int i = 0; i < list.Count; i++)
            {
                if (aEnabled)
                    list[i].Resume();
                else
                    list[i].Pause();
            }
        }
        m_DiscoveryEnabled = aEnabled;
    }

    /// <summary>
    /// Walks the global milestone list in order and numbers each zone unlock from 1 upwards. Each
    /// unlocked zone also records its milestone and the index just after the last earlier milestone
    /// that unlocked a zone. Example: milestone 0 unlocks nothing, milestone 1 unlocks zone A,
    /// milestone 2 unlocks zones B and C. That gives A order 1 with tease index 0, and B and C
    /// orders 2 and 3 with tease index 2. A zone id missing from m_Zones throws
    /// KeyNotFoundException.
    /// </summary>
    private void GenerateZoneMilestoneInfo()
    {
        int lastIndex = 0;
        int unlockOrder = 1;
        
        for (int i = 0; i < TemplateConfig.GlobalConfig().MilestoneList.Count; ++i)
        {
            TMilestone milestone = TemplateConfig.TemplateMilestones[TemplateConfig.GlobalConfig().MilestoneList[i].Id];
            bool shouldUpdateLastIndex = false;
            
            for (int j = 0; j < milestone.UnlockList.Count; ++j)
            {
                if(milestone.UnlockList[j].Type == EMilestoneUnlock.Zone)
                {
                    shouldUpdateLastIndex = true;
                    DZone zone = m_Zones[milestone.UnlockList[j].Template.Id];
                    zone.UnlockOrder = unlockOrder;
                    ++unlockOrder;
                    zone.UnlockMilestone = milestone;
                    zone.TeaseUnlockMilestoneIndex = lastIndex;
                }
            }
            if(shouldUpdateLastIndex)
            {
                lastIndex = i + 1;
            }
        }
    }
    
    /// <summary>
    /// Replaces any running travel of the shuttle with a new one. A shuttle already in flight
    /// starts from its interpolated position between the two subzone centers. The old action is
    /// removed before the new one is added, so at most one travel action per shuttle comes from
    /// here.
    /// </summary>
    private void OnLaunchShuttle(Shuttle aShuttle, string aDestinationId)
    {
        Vector3 origin;
        // Computed before the existing action is looked up, from the shuttle's current SubZoneId.
        // OnTravelShuttleActionAdd sets that id to the destination as soon as a trip starts, so
        // mid-flight it already names the trip's end.
        int travelTime = GetTravelTime(aShuttle, aDestinationId);

        TimedActionManager taM = Manager.TimedAction;
        List<BaseTimedAction> recallsList = taM.FindAll(aX => aX is TravelShuttleAction);
        TravelShuttleAction existAction = recallsList.Find(aX => (aX as TravelShuttleAction).Shuttle == aShuttle) as TravelShuttleAction;

        if (existAction != null)
        {
            float completion = existAction.GetPercentageCompletion();
            Vector3 origpos = GetSubZone(existAction.OriginId).Center;
            Vector3 destpos = GetSubZone(existAction.DestinationId).Center;
            origin = Vector3.Lerp(origpos, destpos, completion);

            // If we are returning, then the time has already partially elapsed
            if (existAction.OriginId == aDestinationId)
            {
                // Turning back covers only the part already flown. For example, travelTime 40 at
                // completion 0.3 gives CeilToInt(12) = 12.
                travelTime = Mathf.CeilToInt(travelTime * completion);
            }

            Manager.CDCore.BroadcastCommand(CDDispatchId.TIMED_ACTION_REMOVE, existAction);
        }
        else
        {
            origin = GetSubZone(aShuttle.GetData<DShuttle>().SubZoneId).Center;
        }

        // Clamped to at least 1, because GetTravelTime returns 0 for a shuttle with zero speed and
        // the returning case can round down to 0 when completion is 0.
        TTimedAction aTT = new TTimedAction(0, 0, 0, Mathf.Max(1, travelTime), 0, false, true);
        TravelShuttleAction travelAction = new TravelShuttleAction(aTT, aShuttle, aDestinationId, origin);
        Manager.CDCore.BroadcastCommand(CDDispatchId.TIMED_ACTION_ADD, travelAction);
    }
    
    /// <summary>
    /// Only zones are reset; subzone data is left untouched. Without the SpaceMapReset feature
    /// unlocked, the command is ignored, although OnCommand still re-broadcasts it as a report.
    /// </summary>
    private void OnSpaceMapReset(ResetSpaceMapAction aAction)
    {
        if (!Manager.FeaturesUnlock.IsFeatureUnlocked(EGameFeature.SpaceMapReset))
            return;

        ResetZoneData();
    }

    /// <summary>
    /// Returns the mission's marker slot to its subzone so a later mission can reuse it. -1 means
    /// the mission holds no slot. An epic mission that ends without being completed keeps its slot.
    /// </summary>
    private void OnMissionEnd(Mission aMision)
    {
        if (aMision.MissionData.Completed || !aMision.MissionData.Epic)
        {    
            if (aMision.MarkerIndex != -1)
            {
                DSubZone subZone = Manager.SpaceMap.GetSubZone(aMision.MissionData.SubZoneId);
                subZone.MarkerSpawnIndexList.Add(aMision.MarkerIndex);
            }
        }
    }

    /// <summary>
    /// Unlike OnMissionEnd, expiry returns the slot whether or not the mission is epic.
    /// </summary>
    private void OnMissionExpired(Mission aMission)
    {
        if (aMission.MarkerIndex != -1)
        {
            DSubZone subZone = Manager.SpaceMap.GetSubZone(aMission.MissionData.SubZoneId);
            subZone.MarkerSpawnIndexList.Add(aMission.MarkerIndex);
        }
    }

    /// <summary>
    /// Unknown ids are ignored. A known id is unlocked and gets a battery spawn action queued on
    /// every call, whatever its previous lock state.
    /// </summary>
    private void UnlockZone(string aZoneId)
    {
        if (m_Zones.ContainsKey(aZoneId))
        {
            m_Zones[aZoneId].IsLocked = false;
            Manager.CDCore.BroadcastCommand(CDDispatchId.TIMED_ACTION_ADD, BatterySpawnAction.CreateSpawnActionForZone(m_Zones[aZoneId]));
        }
    }

    private void LockSubZone(string aSubZoneId)
    {
        if (m_SubZones.ContainsKey(aSubZoneId) && !m_SubZones[aSubZoneId].IsLocked)
        {
            m_SubZones[aSubZoneId].IsLocked = true;
            Manager.CDCore.BroadcastReport(CDDispatchId.SPACEMAP_LOCK_SUBZONE, aSubZoneId);
        }
    }

    /// <summary>
    /// Besides unlocking, it flags the subzone as new so GetNewUnlockedSubZones picks it up. No
    /// method here clears that flag.
    /// </summary>
    private void UnlockSubZone(string aSubZoneId)
    {
        if (m_SubZones.ContainsKey(aSubZoneId) && m_SubZones[aSubZoneId].IsLocked)
        {
            m_SubZones[aSubZoneId].IsLocked = false;
            m_SubZones[aSubZoneId].IsNew = true;
            Manager.CDCore.BroadcastReport(CDDispatchId.SPACEMAP_UNLOCK_SUBZONE, aSubZoneId);
        }
    }

    public List<DSubZone> GetNewUnlockedSubZones()
    {
        List<DSubZone> newUnlockedSubZones = new List<DSubZone>();

        foreach (KeyValuePair<string, DSubZone> kvp in m_SubZones)
        {
            if (kvp.Value.IsNew)
                newUnlockedSubZones.Add(kvp.Value);
        }
        
        return newUnlockedSubZones;
    }
    
    /// <summary>
    /// Dispatches on the runtime type of the added action; any other timed action type is ignored.
    /// </summary>
    private void OnTimedActionAdd(BaseTimedAction aAction)
    {
        if (aAction is TravelShuttleAction)
        {
            OnTravelShuttleActionAdd((TravelShuttleAction)aAction);
        }
        else if (aAction is TravelProbeAction)
        {
            OnTravelProbeActionAdd((TravelProbeAction)aAction);
        }
    }

    /// <summary>
    /// Updates occupancy the moment a trip starts rather than on arrival. The shuttle leaves any
    /// discovery action it belonged to, its data points at the destination and is marked
    /// travelling, and the origin and destination subzones swap their Shuttle reference. The home
    /// base is skipped in each step.
    /// </summary>
    private void OnTravelShuttleActionAdd(TravelShuttleAction aAction)
    {
        if (aAction.OriginId != SpaceMapManager.ALPHA_ID)
        {
            StopDiscoverMissionAction(aAction.Shuttle);
        }

        Shuttle shuttle = aAction.Shuttle;
        DShuttle shuttleData = shuttle.GetData<DShuttle>();
        shuttleData.SubZoneId = aAction.DestinationId;
        shuttleData.IsTravelling = true;

        if(aAction.OriginId != SpaceMapManager.ALPHA_ID)
        {
            GetSubZone(aAction.OriginId).Shuttle = null;
        }

        if(aAction.DestinationId != SpaceMapManager.ALPHA_ID)
        {
            GetSubZone(aAction.DestinationId).Shuttle = shuttle;
        }
    }

    private void OnTravelProbeActionAdd(TravelProbeAction aAction)
    {
        Probe probe = aAction.Probe;
        DProbe probeData = probe.GetData<DProbe>();
        probeData.SubZoneId = aAction.Destination;
    }

    /// <summary>
    /// A shuttle arriving anywhere but the home base joins or starts discovery there, dated from
    /// the planned end time rather than the moment the completion is handled.
    /// </summary>
    private void OnTravelShuttleActionComplete(TravelShuttleAction aAction)
    {
        DShuttle shuttleData = aAction.Shuttle.GetData<DShuttle>();
        shuttleData.IsTravelling = false;

        if (aAction.DestinationId == SpaceMapManager.ALPHA_ID)
        {
            Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND, SoundStringHolder.SPACEMAP_SHUTTLE_ARRIVED);
        }
        else
        {
            SetupDiscoverMissionAction(aAction.DestinationId, aAction.EndDateTime, aAction.Shuttle);
        }
    }

    /// <summary>
    /// Queues the probe's expiry for LifeSpan starting at its planned arrival time, so a late
    /// completion does not extend its life. The probe then joins discovery at the destination from
    /// that same time.
    /// </summary>
    private void OnTravelProbeActionComplete(TravelProbeAction aAction)
    {
        int beepDuration = aAction.Probe.GetData<DProbe>().LifeSpan;
        TTimedAction aTT = new TTimedAction(0, 0, 0, beepDuration, 0, false, true);
        ProbeExpireAction action = new ProbeExpireAction(aTT, aAction.Probe);
        action.SetStartTime(aAction.EndDateTime);

        Manager.CDCore.BroadcastCommand(CDDispatchId.TIMED_ACTION_ADD, action);

        SetupDiscoverMissionAction(aAction.Destination, aAction.EndDateTime, aAction.Probe);
    }

    /// <summary>
    /// The sound plays only while the space map screen is open. The marker slot goes back to the
    /// subzone and the probe leaves its discovery action. The probe item itself is then removed
    /// through an ITEM_REMOVE command.
    /// </summary>
    private void OnProbeExpireComplete(ProbeExpireAction aAction)
    {
        if (Manager.Screen.IsScreenOpen(EScreen.SpaceMapScreen))
        {
            Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND, SoundStringHolder.SPACEMAP_PROBE_DEACTIVATED);
        }
        
        DProbe probeData = aAction.Probe.GetData<DProbe>();
        if (probeData.MarkerIndex != -1)
        {
            DSubZone subZone = Manager.SpaceMap.GetSubZone(probeData.SubZoneId);
            subZone.MarkerSpawnIndexList.Add(probeData.MarkerIndex);
        }

        StopDiscoverMissionAction(aAction.Probe);
        
        Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_REMOVE, new DispatchRemoveItemContent(aAction.Probe, 1, EventReasons.ItemSold, "Spacemap Screen", "Probe expired"));
    }

    /// <summary>
    /// Creates at most one mission per completion and none once the subzone already holds
    /// MissionMaxQty missions of its zone. For example, with a maximum of 3 and 3 missions present,
    /// nothing is created.
    /// </summary>
    private void OnDiscoverMissionComplete(DiscoverMissionAction aAction)
    {
        // Check we don't exceed the maximum amount of mission allowed for this subzone
        int missionQty = Manager.Mission.GetMissionQtyBySubZone(aAction.SubZoneId);
        if (missionQty >= GetZoneBySubZone(aAction.SubZoneId).MissionMaxQty)
            return;

        DSubZone subZone = GetSubZone(aAction.SubZoneId);
        Manager.Mission.CreateMission(subZone, null);
    }

    /// <summary>
    /// A recall is just a launch toward the home base, so it goes through OnLaunchShuttle,
    /// including the mid-flight turn-around and the RecallMultiplier in GetTravelTime.
    /// </summary>
    private void OnShuttleRecall(Shuttle aShuttle)
    {
        Manager.CDCore.BroadcastCommand(CDDispatchId.SPACEMAP_LAUNCH_SHUTTLE, aShuttle, SpaceMapManager.ALPHA_ID);
    }

    /// <summary>
    /// Keeps a single discovery action per subzone, shared by all shuttles and probes in it. A
    /// later arrival is added as an extra owner instead of starting a second timer.
    /// </summary>
    private void SetupDiscoverMissionAction(string aSubZoneId, DateTime aStartTime, params BaseItem[] aOwners)
    {
        // If the subzone already has a discovery action, add the owner to the action
        DiscoverMissionAction action = GetDiscoverMissionAction(aSubZoneId);
        if (action != null)
        {
            action.AddOwner(aOwners);
            Manager.CDCore.BroadcastReport(CDDispatchId.TIMED_ACTION_ADD_OWNER, action);
        }
        else
        {
            DZone zone = GetZoneBySubZone(aSubZoneId);
            // A new action lasts the zone's MissionSpawnTime and is dated from aStartTime, which
            // is the arrival time passed by the callers.
            TTimedAction aTT = new TTimedAction(0, 0, 0, zone.MissionSpawnTime, 0, true, true);
            action = new DiscoverMissionAction(aTT, aSubZoneId, aOwners);
            action.SetStartTime(aStartTime);

            Manager.CDCore.BroadcastCommand(CDDispatchId.TIMED_ACTION_ADD, action);
            
            // The pause comes after the add command has been sent, so while discovery is disabled
            // the action is queued and then frozen.
            if (!m_DiscoveryEnabled)
            {
                action.Pause();
            }
        }
    }
    
    /// <summary>
    /// Returns the first queued discovery action for the subzone, or null when there is none.
    /// </summary>
    private DiscoverMissionAction GetDiscoverMissionAction(string aSubZoneId)
    {
        TimedActionManager taM = Manager.TimedAction;
        List<BaseTimedAction> discoverList = taM.FindAll(aX => aX is DiscoverMissionAction && (aX as DiscoverMissionAction).SubZoneId == aSubZoneId);
        DiscoverMissionAction action = discoverList.Find(aX => (aX as DiscoverMissionAction).SubZoneId == aSubZoneId) as DiscoverMissionAction;

        return action;
    }

    private List<BaseTimedAction> GetAllDiscoverMissionActions()
    {
        TimedActionManager taM = Manager.TimedAction;
        List<BaseTimedAction> discoverList = taM.FindAll(aX => aX is DiscoverMissionAction);

        return discoverList;
    }

    /// <summary>
    /// Returns the first discovery action that lists the item as an owner, or null.
    /// </summary>
    private DiscoverMissionAction GetDiscoverMissionAction(BaseItem aOwner)
    {
        TimedActionManager taM = Manager.TimedAction;
        List<BaseTimedAction> discoverList = taM.FindAll(aX => aX is DiscoverMissionAction && (aX as DiscoverMissionAction).ContainsOwner(aOwner));
        DiscoverMissionAction action = discoverList.Find(aX => (aX as DiscoverMissionAction).ContainsOwner(aOwner)) as DiscoverMissionAction;

        return action;
    }

    /// <summary>
    /// Only detaches the owner; what happens to an action left with no owners is up to the action
    /// itself.
    /// </summary>
    private void StopDiscoverMissionAction(BaseItem aOwner)
    {
        DiscoverMissionAction action = GetDiscoverMissionAction(aOwner);
        if (action != null)
        {
            action.RemoveOwner(aOwner);
        }
    }

    /// <summary>
    /// The distance is the zone's subzone spacing when both subzones are in the same zone, and the
    /// configured zone-to-zone distance otherwise. Time is distance divided by total Speed, scaled
    /// by RecallMultiplier when heading home, and rounded up. Example: distance 100 at speed 30
    /// gives 3.33, so 4. With a multiplier of 0.5 it gives 1.67, so 2. Zero speed yields 0.
    /// </summary>
    public int GetTravelTime(Shuttle aShuttle, string aDestination)
    {
        TZone originZone = TemplateConfig.GetZone(Manager.SpaceMap.GetZoneBySubZone(aDestination).Id);
        TZone destinationZone = TemplateConfig.GetZone(Manager.SpaceMap.GetZoneBySubZone(aShuttle.Data.SubZoneId).Id);

        float shuttleSpeed;
        StatValue totalSpeed = aShuttle.GetTotalStat(ECharacteristic.Speed);
        shuttleSpeed = totalSpeed.Total;
        float distance = originZone == destinationZone ? originZone.DistanceBtwSubzone : TemplateConfig.GlobalConfig().GetTravelDistance(originZone.Id, destinationZone.Id);
        float aFlightTime = 0;
        if(shuttleSpeed != 0)
            aFlightTime = distance / shuttleSpeed;

        if (aDestination == SpaceMapManager.ALPHA_ID)
            aFlightTime *= TemplateConfig.GlobalConfig().RecallMultiplier;

        return Mathf.CeilToInt(aFlightTime);
    }

    /// <summary>
    /// Uses the same distance rule as GetTravelTime. Dividing by 60 and multiplying by 60 cancel
    /// out, so the cost is distance / speed * TravelCost rounded up to a multiple of 5. The shuttle
    /// then adjusts that amount. Example: distance 100, speed 10, TravelCost 0.7 gives 7, then 7 /
    /// 5 = 1.4, which rounds up to 2, so the cost is 10.
    /// </summary>
    public int GetTravelCost(Shuttle aShuttle, string aSubZoneId)
    {
        float travelCost = TemplateConfig.GlobalConfig().TravelCost;
        DZone origin = GetZoneBySubZone(aSubZoneId);
        DZone current = GetZoneBySubZone(aShuttle.Data.SubZoneId);

        float distance = 0;
        if (current.Id == origin.Id)
        {
            TZone zone = TemplateConfig.GetZone(current.TemplateId.Id);
            distance = zone.DistanceBtwSubzone;
        }
        else
        {
            distance = TemplateConfig.GlobalConfig().GetTravelDistance(origin.Id, current.Id);
        }

        float speed = aShuttle.GetTotalStat(ECharacteristic.Speed).Total;

        float travelTime = distance / speed / 60f; // travel time in minutes
        int currentCost = (int)(Mathf.CeilToInt(travelTime * 60f * travelCost / 5f) * 5f);
        int netCost = aShuttle.GetNetEnergyCost(currentCost);

        return netCost;
    }

    /// <summary>
    /// Returns 5 whatever the probe and destination are.
    /// </summary>
    public int GetTravelTime(Probe aProbe, string aDestination)
    {
        return 5;
    }

    /// <summary>
    /// Replaces m_Zones with a fresh dictionary built from every zone template and returns that
    /// same instance, so the caller and the manager share one dictionary.
    /// </summary>
    public Dictionary<string, DZone> GenerateZoneData()
    {
        m_Zones = new Dictionary<string, DZone>();
        foreach (KeyValuePair<string, TZone> kvp in TemplateConfig.TemplateZones)
        {
            m_Zones.Add(kvp.Key, kvp.Value.GenerateData());
        }

        return m_Zones;
    }

    /// <summary>
    /// Resets each zone in place and returns the live dictionary, not a copy.
    /// </summary>
    public Dictionary<string, DZone> ResetZoneData()
    {
        foreach (KeyValuePair<string, DZone> kvp in m_Zones)
        {
            kvp.Value.Reset();
        }

        return m_Zones;
    }

    public Dictionary<string, DSubZone> GenerateSubZoneData()
    {
        m_SubZones = new Dictionary<string, DSubZone>();
        foreach (KeyValuePair<string, TSubZone> kvp in TemplateConfig.TemplateSubZones)
        {
            m_SubZones.Add(kvp.Key, kvp.Value.GenerateData());
        }

        return m_SubZones;
    }

    /// <summary>
    /// Missing ids log an error and return null; several callers here dereference the result
    /// without a check.
    /// </summary>
    public DZone GetZone(string aZoneId)
    {
        if (m_Zones.ContainsKey(aZoneId))
        {
            return m_Zones[aZoneId];
        }

        Debug.LogError("SpaceMapManager.GetZone(aZoneId=" + aZoneId + ") - No Data found for this Zone");
        return null;
    }

    public DSubZone GetSubZone(string aSubZoneId)
    {
        if (m_SubZones.ContainsKey(aSubZoneId))
        {
            return m_SubZones[aSubZoneId];
        }

        Debug.LogError("SpaceMapManager.GetSubZone(aSubZoneId=" + aSubZoneId + ") - No Data found for this SubZone");
        return null;
    }

    /// <summary>
    /// A new list each call, so callers can change it without touching m_Zones.
    /// </summary>
    public List<DZone> GetAllZone()
    {
        return new List<DZone>(m_Zones.Values);
    }

    public bool HasSubZone(string aSubZoneId)
    {
        return m_SubZones.ContainsKey(aSubZoneId);
    }

    /// <summary>
    /// Linear scan over every zone's SubZoneList. It returns the first zone that lists the id, or
    /// null when none does.
    /// </summary>
    public DZone GetZoneBySubZone(string aSubZoneId)
    {       
        foreach (KeyValuePair<string, DZone> kvp in m_Zones)
        {
            foreach (string subzone in kvp.Value.SubZoneList)
            {
                if (aSubZoneId == subzone)
                {
                    return kvp.Value;
                }
            }
        }

        return null;
    }

    public int GetMissionCostBySubZone(string aSubZoneId)
    {
        DZone dZone = Manager.SpaceMap.GetZoneBySubZone(aSubZoneId);
        
        return GetMissionCostByZone(dZone.Id);
    }

    /// <summary>
    /// Always asks the global config with 1 as the second argument.
    /// </summary>
    public int GetMissionCostByZone(string aZoneId)
    {
        return TemplateConfig.GlobalConfig().GetMissionCost(aZoneId, 1);
    }

    #endregion

    #region ICDSave implementation

    /// <summary>
    /// The dictionaries are copied, so later adds or removes on either side do not affect the
    /// other, but the entries themselves are the same values.
    /// </summary>
    public void OnGameStateSaved(ref GameState aGameState)
    {
        aGameState.m_Zones = new Dictionary<string, DZone>(m_Zones);
        aGameState.m_SubZones = new Dictionary<string, DSubZone>(m_SubZones);
    }

    /// <summary>
    /// Milestone data is not taken from the save; it is rebuilt from the current config after the
    /// dictionaries are restored.
    /// </summary>
    public void OnGameStateLoaded(ref GameState aGameState)
    {
        m_Zones = new Dictionary<string, DZone>(aGameState.m_Zones);
        m_SubZones = new Dictionary<string, DSubZone>(aGameState.m_SubZones);
        GenerateZoneMilestoneInfo();
    }

    #endregion

    #region Cheats

    /// <summary>
    /// Runs the first queued reset action at once; it goes through the usual SPACEMAP_RESET
    /// handling.
    /// </summary>
    [Cheat("Space Map", "Reset Subzones")]
    public static void Cheat_ResetSpaceMap()
    {
        TimedActionManager taM = Manager.TimedAction;
        BaseTimedAction timedaction = taM.Find(aX => aX is ResetSpaceMapAction);
        
        timedaction.ExecuteNow();
    }

    /// <summary>
    /// Goes through commands rather than setting flags directly, so the usual handlers run, queuing
    /// battery spawns and sending reports.
    /// </summary>
    [Cheat("Space Map", "Unlock All Zones")]
    public static void Cheat_UnlockAllZones() // a cheat to unlock all zones and subzones
    {
        foreach (KeyValuePair<string, DZone> kvp in Manager.SpaceMap.m_Zones)
        {
            Manager.CDCore.BroadcastCommand(CDDispatchId.SPACEMAP_UNLOCK_ZONE, kvp.Key);
        }

        foreach (KeyValuePair<string, DSubZone> kvp in Manager.SpaceMap.m_SubZones)
        {
            Manager.CDCore.BroadcastCommand(CDDispatchId.SPACEMAP_UNLOCK_SUBZONE, kvp.Key);
        }
    }
    
    /// <summary>
    /// Shuttle trips are completed before probe trips. Each list is gathered before any action
    /// runs.
    /// </summary>
    [Cheat("Space Map", "Complete Travelling")]
    public static void Cheat_CompleteTravelling()
    {
        TimedActionManager taM = Manager.TimedAction;
        List<BaseTimedAction> timedactions = taM.FindAll(aX => aX is TravelShuttleAction);

        foreach (BaseTimedAction timedaction in timedactions)
        {
            timedaction.ExecuteNow();
        }

        taM = Manager.TimedAction;
        timedactions = taM.FindAll(aX => aX is TravelProbeAction);

        foreach (BaseTimedAction timedaction in timedactions)
        {
            timedaction.ExecuteNow();
        }
    }

    [Cheat("Space Map", "Complete Discover Mission")]
    public static void Cheat_CompleteDiscoverMission()
    {
        TimedActionManager taM = Manager.TimedAction;
        List<BaseTimedAction> timedactions = taM.FindAll(aX => aX is DiscoverMissionAction);

        foreach (BaseTimedAction timedaction in timedactions)
            timedaction.ExecuteNow();
    }

    /// <summary>
    /// Skips locked subzones and the home base and respects each zone's mission cap, like
    /// OnDiscoverMissionComplete.
    /// </summary>
    [Cheat("Space Map","Spawn Random Missions")]
    public static void Cheat_SpawnRandomMissions()
    {
        foreach (KeyValuePair<string, DSubZone> kvp in Manager.SpaceMap.m_SubZones)
        {
            if (!kvp.Value.IsLocked && kvp.Value.Id != ALPHA_ID)
            {
                int missionQty = Manager.Mission.GetMissionQtyBySubZone(kvp.Value.Id);
                if (missionQty >= Manager.SpaceMap.GetZoneBySubZone(kvp.Value.Id).MissionMaxQty)
                    continue;

                Manager.Mission.CreateMission(kvp.Value, null);
            }
        }
    }

    /// <summary>
    /// Creates the mission in every unlocked subzone that holds a shuttle. Only if there is none
    /// does it fall back to every unlocked subzone. No mission cap is checked.
    /// </summary>
    [Cheat("Space Map","Spawn Specific Mission")]
    public static void Cheat_SpawnSpecificMission(string aMissionId = "MissionId")
    {
        bool aMissionCreated = false;

        // first look for unlocked subzones with a shuttle in it
        foreach (KeyValuePair<string, DSubZone> kvp in Manager.SpaceMap.m_SubZones)
        {
            if (!kvp.Value.IsLocked && kvp.Value.Shuttle != null)
            {
                Manager.Mission.CreateMission(kvp.Value, TemplateConfig.GetMission(aMissionId).GenerateData(kvp.Value.Id, kvp.Value.Race, kvp.Value.RecommendedSkills));
                aMissionCreated = true;
            }
        }

        // if no mission could be created, create it in any subzones
        if (!aMissionCreated)
        {
            foreach (KeyValuePair<string, DSubZone> kvp in Manager.SpaceMap.m_SubZones)
            {
                if (!kvp.Value.IsLocked)
                {
                    Manager.Mission.CreateMission(kvp.Value, TemplateConfig.GetMission(aMissionId).GenerateData(kvp.Value.Id, kvp.Value.Race, kvp.Value.RecommendedSkills));                    
                }
            }
        }
    }

    /// <summary>
    /// Runs every queued battery spawn action immediately.
    /// </summary>
    [Cheat("Space Map", "Spawn Batteries")]
    public static void Cheat_SpawnBatteries()
    {
        TimedActionManager taM = Manager.TimedAction;
        List<BaseTimedAction> timedactions = taM.FindAll(aX => aX is BatterySpawnAction);

        foreach (BaseTimedAction timedaction in timedactions)
        {
            timedaction.ExecuteNow();
        }
    }

    #endregion
}
