/*
 * Builds and keeps up to date the space map's scene markers for shuttles, missions, probes,
 * merchants and batteries, mirroring state held by the Manager singletons, and turns map taps into
 * reports and camera-focus commands. Awake registers the component on both CDCore channels; Start
 * then builds the zone and subzone lookups before any marker is created, because every Init step
 * resolves positions through them. After start-up, OnReport and OnCommand route dispatches by id
 * to handlers that create, move or destroy markers. Every movement tween carries TWEEN_ID, so
 * pause and destroy can kill all of them in one call.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Implements both listener interfaces: report handlers react to state changes, while command
/// handlers carry out requests such as moving a shuttle, focusing the camera or placing a tutorial
/// marker.
/// </summary>
public class SpaceMapController : MonoBehaviour, ICDReportListener, ICDCommandListener
{
    [SerializeField]
    private ShuttleMarker m_ShuttleMarkerPrefab;
    
    [SerializeField]
    private Transform m_ShuttleMarkerContainer;

    [SerializeField]
    private MissionMarker m_MissionMarkerPrefab;
    
    [SerializeField]
    private Transform m_MissionMarkerContainer;

    [SerializeField]
    private ProbeMarker m_ProbeMarkerPrefab;
    
    [SerializeField]
    private Transform m_ProbeMarkerContainer;

    [SerializeField]
    private MerchantMarker m_MerchantMarkerPrefab;
    
    [SerializeField]
    private Transform m_MerchantMarkerContainer;

    /// <summary>
    /// Hidden or shown as a whole, so every battery marker under it, including ones created while
    /// it is hidden, follows its active state.
    /// </summary>
    [SerializeField]
    private Transform m_BatteryMarkerContainer;

    /// <summary>
    /// Start and end point for travel when a subzone id cannot be resolved, and the camera target
    /// on entering the map and when focusing on alpha.
    /// </summary>
    [SerializeField]
    private Transform m_Alpha;
    
    /// <summary>
    /// Index i here matches index i in m_Crossfaders, which InitZones builds in the same loop.
    /// </summary>
    [SerializeField]
    private Zone[] m_ZoneList;
    
    [SerializeField]
    private SubZone[] m_SubZoneList;
    
    [SerializeField]
    private Transform m_CameraTransform;

    /// <summary>
    /// With m_CameraYShowZoneTags, the range Update maps camera height into: for example 10 and 30
    /// with the camera at y 20 give InverseLerp 0.5, and heights outside the range clamp to 0 or 1.
    /// </summary>
    [SerializeField]
    private float m_CameraYShowSubzoneTags;

    [SerializeField]
    private float m_CameraYShowZoneTags;

    [Header("Tutorial")]
    [SerializeField]
    private TutorialElement m_TutorialShuttleIdPrefab;
    
    /// <summary>
    /// Keyed by the data Id from Manager.SpaceMap; filled once in InitZones.
    /// </summary>
    private Dictionary<string, Zone> m_ZoneDict;
    private Dictionary<string, SubZone> m_SubZoneDict;
    
    /// <summary>
    /// Each list is created by its Init method during Start; handlers that read them assume Start
    /// has already run.
    /// </summary>
    private List<ShuttleMarker> m_ShuttleMarkerList;
    private List<MissionMarker> m_MissionMarkerList;
    private List<ProbeMarker> m_ProbeMarkerList;
    private List<MerchantMarker> m_MerchantMarkerList;
    private List<BatteryMarker> m_BatteryMarkerList;
    
    /// <summary>
    /// One crossfader per zone, found on the zone object or one of its parents.
    /// </summary>
    private UICrossfadeLink[] m_Crossfaders;

    /// <summary>
    /// Holds the single tutorial id instance; creating a new one destroys the previous one.
    /// </summary>
    private TutorialElement m_CurrentTutorialShuttle;

    /// <summary>
    /// Filled with the mission's position in the active-missions list at start-up, e.g. index 2
    /// gives "spacemap_mission_2".
    /// </summary>
    private const string TUTORIAL_BUTTON_FORMAT = "spacemap_mission_{0}";

    /// <summary>
    /// Shared by every DOMove started here, so DOTween.Kill with this id stops all marker travel at
    /// once.
    /// </summary>
    private const string TWEEN_ID = "TWEEN_SPACEMAP";
    
    #region Unity

    private void Awake()
    {
        // Registration happens in Awake, so dispatches sent after the object is created reach it
        // even before Start has built the marker lists.
        Manager.CDCore.Register(this as ICDReportListener);
        Manager.CDCore.Register(this as ICDCommandListener);
    }

    private void Start()
    {
        // Must run first: shuttles, probes, missions, merchants and batteries all look up SubZone
        // views through m_SubZoneDict.
        InitZones();
        
        // InitShuttles also restores in-flight shuttle tweens, which needs the subzone lookups
        // just built.
        InitShuttles();
        InitProbes();
        InitMissions();
        InitMerchants();
        InitBatteries();

        // Frames the alpha transform on entry, then plays the entry sound.
        Manager.CDCore.BroadcastCommand(CDDispatchId.SPACEMAP_CAMERA_FOCUS, m_Alpha, EFocusType.Alpha);
        Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND, SoundStringHolder.SPACEMAP_ENTER);
    }

    private void OnDestroy()
    {
        // Manager.CDCore can already be gone while the scene tears down, so unregistering and
        // clearing the crew-available badge happen only when it still exists.
        if (Manager.CDCore != null)
        {
            Manager.CDCore.Unregister(this as ICDReportListener);
            Manager.CDCore.Unregister(this as ICDCommandListener);
            
            Manager.CDCore.BroadcastCommand(CDDispatchId.REMOVE_BADGE_ID, BadgeElementIds.SPACEMAP_CREW_AVAILABLE, true);
        }
        
        // Runs even without CDCore, so no tween keeps driving a marker transform that is being
        // destroyed.
        DOTween.Kill(TWEEN_ID);
    }

    private void Update()
    {
        // A single fade value for every unlocked zone, derived only from the camera's height.
        float aAlpha = Mathf.InverseLerp(m_CameraYShowSubzoneTags, m_CameraYShowZoneTags, m_CameraTransform.position.y);

        // The bound is m_Crossfaders.Length, which InitZones sets equal to m_ZoneList.Length, so
        // m_ZoneList[i] and m_Crossfaders[i] refer to the same zone.
        for (int i = 0; i < m_Crossfaders.Length; i++)
        {
            // Locked zones ignore camera height and always receive 1 as the first SetAlpha
            // argument.
            if (Manager.SpaceMap.GetZone(m_ZoneList[i].Id).IsLocked)
            {
                m_Crossfaders[i].SetAlpha(1.0f, 0.0f);
                continue;
            }

            m_Crossfaders[i].SetAlpha(aAlpha, 0.0f);
        }
    }

    #endregion

    /// <summary>
    /// Casts m_Params by position, so each sender must pass the types shown here or the cast throws
    /// InvalidCastException; ids not listed fall through and are ignored.
    /// </summary>
    public void OnReport(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.MISSION_ADD:
                OnMissionAdd((Mission) aCDDispatch.m_Params[0]);
                break;
            case CDDispatchId.MISSION_END:
                OnMissionEnd((Mission) aCDDispatch.m_Params[0]);
                break;
            case CDDispatchId.MISSION_EXPIRED:
                OnMissionExpired((Mission) aCDDispatch.m_Params[0]);
                break;
            case CDDispatchId.PROBE_EXPIRE_COMPLETE:
                OnProbeExpireComplete((ProbeExpireAction) aCDDispatch.m_Params[0]);
                break;
            case CDDispatchId.SPACEMAP_PANEL_CREW_SELECT:
                OnPanelCrewSelected((Shuttle) aCDDispatch.m_Params[0]);
                break;
            case CDDispatchId.INPUT_TAP:
                OnTouchTap((TouchExt) aCDDispatch.m_Params[0]);
                break;
            case CDDispatchId.SPACEMAP_MISSION_MARKERS_DISPLAY:
                SetMissionMarkersDisplayed((bool) aCDDispatch.m_Params[0]);
                break;
            case CDDispatchId.APPLICATION_ON_PAUSE:
                OnAppPause((bool) aCDDispatch.m_Params[0]);
                break;
            // The tutorial hides every battery marker while it plays and shows them again when it
            // finishes; InitBatteries applies the same rule when the map opens mid-tutorial.
            case CDDispatchId.TUTORIAL_STARTED:
                SetBatteryMarkersDisplayed(false);
                break;
            case CDDispatchId.TUTORIAL_FINISHED:
                SetBatteryMarkersDisplayed(true);
                break;
            case CDDispatchId.TIMED_ACTION_ADD:
                OnTimedActionAdd((BaseTimedAction) aCDDispatch.m_Params[0]);
                break;
            case CDDispatchId.TIMED_ACTION_REMOVE:
                OnTimedActionRemove((BaseTimedAction) aCDDispatch.m_Params[0]);
                break;
            case CDDispatchId.TRAVEL_SHUTTLE_COMPLETE:
                OnTravelShuttleActionComplete((TravelShuttleAction) aCDDispatch.m_Params[0]);
                break;
            case CDDispatchId.MERCHANT_DISCOUNT_EXPIRED:
                OnMerchantDiscountActionExpired((MerchantDiscountAction) aCDDispatch.m_Params[0]);
                break;
            case CDDispatchId.MERCHANT_OFFER_BOUGHT:
                // Parameters arrive as merchant id, offer index and subzone id, in that order.
                OnMerchantOfferBought(
                                 (string) aCDDispatch.m_Params[0], 
                                 (int) aCDDispatch.m_Params[1], 
                                 (string) aCDDispatch.m_Params[2]
                );
                break;
            case CDDispatchId.MERCHANT_RESPAWN_DELAY_OVER:
                OnMerchantRespawnDelayOver((MerchantRespawnDelayAction) aCDDispatch.m_Params[0]);
                break;
            case CDDispatchId.BATTERY_ADD:
                OnBatteryAdd((Battery) aCDDispatch.m_Params[0]);
                break;
            case CDDispatchId.BATTERY_COLLECTED:
                OnBatteryCollected((Battery) aCDDispatch.m_Params[0]);
                break;
            case CDDispatchId.BATTERY_COLLECT_FAILED_NO_SHUTTLE:
                OnBatteryCollectionFailedNoShuttle((Battery) aCDDispatch.m_Params[0]);
                break;
            case CDDispatchId.BATTERY_COLLECT_FAILED_FULL_ENERGY:
                OnBatteryCollectionFailedFullEnergy((Battery) aCDDispatch.m_Params[0]);
                break;
        }
    }

    /// <summary>
    /// Same positional-parameter rule as OnReport; only the command ids listed here are handled.
    /// </summary>
    public void OnCommand(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.SPACEMAP_SHUTTLE_MOVE:
                DShuttle aMoveShuttleData = (DShuttle) aCDDispatch.m_Params[0];
                MoveShuttle(aMoveShuttleData);
                break;
            case CDDispatchId.SPACEMAP_FOCUS_ALPHA:
                // Passes on the focus type supplied by the sender instead of a fixed one.
                Manager.CDCore.BroadcastCommand(CDDispatchId.SPACEMAP_CAMERA_FOCUS, m_Alpha, (EFocusType) aCDDispatch.m_Params[0]);
                break;
            case CDDispatchId.SPACEMAP_FOCUS_SHUTTLE:
                // Expects a marker for this shuttle id; GetShuttleMarkerById returns null when
                // none exists, and reading its transform would then throw.
                ShuttleMarker aShuttleMarker = GetShuttleMarkerById((string) aCDDispatch.m_Params[0]);
                Manager.CDCore.BroadcastCommand(
                                 CDDispatchId.SPACEMAP_CAMERA_FOCUS, 
                                 aShuttleMarker.transform, 
                                 EFocusType.Shuttle
                );
                break;
            case CDDispatchId.SPACEMAP_FOCUS_NEW_UNLOCKED_SUBZONE:
                FocusNewUnlockedSubZone((DSubZone) aCDDispatch.m_Params[0]);
                break;
            case CDDispatchId.OPEN_PANEL:
                OpenPanel(aCDDispatch);
                break;
            case CDDispatchId.TUTORIAL_SPACEMAP_SPAWN_SHUTTLE_BY_POSITION:
                Shuttle aShuttleByPos = (Shuttle) aCDDispatch.m_Params[0];
                Vector3 aSpawnPos = (Vector3) aCDDispatch.m_Params[1];
                CreateTutorialShuttleMarker(aShuttleByPos, aSpawnPos);
                break;
            case CDDispatchId.TUTORIAL_SPACEMAP_SPAWN_SHUTTLE_BY_SUBZONE:
                Shuttle aShuttleBySubZone = (Shuttle) aCDDispatch.m_Params[0];
                string aSubZoneId = (string) aCDDispatch.m_Params[1];
                CreateTutorialShuttleMarker(aShuttleBySubZone, aSubZoneId);
                break;
            case CDDispatchId.TUTORIAL_SPACEMAP_SPAWN_TUTORIAL_MARKER:
                CreateTutorialShuttleMarker((string) aCDDispatch.m_Params[0]);
                break;
        }
    }

    #region Focus 

    /// <summary>
    /// The DSubZone is cleared of its new flag whether or not a SubZone view exists for it, while
    /// the unlock animation and the camera focus need the view.
    /// </summary>
    private void FocusNewUnlockedSubZone(DSubZone aSubzone)
    {
        SubZone aSubZone = GetSubZone(aSubzone.Id);
        if (aSubZone != null)
        {
            aSubZone.PlayNewUnlockedAnim();
        }
        
        aSubzone.IsNew = false;
        
        if (aSubZone != null)
        {
            Manager.CDCore.BroadcastCommand(CDDispatchId.SPACEMAP_CAMERA_FOCUS, aSubZone.transform, EFocusType.Alpha);
        }
    }
    
    #endregion

    #region Tutorial

    /// <summary>
    /// Only attaches the tutorial id; the shuttle must already have a marker on the map.
    /// </summary>
    private void CreateTutorialShuttleMarker(string aShuttleId)
    {
        ShuttleMarker aShuttleMarker = GetShuttleMarkerById(aShuttleId);
        CreateTutorialShuttleId(aShuttleMarker.transform);
    }

    /// <summary>
    /// Spawns at the subzone's center; the id must be in m_SubZoneDict, because GetSubZone returns
    /// null otherwise and reading Center would throw.
    /// </summary>
    private void CreateTutorialShuttleMarker(Shuttle aShuttle, string aSubZoneId)
    {
        Vector3 aSpawnPos = GetSubZone(aSubZoneId).Center.position;
        CreateTutorialShuttleMarker(aShuttle, aSpawnPos);
    }

    /// <summary>
    /// Reuses an existing marker so a shuttle never gets two, and adds any new marker to the list
    /// so later lookups and tweens find it.
    /// </summary>
    private void CreateTutorialShuttleMarker(Shuttle aShuttle, Vector3 aSpawnPos)
    {
        ShuttleMarker aShuttleMarker = GetShuttleMarker(aShuttle);
        if (aShuttleMarker == null)
        {
            aShuttleMarker = CreateShuttleMarker(aShuttle, aSpawnPos);
            m_ShuttleMarkerList.Add(aShuttleMarker);
        }

        CreateTutorialShuttleId(aShuttleMarker.transform);
    }

    /// <summary>
    /// Keeps at most one tutorial id alive by destroying the previous instance first.
    /// </summary>
    private void CreateTutorialShuttleId(Transform aTransform)
    {
        if (m_CurrentTutorialShuttle != null)
        {
            Destroy(m_CurrentTutorialShuttle.gameObject);
        }

        // Parented with worldPositionStays false, so the prefab's local offset applies relative to
        // the marker and the id follows it as it moves.
        m_CurrentTutorialShuttle = Instantiate(m_TutorialShuttleIdPrefab, aTransform, false);
    }

    #endregion

    #region Clicks

    /// <summary>
    /// Affects only markers that already exist; markers created later read
    /// Manager.SpaceMap.MissionMarkersDisplayed instead.
    /// </summary>
    private void SetMissionMarkersDisplayed(bool aDisplayed)
    {
        for (int i = 0; i < m_MissionMarkerList.Count; i++)
        {
            m_MissionMarkerList[i].gameObject.SetActive(aDisplayed);
        }
    }

    private void SetBatteryMarkersDisplayed(bool aDisplayed)
    {
        m_BatteryMarkerContainer.gameObject.SetActive(aDisplayed);
    }
    
    /// <summary>
    /// Only shuttles that currently have a map marker can be found; the launch destination is
    /// always ALPHA_ID, and an unknown id only logs a warning.
    /// </summary>
    private void MoveShuttle(DShuttle aMoveShuttleData)
    {
        Shuttle aFocusedShuttle = GetShuttleById(aMoveShuttleData.Id);
        if (aFocusedShuttle != null)
        {
            Manager.CDCore.BroadcastCommand(CDDispatchId.SPACEMAP_LAUNCH_SHUTTLE, aFocusedShuttle, SpaceMapManager.ALPHA_ID);
        }
        else
        {
            Debug.LogWarning("Move Shuttle: Shuttle not found "+ aMoveShuttleData.Id);
        }
    }

    /// <summary>
    /// Linear search over the markers, returning the first whose shuttle id matches, or null.
    /// </summary>
    private Shuttle GetShuttleById(string aId)
    {
        for (int i = 0; i < m_ShuttleMarkerList.Count; i++)
        {
            if (m_ShuttleMarkerList[i].Shuttle.Id == aId)
            {
                return m_ShuttleMarkerList[i].Shuttle;
            }
        }
        return null;
    }
    
    /// <summary>
    /// m_Params[0] is the panel type and m_Params[1] the clicked item; after the map-specific
    /// handling, the same id and parameters go back out as a report for every panel type, including
    /// ones not handled here.
    /// </summary>
    private void OpenPanel(CDDispatch aCDDispatch)
    {
        EPanel aPanel = (EPanel) aCDDispatch.m_Params[0];
        switch (aPanel)
        {
            case EPanel.SpaceMapMission:
                OpenPanelMissionClicked(aCDDispatch.m_Params);
                break;
            case EPanel.SpaceMapShuttle:
                OpenPanelShuttleClicked(aCDDispatch.m_Params);
                break;
        }
        
        Manager.CDCore.BroadcastReport(aCDDispatch.m_DispatchID, aCDDispatch.m_Params);
    }
    
    /// <summary>
    /// Returns without reporting or focusing when there are no markers or none for this shuttle;
    /// otherwise it reports a tap and focuses with the SubZoneUnlock focus type.
    /// </summary>
    private void OpenPanelShuttleClicked(object[] aParams)
    {
        if (m_ShuttleMarkerList.Count == 0)
        {
            return;
        }

        string aShuttleId = GetShuttleId(aParams[1]);
        ShuttleMarker aShuttleMarker = GetShuttleMarkerById(aShuttleId);
        if (aShuttleMarker == null)
        {
            return;
        }
        Manager.CDCore.BroadcastReport(CDDispatchId.SPACEMAP_SHUTTLE_TAP, aShuttleMarker.Shuttle);
        Manager.CDCore.BroadcastCommand(
                         CDDispatchId.SPACEMAP_CAMERA_FOCUS, 
                         aShuttleMarker.transform, 
                         EFocusType.SubZoneUnlock
        );
    }

    /// <summary>
    /// Gives up silently when a template has no matching active mission; an active mission is
    /// expected to have a marker, since GetMissionMarker can return null and its Data is read right
    /// after.
    /// </summary>
    private void OpenPanelMissionClicked(object[] aParams)
    {
        if (m_MissionMarkerList.Count == 0)
        {
            return;
        }

        Mission aMission = GetMission(aParams[1]);
        if (aMission == null)
        {
            return;
        }
        MissionMarker aMissionMarker = GetMissionMarker(aMission);
        Manager.CDCore.BroadcastReport(CDDispatchId.SPACEMAP_MISSION_TAP, aMissionMarker.Data);
        Manager.CDCore.BroadcastCommand(
                         CDDispatchId.SPACEMAP_CAMERA_FOCUS, aMissionMarker.transform, EFocusType.Mission
        );
    }

    /// <summary>
    /// Matches on the marker's Data against the mission's MissionData using ==, returning the first
    /// match or null.
    /// </summary>
    private MissionMarker GetMissionMarker(Mission aMission)
    {
        for (int i = 0; i < m_MissionMarkerList.Count; i++)
        {
            if (aMission.MissionData == m_MissionMarkerList[i].Data)
            {
                return m_MissionMarkerList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Accepts either a TShuttle template or a Shuttle instance; any other type fails the final
    /// cast with InvalidCastException, and null fails when Id is read.
    /// </summary>
    private string GetShuttleId(object aShuttle)
    {
        TShuttle aTShuttle = aShuttle as TShuttle;
        if (aTShuttle != null)
        {
            return aTShuttle.Id;
        }

        return ((Shuttle) aShuttle).Id;
    }

    /// <summary>
    /// A TMission resolves to the first active mission with the same TemplateId, or null if none;
    /// anything else is cast straight to Mission.
    /// </summary>
    private Mission GetMission(object aMission)
    {
        TMission aTMission = aMission as TMission;
        if (aTMission != null)
        {
            return Manager.Mission.ActiveMissions.Find(x => x.MissionData.TemplateId == aTMission.TemplateId);
        }
        return (Mission) aMission;
    }

    #endregion
    
    #region Shuttles

    /// <summary>
    /// Shuttles docked at alpha get no marker here; only those parked in a subzone do, and that
    /// subzone id must be in m_SubZoneDict or the indexer throws KeyNotFoundException.
    /// </summary>
    private void InitShuttles()
    {
        m_ShuttleMarkerList = new List<ShuttleMarker>();

        List<BaseItem> aItemList = Manager.Inventory.TryGetItems(EItemCategory.Shuttle);
        for (int i = 0; i < aItemList.Count; i++)
        {
            Shuttle aShuttle = aItemList[i] as Shuttle;

            DShuttle aShuttleData = aShuttle.GetData<DShuttle>();
            if (aShuttleData.SubZoneId != SpaceMapManager.ALPHA_ID)
            {
                ShuttleMarker aShuttleMarker =
                    CreateShuttleMarker(aShuttle, m_SubZoneDict[aShuttleData.SubZoneId].Center.position);
                m_ShuttleMarkerList.Add(aShuttleMarker);
            }
        }

        // May add further markers for shuttles currently travelling, since those can have no
        // parked marker.
        CreateShuttleTravelTweens();
    }

    /// <summary>
    /// The marker prefab comes from the asset dictionary by the shuttle's AssetDictKey; it is
    /// parented first and then given a world position, and Init runs after positioning.
    /// </summary>
    private ShuttleMarker CreateShuttleMarker(Shuttle aShuttle, Vector3 aPosition)
    {
        GameObject aGameObject = AssetDictionaryUtil.GetSpaceMapGameObject(aShuttle.Data.AssetDictKey);
        ShuttleMarker aShuttleMarker = Instantiate(aGameObject).GetComponent<ShuttleMarker>();
        aShuttleMarker.transform.SetParent(m_ShuttleMarkerContainer);
        aShuttleMarker.transform.position = aPosition;

        aShuttleMarker.Init(aShuttle);

        return aShuttleMarker;
    }

    /// <summary>
    /// Rebuilds shuttle motion from live TravelShuttleActions: each marker is placed at the
    /// completed fraction of its path and tweened linearly over the remaining time. For example,
    /// 25% complete with 30 s left puts the marker a quarter of the way along and moves it over the
    /// last three quarters in 30 s, so it arrives when the action ends.
    /// </summary>
    private void CreateShuttleTravelTweens()
    {
        List<BaseTimedAction> aTravelShuttleAction = Manager.TimedAction.FindAll(x => x is TravelShuttleAction);
        for (int i = 0; i < aTravelShuttleAction.Count; i++)
        {
            TravelShuttleAction aAction = aTravelShuttleAction[i] as TravelShuttleAction;
            ShuttleMarker aShuttleMarker = GetShuttleMarker(aAction.Shuttle);
            if (aShuttleMarker == null)
            {
                // The zero position is only temporary; the lerp below sets the real position
                // straight away.
                aShuttleMarker = CreateShuttleMarker(aAction.Shuttle, Vector3.zero);
                m_ShuttleMarkerList.Add(aShuttleMarker);
            }

            SubZone aOrigin = GetSubZone(aAction.OriginId);
            // The origin uses the position stored on the action rather than the subzone center,
            // and an id with no SubZone view starts from alpha.
            Vector3 aStartPosition = aOrigin != null ? aAction.OriginPos : m_Alpha.position;
                
            SubZone aDestination = GetSubZone(aAction.DestinationId);
            // An id with no SubZone view, such as a trip back to alpha, ends at the alpha
            // transform.
            Vector3 aEndPosition = aDestination != null? aDestination.Center.position : m_Alpha.position;
                
            aShuttleMarker.transform.position = Vector3.Lerp(
                             aStartPosition, 
                             aEndPosition, 
                             aAction.GetPercentageCompletion()
            );
            aShuttleMarker.transform.DOMove(
                                        aEndPosition,
                                        (float) aAction.GetTimeRemaining().TotalSeconds
                                    )
                                    .SetEase(Ease.Linear) 
                                    .SetId(TWEEN_ID);
        }
    }
    
    /// <summary>
    /// Pausing kills every tagged tween; resuming kills any that are left and rebuilds shuttle
    /// travel from the timed actions, so positions catch up with the real time that passed.
    /// </summary>
    private void OnAppPause(bool aPause)
    {
        if (aPause)
        {
            DOTween.Kill(TWEEN_ID);
            return;
        }
        
        DOTween.Kill(TWEEN_ID);
        CreateShuttleTravelTweens();
    }
    
    /// <summary>
    /// Routes by runtime type; a travel action is either shuttle or probe, the discount check runs
    /// independently, and any other action type is ignored.
    /// </summary>
    private void OnTimedActionAdd(BaseTimedAction aAction)
    {
        if (aAction is TravelShuttleAction)
        {
            OnTravelShuttleActionAdd((TravelShuttleAction) aAction);
        }
        else if (aAction is TravelProbeAction)
        {
            OnTravelProbeActionAdd((TravelProbeAction) aAction);
        }

        if (aAction is MerchantDiscountAction)
        {
            OnMerchantDiscountActionAdd((MerchantDiscountAction) aAction);
        }
    }
    
    /// <summary>
    /// DOKill on the marker's transform stops the tweens that target it, leaving the marker where
    /// it stands.
    /// </summary>
    private void OnTimedActionRemove(BaseTimedAction aAction)
    {
        if (aAction is TravelShuttleAction)
        {
            OnTravelActionRemove((TravelShuttleAction) aAction);
        }
    }

    /// <summary>
    /// Gives the merchant's marker point back to the subzone's MarkerSpawnIndexList so a later
    /// spawn can use it, then destroys the marker and drops it from the list.
    /// </summary>
    private void OnMerchantDiscountActionExpired(MerchantDiscountAction aAction)
    {
        MerchantMarker aMerchantMarker = GetMerchantMarkerById(aAction.MerchantId);
        DSubZone aSuzbone = Manager.SpaceMap.GetSubZone(aAction.SubZoneId);
        aSuzbone.MarkerSpawnIndexList.Add(aAction.MarkerIndex);
        
        Destroy(aMerchantMarker.gameObject);
        
        m_MerchantMarkerList.Remove(aMerchantMarker);
    }

    /// <summary>
    /// Queues a respawn-delay timed action; the merchant's RespawnDelay becomes the fourth
    /// TTimedAction argument, truncated to whole seconds by the int cast, so 90.7 s becomes 90.
    /// </summary>
    private void OnMerchantOfferBought(string aMerchantId, int aOfferIndex, string aSubZoneId)
    {
        TMerchant aMechant = TemplateConfig.GetMerchant(aMerchantId);
        TTimedAction aTimedData = new TTimedAction(0, 0, 0, (int) aMechant.RespawnDelay.TotalSeconds, 0, false, true);
        MerchantRespawnDelayAction aAction = new MerchantRespawnDelayAction(aTimedData, aMerchantId);
        Manager.CDCore.BroadcastCommand(CDDispatchId.TIMED_ACTION_ADD, aAction);
    }

    /// <summary>
    /// Tries a merchant spawn in the subzone of every shuttle marker, so a subzone holding two
    /// shuttles is checked twice; TrySpawnMerchant skips merchants that already have a marker.
    /// </summary>
    private void OnMerchantRespawnDelayOver(MerchantRespawnDelayAction aAction)
    {
        for (int i = 0; i < m_ShuttleMarkerList.Count; i++)
        {
            ShuttleMarker aShuttleMarker = m_ShuttleMarkerList[i];
            TrySpawnMerchant(aShuttleMarker.Shuttle.Data.SubZoneId);
        }
    }

    /// <summary>
    /// Draws a random marker point from the subzone data and stores it on the action, so expiry can
    /// return the point and InitMerchants reuses it after a reload.
    /// </summary>
    private void OnMerchantDiscountActionAdd(MerchantDiscountAction aAction)
    {
        TMerchant aTMerchant = TemplateConfig.GetMerchant(aAction.MerchantId);
        SubZone aSubZone = GetSubZone(aAction.SubZoneId);
        int aMarkerIndex = aSubZone.Data.GetRandomMarkerPoint();
        
        aAction.MarkerIndex = aMarkerIndex;
        
        MerchantMarker aMerchantMarker = CreateMerchantMarker(aTMerchant, aSubZone.MarkerPoints[aMarkerIndex].position);
        aMerchantMarker.MerchantDiscountAction = aAction;
        m_MerchantMarkerList.Add(aMerchantMarker);
    }
    
    /// <summary>
    /// A new marker starts at the computed start position, while an existing one tweens from
    /// wherever it stands, because DOMove begins at the current position; either way it takes the
    /// action's full remaining time.
    /// </summary>
    private void OnTravelShuttleActionAdd(TravelShuttleAction aAction)
    {
        SubZone aOrigin = GetSubZone(aAction.OriginId);
        Vector3 aStartPosition = aOrigin != null ? aAction.OriginPos : m_Alpha.position;
                
        SubZone aDestination = GetSubZone(aAction.DestinationId);
        Vector3 aEndPosition = aDestination != null? aDestination.Center.position : m_Alpha.position;
                
        ShuttleMarker aShuttleMarker = GetShuttleMarker(aAction.Shuttle);
        if (aShuttleMarker == null)
        {
            aShuttleMarker = CreateShuttleMarker(aAction.Shuttle, aStartPosition);
            m_ShuttleMarkerList.Add(aShuttleMarker);
        }

        aShuttleMarker.transform.DOMove(
                                      aEndPosition,
                                      (float) aAction.GetTimeRemaining().TotalSeconds
                                  )
                                  .SetEase(Ease.Linear) 
                                  .SetId(TWEEN_ID);
    }

    /// <summary>
    /// Probes always get a new marker launched from alpha; the destination must be in
    /// m_SubZoneDict.
    /// </summary>
    private void OnTravelProbeActionAdd(TravelProbeAction aAction)
    {
        ProbeMarker aProbeMarker = CreateProbeMarker(aAction.Probe, m_Alpha.position);
        m_ProbeMarkerList.Add(aProbeMarker);
        SubZone aDestination = m_SubZoneDict[aAction.Destination];
        DProbe aProbeData = aAction.Probe.GetData<DProbe>();
        // The random marker point is stored in the probe's data, which InitProbes later uses to
        // place the probe and to rebuild its travel tween.
        aProbeData.MarkerIndex = Manager.SpaceMap.GetSubZone(aAction.Destination).GetRandomMarkerPoint();
        Vector3 aEndPosition = aDestination.MarkerPoints[aProbeData.MarkerIndex].position;
        aProbeMarker.transform.DOMove(
                                  aEndPosition,
                                  (float) aAction.GetTimeRemaining().TotalSeconds
                              )
                              .SetEase(Ease.Linear) 
                              .SetId(TWEEN_ID);
    }

    private void OnTravelActionRemove(TravelShuttleAction aAction)
    {
        ShuttleMarker aShuttleMarker = GetShuttleMarker(aAction.Shuttle);
        aShuttleMarker.transform.DOKill();
    }

    /// <summary>
    /// A shuttle whose data now says alpha loses its marker. A trip ending at alpha restarts energy
    /// regeneration by destroying and then recreating the action; any other destination triggers a
    /// merchant spawn check there.
    /// </summary>
    private void OnTravelShuttleActionComplete(TravelShuttleAction aAction)
    {
        DShuttle aShuttleData = aAction.Shuttle.GetData<DShuttle>();
        if (aShuttleData.SubZoneId == SpaceMapManager.ALPHA_ID)
        {
            ShuttleMarker aShuttleMarker = GetShuttleMarker(aAction.Shuttle);
            Destroy(aShuttleMarker.gameObject);
            m_ShuttleMarkerList.Remove(aShuttleMarker);
        }

        if (aAction.DestinationId == SpaceMapManager.ALPHA_ID)
        {
            aAction.Shuttle.DestroyRegenEnergyAction();
            aAction.Shuttle.CreateRegenEnergyAction();
        }
        else
        {
            TrySpawnMerchant(aAction.DestinationId);
        }
    }

    /// <summary>
    /// Spawns every template merchant in the subzone's zone whose power range includes the
    /// subzone's PowerLevel at both ends and that has no marker yet; for example, power 5 with
    /// range 3 to 5 qualifies. Several merchants can spawn in one call.
    /// </summary>
    private void TrySpawnMerchant(string aSubZoneId)
    {
        TZone aTZone = TSubZone.GetZoneBySubZone(aSubZoneId);
        SubZone aSubZone = GetSubZone(aSubZoneId);

        Dictionary<string, TMerchant> aMerchantDict = TemplateConfig.TemplateMerchants;
        foreach (KeyValuePair<string, TMerchant> aKeyValuePair in aMerchantDict)
        {
            TMerchant aMerchant = aKeyValuePair.Value;
            if (aMerchant.Zone.Id == aTZone.Id
                && aSubZone.Data.PowerLevel >= aMerchant.PowerLevel.Min
                && aSubZone.Data.PowerLevel <= aMerchant.PowerLevel.Max
                && !GetMerchantMarkerById(aMerchant.Id))
            {
                SpawnMerchant(aMerchant, aSubZoneId);
            }
        }
    }

    /// <summary>
    /// The discount action is paused before it is broadcast; the offer duration is truncated to
    /// whole seconds. No marker is made here, because discount markers are created in
    /// OnMerchantDiscountActionAdd on a TIMED_ACTION_ADD report.
    /// </summary>
    private void SpawnMerchant(TMerchant aMerchant, string aSubZoneId)
    {
        TTimedAction aAction = new TTimedAction(0, 0, 0, (int) aMerchant.OfferDuration.TotalSeconds, 0, false, true);
        MerchantDiscountAction aDiscountAction = new MerchantDiscountAction(aAction, aMerchant, aSubZoneId);
        aDiscountAction.Pause();
        Manager.CDCore.BroadcastCommand(CDDispatchId.TIMED_ACTION_ADD, aDiscountAction);
    }
    
    /// <summary>
    /// A shuttle without a marker, such as one docked at alpha, makes the camera focus on alpha
    /// instead.
    /// </summary>
    private void OnPanelCrewSelected(Shuttle aShuttle)
    {
        ShuttleMarker aShuttleMarker = GetShuttleMarker(aShuttle);
        if (aShuttleMarker != null)
        {
            Manager.CDCore.BroadcastReport(CDDispatchId.SPACEMAP_SHUTTLE_TAP, aShuttleMarker.Shuttle);
            Manager.CDCore.BroadcastCommand(
                             CDDispatchId.SPACEMAP_CAMERA_FOCUS, 
                             aShuttleMarker.transform, 
                             EFocusType.Shuttle
            );
        }
        else
        {
            Manager.CDCore.BroadcastCommand(CDDispatchId.SPACEMAP_CAMERA_FOCUS, m_Alpha, EFocusType.Shuttle);
        }
    }

    #endregion

    #region Missions

    /// <summary>
    /// A MarkerIndex of -1 means no point has been assigned yet; a stored index is reused, so a
    /// mission keeps the same spot each time the map opens.
    /// </summary>
    private void InitMissions()
    {
        m_MissionMarkerList = new List<MissionMarker>();

        List<Mission> aMissionDataList = Manager.Mission.ActiveMissions;
        bool aDisplayed = Manager.SpaceMap.MissionMarkersDisplayed;
        for (int i = 0; i < aMissionDataList.Count; i++)
        {
            Mission aMission = aMissionDataList[i];
            MissionMarker aMissionMarker = Instantiate(m_MissionMarkerPrefab);
            aMissionMarker.Data = aMission.MissionData;
            aMissionMarker.transform.SetParent(m_MissionMarkerContainer);
            // Tutorial ids depend on list position, so they are only stable for the order of
            // ActiveMissions at start-up.
            aMissionMarker.TutorialId = string.Format(TUTORIAL_BUTTON_FORMAT, i);
            if (aMission.MarkerIndex == -1)
            {
                DSubZone aSubZone = Manager.SpaceMap.GetSubZone(aMission.MissionData.SubZoneId);
                aMission.MarkerIndex = aSubZone.GetRandomMarkerPoint();
            }

            aMissionMarker.gameObject.SetActive(aDisplayed);

            SubZone aSubZone2 = m_SubZoneDict[aMission.MissionData.SubZoneId];
            aMissionMarker.transform.position = aSubZone2.MarkerPoints[aMission.MarkerIndex].position;

            m_MissionMarkerList.Add(aMissionMarker);
        }
    }

    /// <summary>
    /// Unlike InitMissions, this always draws a fresh marker point and sets no TutorialId.
    /// </summary>
    private void OnMissionAdd(Mission aMission)
    {
        MissionMarker aMissionMarker = Instantiate(m_MissionMarkerPrefab);
        aMissionMarker.Data = aMission.MissionData;
        aMissionMarker.transform.SetParent(m_MissionMarkerContainer);
        aMissionMarker.gameObject.SetActive(Manager.SpaceMap.MissionMarkersDisplayed);

        DSubZone aSubZoneData = Manager.SpaceMap.GetSubZone(aMission.MissionData.SubZoneId);
        aMission.MarkerIndex = aSubZoneData.GetRandomMarkerPoint();

        SubZone aSubZone = m_SubZoneDict[aMission.MissionData.SubZoneId];
        aMissionMarker.transform.position = aSubZone.MarkerPoints[aMission.MarkerIndex].position;

        m_MissionMarkerList.Add(aMissionMarker);
        
        Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND, SoundStringHolder.SPACEMAP_MISSION_APPEARS);
    }

    /// <summary>
    /// An epic mission that ends without completion keeps its marker; every other ended mission
    /// loses it.
    /// </summary>
    private void OnMissionEnd(Mission aMission)
    {
        if (!aMission.MissionData.Completed && aMission.MissionData.Epic)
        {
            return;
        }
        RemoveMissionMarker(aMission.MissionData);
    }

    private void OnMissionExpired(Mission aMission)
    {
        RemoveMissionMarker(aMission.MissionData);
    }
    
    /// <summary>
    /// Expects a marker for this data, because FindIndex returns -1 when none matches and
    /// RemoveAt(-1) throws ArgumentOutOfRangeException.
    /// </summary>
    private void RemoveMissionMarker(DMission aMissionData)
    {
        int aIndex = m_MissionMarkerList.FindIndex(aX => aX.Data == aMissionData);
        Destroy(m_MissionMarkerList[aIndex].gameObject);
        m_MissionMarkerList.RemoveAt(aIndex);
    }

    #endregion

    #region Probes

    /// <summary>
    /// Parked probes go to their stored marker point; probes still travelling are then placed along
    /// the straight line from alpha and tweened for their remaining time.
    /// </summary>
    private void InitProbes()
    {
        m_ProbeMarkerList = new List<ProbeMarker>();

        List<BaseItem> aItemList = Manager.Inventory.TryGetItems(EItemCategory.Probe);
        for (int i = 0; i < aItemList.Count; i++)
        {
            Probe aProbe = aItemList[i] as Probe;
            DProbe aProbeData = aProbe.GetData<DProbe>();
            if (aProbeData.SubZoneId != SpaceMapManager.ALPHA_ID)
            {
                SubZone aSubZone = m_SubZoneDict[aProbeData.SubZoneId];
                ProbeMarker aProbeMarker =
                    CreateProbeMarker(aProbe, aSubZone.MarkerPoints[aProbeData.MarkerIndex].position);
                m_ProbeMarkerList.Add(aProbeMarker);
            }
        }

        List<BaseTimedAction> aTravelProbeActions = Manager.TimedAction.FindAll(aX => aX is TravelProbeAction);
        for (int i = 0; i < aTravelProbeActions.Count; i++)
        {
            TravelProbeAction aAction = aTravelProbeActions[i] as TravelProbeAction;
            ProbeMarker aProbeMarker = GetProbeMarker(aAction.Probe);

            if (aProbeMarker == null)
            {
                aProbeMarker = CreateProbeMarker(aAction.Probe, Vector3.zero);
                m_ProbeMarkerList.Add(aProbeMarker);
            }

            //May not give the best results. But if the game wasn't closed there will be no issue
            //Liner Position
            Vector3 aStartPosition = m_Alpha.position;
            DProbe aProbeData = aAction.Probe.GetData<DProbe>();
            Vector3 aEndPosition = m_SubZoneDict[aAction.Destination].MarkerPoints[aProbeData.MarkerIndex].position;
            // For example, 40% completion places the probe 40% of the way from alpha to its marker
            // point.
            aProbeMarker.transform.position = 
                Vector3.Lerp(aStartPosition, aEndPosition, aAction.GetPercentageCompletion());

            //DOTween
            aProbeMarker.transform.DOMove(
                                          aEndPosition,
                                          (float) aAction.GetTimeRemaining().TotalSeconds
                                      )
                                      .SetEase(Ease.Linear) 
                                      .SetId(TWEEN_ID);
        }
    }

    /// <summary>
    /// Expects the probe to have a marker; the marker is destroyed and removed from the list.
    /// </summary>
    private void OnProbeExpireComplete(ProbeExpireAction aAction)
    {
        ProbeMarker aProbeMarker = GetProbeMarker(aAction.Probe);
        Destroy(aProbeMarker.gameObject);
        m_ProbeMarkerList.Remove(aProbeMarker);
    }
    
    #endregion

    #region Merchants
    
    /// <summary>
    /// Rebuilds one marker for each live MerchantDiscountAction, assigning and storing a random
    /// point only when the action has none (-1).
    /// </summary>
    private void InitMerchants()
    {
        m_MerchantMarkerList = new List<MerchantMarker>();

        List<BaseTimedAction> aMerchantDiscountActions = Manager.TimedAction.FindAll(aX => aX is MerchantDiscountAction);

        for (int i = 0; i < aMerchantDiscountActions.Count; i++)
        {
            MerchantDiscountAction aAction = (MerchantDiscountAction) aMerchantDiscountActions[i];
            
            TMerchant aTMerchant = TemplateConfig.GetMerchant(aAction.MerchantId);
            
            SubZone aSubZone = GetSubZone(aAction.SubZoneId);
            if (aAction.MarkerIndex == -1)
            {
                aAction.MarkerIndex = aSubZone.Data.GetRandomMarkerPoint();
            }

            MerchantMarker aMerchantMarker = CreateMerchantMarker(aTMerchant, aSubZone.MarkerPoints[aAction.MarkerIndex].position);
            aMerchantMarker.MerchantDiscountAction = aAction;
            m_MerchantMarkerList.Add(aMerchantMarker);
        }
    }

    #endregion

    #region Batteries

    /// <summary>
    /// Recreates markers for every active battery of every BatterySpawnAction; if a tutorial is
    /// already playing, the whole container starts hidden.
    /// </summary>
    private void InitBatteries()
    {
        m_BatteryMarkerList = new List<BatteryMarker>();

        List<BaseTimedAction> aActions = Manager.TimedAction.FindAll(aX => aX is BatterySpawnAction);

        for (int i = 0; i < aActions.Count; i++)
        {
            BatterySpawnAction aAction = (BatterySpawnAction) aActions[i];

            for (int j = 0; j < aAction.ActiveBatteries.Count; j++)
            {
                CreateBatteryMarker(aAction.ActiveBatteries[j]);
            }
        }

        if (Manager.Tutorial.IsTutorialPlaying)
        {
            SetBatteryMarkersDisplayed(false);
        }
    }

    private void OnBatteryAdd(Battery aBattery)
    {
        CreateBatteryMarker(aBattery);
    }

    /// <summary>
    /// Does nothing when no marker matches. Otherwise it returns an assigned marker point to the
    /// subzone's spawn list, unlists the marker and queues the energy gain for the subzone's
    /// shuttle.
    /// </summary>
    private void OnBatteryCollected(Battery aBattery)
    {
        BatteryMarker aBatteryMarker = m_BatteryMarkerList.Find(x => x.Battery == aBattery);
        
        if (aBatteryMarker)
        {
            DSubZone aSubZone = Manager.SpaceMap.GetSubZone(aBattery.BatteryData.SubZoneId);
            
            if (aBattery.MarkerIndex != -1)
            {
                aSubZone.MarkerSpawnIndexList.Add(aBattery.MarkerIndex);
            }

            m_BatteryMarkerList.Remove(aBatteryMarker);

            ShuttleMarker aShuttleMarker = GetShuttleMarker(aSubZone.Shuttle);
            // Converts the marker's recharge delay in seconds to whole milliseconds, e.g. 1.25 s
            // becomes 1250; with no shuttle marker the delay is 0.
            int aMilliSeconds = aShuttleMarker != null ? (int) (aBatteryMarker.GetRechargeDelay(aShuttleMarker.transform.position) * 1000f) : 0;
            
            ModifyEnergyAction aAction = new ModifyEnergyAction(
                    new TTimedAction(0, 0, 0, 0, aMilliSeconds, false, true), 
                    aBattery.BatteryData.EnergyRestored, 
                    aSubZone.Shuttle);
            
            Manager.CDCore.BroadcastCommand(CDDispatchId.TIMED_ACTION_ADD, aAction);
            
            // The effect flies toward the shuttle when it has a marker, otherwise it plays in
            // place with a warning.
            if (aShuttleMarker != null)
            {
                aBatteryMarker.DoCollectionEffect(aShuttleMarker.transform.position);
            }
            else
            {
                Debug.LogWarning("No ShuttleMarker for battery collection");
                aBatteryMarker.DoCollectionEffect(aBatteryMarker.transform.position);
            }
        }
    }
    
    /// <summary>
    /// Feedback plays only when a live marker exists for the battery; the full-energy case below
    /// follows the same rule.
    /// </summary>
    private void OnBatteryCollectionFailedNoShuttle(Battery aBattery)
    {
        BatteryMarker aBatteryMarker = m_BatteryMarkerList.Find(x => x.Battery == aBattery);
        
        if (aBatteryMarker)
        {
            aBatteryMarker.DoNoShuttleEffect();
        }
    }

    private void OnBatteryCollectionFailedFullEnergy(Battery aBattery)
    {
        BatteryMarker aBatteryMarker = m_BatteryMarkerList.Find(x => x.Battery == aBattery);
        
        if (aBatteryMarker)
        {
            aBatteryMarker.DoFullEnergyEffect();
        }
    }

    /// <summary>
    /// Assigns and stores a random point only when the battery has none (-1); the subzone id must
    /// resolve to a SubZone view.
    /// </summary>
    private void CreateBatteryMarker(Battery aBattery)
    {
        SubZone aSubZone = GetSubZone(aBattery.BatteryData.SubZoneId);

        if (aBattery.MarkerIndex == -1)
        {
            aBattery.MarkerIndex = aSubZone.Data.GetRandomMarkerPoint();
        }

        // Uses AssetDictionaryUtil.GetGameObject rather than the space map variant, spawning at
        // the marker point with no rotation.
        BatteryMarker aBatteryMarker = Instantiate(AssetDictionaryUtil.GetGameObject(aBattery.BatteryData.AssetDictKey), 
                    aSubZone.MarkerPoints[aBattery.MarkerIndex].position, Quaternion.identity)
                    .GetComponent<BatteryMarker>();
        // Setting parent this way keeps the world position given at instantiation.
        aBatteryMarker.transform.parent = m_BatteryMarkerContainer;
        aBatteryMarker.Battery = aBattery;

        m_BatteryMarkerList.Add(aBatteryMarker);
    }

    #endregion
    
    private void OnTouchTap(TouchExt aTouch)
    {
        // Ignores taps while map input is disabled, when there is no touch, over UI, or with no
        // main camera.
        if (!Manager.SpaceMap.InputEnabled
            || aTouch == null 
            || aTouch.IsOverUI() 
            || Camera.main == null)
        {
            return;
        }
        
        // A z of 1 makes ScreenToWorldPoint return the point 1 unit in front of the camera under
        // the touch, and the ray runs from the camera through it.
        Vector3 aTouchPosition = new Vector3(aTouch.Position.x, aTouch.Position.y, 1f);

        Vector3 aOrigin = Camera.main.ScreenToWorldPoint(aTouchPosition);
        Vector3 aDirection = aOrigin - Camera.main.transform.position;
        Ray aRay = new Ray(aOrigin, aDirection);

        RaycastHit aRaycastHit;
        // The return value is not read; on a miss the hit struct keeps a null collider, which the
        // next check relies on.
        Physics.Raycast(aRay, out aRaycastHit, Mathf.Infinity);

        if (aRaycastHit.collider == null)
        {
            Manager.CDCore.BroadcastReport(CDDispatchId.SPACEMAP_DESELECT);
            return;
        }

        // Only the first hit counts, and its layer chooses the report; a battery tap reports
        // without moving the camera.
        if (aRaycastHit.collider.gameObject.layer == LayerMask.NameToLayer("SubZone"))
        {
            Manager.CDCore.BroadcastReport(CDDispatchId.SPACEMAP_SUBZONE_TAP, aRaycastHit.transform.GetComponent<SubZone>());
            Manager.CDCore.BroadcastCommand(CDDispatchId.SPACEMAP_CAMERA_FOCUS, aRaycastHit.transform, EFocusType.SubZone);
            Manager.CDCore.BroadcastCommand(CDDispatchId.PLAYSOUND, SoundStringHolder.SPACEMAP_SUBZONE_SELECTED);
        }
        else if (aRaycastHit.collider.gameObject.layer == LayerMask.NameToLayer("Mission"))
        {
            Manager.CDCore.BroadcastReport(CDDispatchId.SPACEMAP_MISSION_TAP, aRaycastHit.transform.GetComponent<MissionMarker>().Data);
            Manager.CDCore.BroadcastCommand(CDDispatchId.SPACEMAP_CAMERA_FOCUS, aRaycastHit.transform, EFocusType.Mission);
        }
        else if (aRaycastHit.collider.gameObject.layer == LayerMask.NameToLayer("Shuttle"))
        {
            Manager.CDCore.BroadcastReport(CDDispatchId.SPACEMAP_SHUTTLE_TAP, aRaycastHit.transform.GetComponent<ShuttleMarker>().Shuttle);
            Manager.CDCore.BroadcastCommand(CDDispatchId.SPACEMAP_CAMERA_FOCUS, aRaycastHit.transform, EFocusType.Shuttle);
        }
        else if (aRaycastHit.collider.gameObject.layer == LayerMask.NameToLayer("Merchant"))
        {
            Manager.CDCore.BroadcastReport(CDDispatchId.SPACEMAP_MERCHANT_TAP, aRaycastHit.transform.GetComponent<MerchantMarker>().Merchant);
            Manager.CDCore.BroadcastCommand(CDDispatchId.SPACEMAP_CAMERA_FOCUS, aRaycastHit.transform, EFocusType.Shuttle);
        }
        else if (aRaycastHit.collider.gameObject.layer == LayerMask.NameToLayer("Battery"))
        {
            Manager.CDCore.BroadcastReport(CDDispatchId.SPACEMAP_BATTERY_TAP, aRaycastHit.transform.GetComponent<BatteryMarker>().Battery);
        }
    }

    /// <summary>
    /// Parents the marker, sets its world position, then calls Init with the template.
    /// </summary>
    private MerchantMarker CreateMerchantMarker(TMerchant aMerchant, Vector3 aPosition)
    {
        MerchantMarker aMerchantMarker = Instantiate(m_MerchantMarkerPrefab);
        aMerchantMarker.transform.SetParent(m_MerchantMarkerContainer);
        aMerchantMarker.transform.position = aPosition;

        aMerchantMarker.Init(aMerchant);

        return aMerchantMarker;
    }

    /// <summary>
    /// Parents the marker, sets its world position, then calls Init with the probe.
    /// </summary>
    private ProbeMarker CreateProbeMarker(Probe aProbe, Vector3 aPosition)
    {
        ProbeMarker aProbeMarker = Instantiate(m_ProbeMarkerPrefab);
        aProbeMarker.transform.SetParent(m_ProbeMarkerContainer);
        aProbeMarker.transform.position = aPosition;

        aProbeMarker.Init(aProbe);

        return aProbeMarker;
    }

    /// <summary>
    /// Each subzone and zone view is paired with manager data by its Id; Dictionary.Add throws
    /// ArgumentException if two views resolve to the same id.
    /// </summary>
    private void InitZones()
    {
        m_SubZoneDict = new Dictionary<string, SubZone>();
        m_ZoneDict = new Dictionary<string, Zone>();
        
        for (int i = 0; i < m_SubZoneList.Length; i++)
        {
            DSubZone aData = Manager.SpaceMap.GetSubZone(m_SubZoneList[i].Id);
            m_SubZoneDict.Add(aData.Id, m_SubZoneList[i]);
            m_SubZoneList[i].SetData(aData);
        }

        m_Crossfaders = new UICrossfadeLink[m_ZoneList.Length];
        for (int i = 0; i < m_ZoneList.Length; i++)
        {
            DZone aData = Manager.SpaceMap.GetZone(m_ZoneList[i].Id);
            m_ZoneDict.Add(aData.Id, m_ZoneList[i]);

            // GetComponentInParent also checks the zone's own object before its parents.
            m_Crossfaders[i] = m_ZoneList[i].GetComponentInParent<UICrossfadeLink>();
            m_ZoneList[i].SetData(aData);
        }
    }

    /// <summary>
    /// Returns null for unknown ids instead of throwing; travel code uses that null to fall back to
    /// alpha.
    /// </summary>
    private SubZone GetSubZone(string aId)
    {
        return m_SubZoneDict.ContainsKey(aId) ? m_SubZoneDict[aId] : null;
    }

    #region Get Markers

    /// <summary>
    /// The marker lookups are linear searches returning the first match or null.
    /// </summary>
    private ShuttleMarker GetShuttleMarker(Shuttle aShuttle)
    {
        return m_ShuttleMarkerList.Find(aX => aX.Shuttle == aShuttle);
    }

    private ShuttleMarker GetShuttleMarkerById(string aShuttleId)
    {
        return m_ShuttleMarkerList.Find(aX => aX.Shuttle.Id == aShuttleId);
    }

    private MerchantMarker GetMerchantMarkerById(string aMerchantId)
    {
        return m_MerchantMarkerList.Find(aX => aX.Merchant.Id == aMerchantId);
    }

    private ProbeMarker GetProbeMarker(Probe aProbe)
    {
        return m_ProbeMarkerList.Find(aX => aX.Probe == aProbe);
    }

    #endregion

}
