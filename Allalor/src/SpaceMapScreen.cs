/*
 * Drives the space map screen. Setup announces the map, builds the crew, subzone, mission and
 * shuttle panels, focuses an optional startup shuttle and then each newly unlocked subzone. Tap
 * reports fill one panel and open it through its toggle; toggles drive the panel animator and keep
 * at most one space-map back-button handle registered. Starting a mission may first pass through a
 * new-race popup or a dialogue, with m_LastSelectedMission carrying the choice across those steps
 * until StartMission clears it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Space map screen. Taps on subzones, missions and shuttles open one detail panel each, a tap on
/// a merchant its special offer popup. Each open panel registers a back-button handle so Back
/// folds it away.
/// </summary>
public class SpaceMapScreen : BaseScreen {
  //Enum
  public enum EToggleId : int {
    /// <summary>
    /// Values match PanelToggle.m_Id entries; OnDeselect walks every value to close all panels.
    /// </summary>
    Subzone,
    Mission,
    Shuttle,
  }

  //Structures
  [Serializable]
  public struct PanelToggle {
    /// <summary>
    /// Inspector entry tying a toggle and its animator to one panel id.
    /// </summary>
    public AllalorToggle  m_Toggle;
    public Animator     m_Animator;
    public EToggleId    m_Id;
  }

  //Serialized Fields
  [SerializeField]
  private PanelCrew         m_PanelCrew; 
  [SerializeField]
  private PanelShuttle      m_PanelShuttle; 
  [SerializeField]
  private PanelMission      m_PanelMission; 
  [SerializeField]
  private PanelSubZone      m_PanelSubZone; 
  [SerializeField]
  private List<PanelToggle> m_PanelToggleList; 

  //Private Fields
  private Shuttle           m_LastSelectedShuttle;
  /// <summary>
  /// The last tapped shuttle, subzone and mission; the panel buttons act on these rather than on
  /// arguments.
  /// </summary>
  private SubZone           m_LastSelectedSubZone;
  private DMission          m_LastSelectedMission;
  

  [UnityEngine.Header("Tutorial")]
  public AutoStartTutorial m_MissionTutorial;
  
  public override void Setup( object aInfo ) {
    //Base
    base.Setup(aInfo);

    //Reports
    Manager.CDCore.BroadcastCommand( CDDispatchId.SPACEMAP_SHOW );

    //Panel Displays
    CreateCrewPanelDisplay();
    CreateSubZonePanelDisplay();
    CreateMissionPanelDisplay();
    CreateShuttlePanelDisplay();

    //Screen Specifics
    ExecuteScreenArgs(aInfo);

    //Animation : Focus
    this.TryFocusNewUnlockedSubzone();
  }

  private void TryFocusNewUnlockedSubzone()
  {
    //Animate the new unlocked subzone, unread by client
	List<DSubZone> listNewUnlockedSubzone = Manager.SpaceMap.GetNewUnlockedSubZones();
	// Broadcasts one focus command for each unlocked subzone the player has not yet seen.
	for (int i = 0; i < listNewUnlockedSubzone.Count; i++)
	{
      Manager.CDCore.BroadcastCommand( CDDispatchId.SPACEMAP_FOCUS_NEW_UNLOCKED_SUBZONE, listNewUnlockedSubzone[i] );
	}
  }

  private void ExecuteScreenArgs(object aInfo)
  {
    string startupShuttleId = string.Empty;
    if ( null != aInfo )
    {
      // Only args[0] is read, as a shuttle id string; a null aInfo or an empty array leaves the id
      // empty, and no focus is sent.
      object[] args = aInfo as object[];
      if ( 0 < args.Length )
      {
        startupShuttleId = (string)args[0];
      }
    }

    if (startupShuttleId != string.Empty)
    {
      Manager.CDCore.BroadcastCommand(CDDispatchId.SPACEMAP_FOCUS_SHUTTLE, startupShuttleId);
    }
  }

  private void OnDisable() 
  {
    // Closing every panel when disabled also removes their back-button handles.
    this.OnDeselect();
  }

  public override void Close() {
    // SPACEMAP_HIDE is broadcast before base.Close, pairing the SPACEMAP_SHOW sent in Setup.
    Manager.CDCore.BroadcastCommand( CDDispatchId.SPACEMAP_HIDE );
    base.Close();
  }

  public override void OnReport( CDDispatch aCDDispatch ) {
    switch ( aCDDispatch.m_DispatchID ) {
      case CDDispatchId.SPACEMAP_SUBZONE_TAP :
        // Each tap fills its panel with the tapped item before switching that panel's toggle on.
        SubZone subZone = (SubZone)aCDDispatch.m_Params[0];
        this.UpdateSubzonePanelDisplay( subZone );
        this.TogglePanel( EToggleId.Subzone );
        break;

      case CDDispatchId.SPACEMAP_MISSION_TAP :
        DMission mission = (DMission)aCDDispatch.m_Params[0];
        this.UpdateMissionPanelDisplay( mission );
        this.TogglePanel( EToggleId.Mission );
        break;

      case CDDispatchId.SPACEMAP_SHUTTLE_TAP :
        Shuttle shuttle = (Shuttle)aCDDispatch.m_Params[0];
        this.UpdateShuttlePanelDisplay( shuttle );
        this.TogglePanel( EToggleId.Shuttle );
        break;

      case CDDispatchId.SPACEMAP_MERCHANT_TAP :
        // A merchant tap opens the special offer popup for that merchant and leaves the panels as
        // they are.
        Manager.CDCore.BroadcastCommand( CDDispatchId.SCREEN_OPEN, EScreen.PopupSpecialOffer, (TMerchant)aCDDispatch.m_Params[0] );
        break;

      case CDDispatchId.SPACEMAP_BATTERY_TAP :
        break;

      case CDDispatchId.SPACEMAP_DESELECT :
        this.OnDeselect();
        break;

      // React to screens Events
      case CDDispatchId.TIMED_ACTION_ADD :
        OnTimedActionAdd( (BaseTimedAction)aCDDispatch.m_Params[0] );
        break;
      
      case CDDispatchId.TRAVEL_SHUTTLE_COMPLETE :
        OnTravelShuttleComplete( (TravelShuttleAction)aCDDispatch.m_Params[0] );
        break;

      case CDDispatchId.MISSION_START :
        OnMissionStart( (Mission)aCDDispatch.m_Params[0] );
        break;
      case CDDispatchId.MISSION_EXPIRED :
        {
          Mission expiredMission = (Mission)aCDDispatch.m_Params[ 0 ];
          OnMissionExpired( expiredMission );
        }
        break;

      case CDDispatchId.DIALOGUE_END :
        OnDialogEnd( (string)aCDDispatch.m_Params[ 0 ] );
        break;

      case CDDispatchId.SCREEN_CLOSE:
        this.OnScreenClose(aCDDispatch);
        break;
    }
  }

  public override void OnCommand(CDDispatch aCDDispatch)
  {
    if (aCDDispatch.m_DispatchID == CDDispatchId.EXECUTE_BACK_BUTTON_CODE)
    {
      this.ManageSubMenuBackButtonAction((EBackButtonHandle)aCDDispatch.m_Params[0] /*aBackButtonId*/);
    }

    base.OnCommand(aCDDispatch);
  }

  private void OnScreenClose(CDDispatch aCDDispatch)
  {
    BaseScreen screenClosed     = (BaseScreen)aCDDispatch.m_Params[0];
    // Reacts only to the new-race popup opened by BtnStartMission; when it closes, the deferred
    // mission plays its start dialogue, or starts directly if the dialogue id is empty or the text
    // NULL.
    if (screenClosed.ScreenType != EScreen.PopupNewRace){return;}

    if ( string.IsNullOrEmpty(m_LastSelectedMission.StartDialogId) == false && m_LastSelectedMission.StartDialogId != "NULL")
    {
      StartMissionDialog();
    }
    else
    {
      StartMission();
    }
  }

  private void OnDeselect() 
  {
    foreach ( EToggleId id in Enum.GetValues( typeof ( EToggleId ) ) ) 
    {
      this.TogglePanel( id, false );
    }
  }

  private void TogglePanel( EToggleId aId, bool aIsOn = true ) 
  {
    // List.Find on a struct list returns a default PanelToggle when no entry matches; its null
    // toggle makes this call a no-op.
    PanelToggle toggle = m_PanelToggleList.Find( ( aX ) => aX.m_Id == aId );
    if ( toggle.m_Toggle == null ) 
    {
      return;
    }
    toggle.m_Toggle.isOn = aIsOn;

    SubMenuBackButtonManagement(aId, aIsOn);
  }

  private void SubMenuBackButtonManagement(EToggleId aId, bool aIsOn)
  {
    //Reset All Back Button concerning space Map
    this.ResetSubMenuBackButton();
    
    // With every handle just removed, at most one space-map panel handle stays registered, e.g.
    // opening Shuttle after Mission drops the Mission handle.
    switch (aId)
    {
      case EToggleId.Mission:
        this.ManageSubMenuBackButtonScript(aIsOn, EBackButtonHandle.MissionSpaceMapSubScreen);
        break;
      
      case EToggleId.Shuttle:
        this.ManageSubMenuBackButtonScript(aIsOn, EBackButtonHandle.ShuttleSpaceMapSubScreen);
        break;

      case EToggleId.Subzone:
        this.ManageSubMenuBackButtonScript(aIsOn, EBackButtonHandle.SubZoneSpaceMapSubScreen);
        break;
    }
  }

  private void ResetSubMenuBackButton()
  {
    this.ManageSubMenuBackButtonScript(false, EBackButtonHandle.MissionSpaceMapSubScreen);
    this.ManageSubMenuBackButtonScript(false, EBackButtonHandle.ShuttleSpaceMapSubScreen);
    this.ManageSubMenuBackButtonScript(false, EBackButtonHandle.SubZoneSpaceMapSubScreen);
  }

  private void ManageSubMenuBackButtonScript(bool aIsOn, EBackButtonHandle aId)
  {
    if (aIsOn)
    {
      // Registered with Medium priority; removal must pass the same id and priority.
      Manager.BackButtonManager.AddSubMenuBackButton(this.gameObject, aId, BackButtonHandle.EBackButtonPriority.Medium);
    }
    else
    {
      Manager.BackButtonManager.RemoveSubMenuBackButton(aId, BackButtonHandle.EBackButtonPriority.Medium);
    }
  }

  private void ManageSubMenuBackButtonAction(EBackButtonHandle aId)
  {
    //FTEStep8 : Call deselect to fold back the panel.
    System.Action fteCallDeselectAction = null;
    // Panel handles fold the panels through a SPACEMAP_DESELECT report, the SpaceMapScreen handle
    // asks to quit, and any other handle does nothing.
    switch (aId)
    {
      case EBackButtonHandle.MissionSpaceMapSubScreen:
      case EBackButtonHandle.ShuttleSpaceMapSubScreen:
      case EBackButtonHandle.SubZoneSpaceMapSubScreen:
        fteCallDeselectAction = this.ReportDeselect;
        break;

      case EBackButtonHandle.SpaceMapScreen:
        fteCallDeselectAction = this.ExecuteMainBackButton;
        break;
    }

    if (fteCallDeselectAction != null)
    {
      bool isBackButtonUnlocked = Manager.FeaturesUnlock.IsFeatureUnlocked(EGameFeature.BackButton);
      // While the back-button feature is locked, every handled id shows the quit confirmation
      // instead of folding a panel.
      if (isBackButtonUnlocked == false)
      {
        fteCallDeselectAction = this.ExecuteMainBackButton;
      }

      fteCallDeselectAction();
    }
  }

  private void ReportDeselect()
  {
    Manager.CDCore.BroadcastReport(CDDispatchId.SPACEMAP_DESELECT);
  }

  private void ExecuteMainBackButton()
  {
    Manager.BackButtonManager.ShowQuitGameConfirmation();
  }

  // Reactions:

  private void OnDialogEnd( string aDialogId ) {
    // Starts the mission once its own start dialogue ends; because StartMission clears the
    // selection, later dialogue ends are ignored.
    if ( m_LastSelectedMission != null && m_LastSelectedMission.StartDialogId == aDialogId ) {
      this.StartMission();
    }
  }

  private void OnTimedActionAdd( BaseTimedAction aAction ) {
    TravelShuttleAction action = aAction as TravelShuttleAction;
    if ( action == null ) {
      return;
    }

    // Play Sound
    if ( action.OriginId == SpaceMapManager.ALPHA_ID ) {
      // Launch sound only for shuttle travel leaving the alpha subzone; other timed actions return
      // early above.
      Manager.CDCore.BroadcastCommand( CDDispatchId.PLAYSOUND, SoundStringHolder.SPACEMAP_SHUTTLE_LAUNCH );
    }
  }

  private void OnTravelShuttleComplete( TravelShuttleAction aAction ) {
    // Play Sound
    if ( aAction.DestinationId != SpaceMapManager.ALPHA_ID ) {
      // Scan sound for arrivals anywhere but alpha.
      Manager.CDCore.BroadcastCommand( CDDispatchId.PLAYSOUND, SoundStringHolder.SPACEMAP_SCAN );
    }
  }

  private void OnMissionStart( Mission aMission ) {
    // Compares the started mission's data with the selection, so only the panel showing that
    // mission closes.
    if ( m_LastSelectedMission == aMission.MissionData ) {
      this.CloseMissionPanel();
    }
  }

  private void OnMissionExpired( Mission aMission ) {
    // An expiring selected mission folds every panel through the deselect report.
    if ( m_LastSelectedMission == aMission.MissionData ) {
      this.ReportDeselect();
    }
  }

  private void CloseMissionPanel() {
    this.TogglePanel( EToggleId.Mission, false );
  }

  // Draw UI:

  private void CreateSubZonePanelDisplay() {
    m_PanelSubZone.CreateDisplay();
  }

  private void UpdateSubzonePanelDisplay( SubZone aSubZone ) {
    // Cache
    m_LastSelectedSubZone = aSubZone;
    m_PanelSubZone.UpdateDisplay( aSubZone.Data );
  }

  private void CreateCrewPanelDisplay() {
    m_PanelCrew.CreateDisplay();
  }

  private void CreateMissionPanelDisplay() {
    m_PanelMission.CreateDisplay();
  }

  private void UpdateMissionPanelDisplay( DMission aMissionData ) {
    // Cache
    m_LastSelectedMission                     = aMissionData;

    // The panel receives the start and recall-shuttle callbacks, both acting on
    // m_LastSelectedMission; the mission tutorial is tried only when no other tutorial is playing.
    m_PanelMission.UpdateDisplay( aMissionData, BtnStartMission_OnClick, OnRecallShuttleEnergyPopup );

    // Tutorial Test
    if ( !Manager.Tutorial.IsTutorialPlaying )
      m_MissionTutorial.TryStartTutorial();
  }

  private void CreateShuttlePanelDisplay() {
    m_PanelShuttle.CreateDisplay();
  }

  private void UpdateShuttlePanelDisplay( Shuttle aShuttle ) {
    // Cache
    m_LastSelectedShuttle = aShuttle;
    m_PanelShuttle.UpdateDisplay( aShuttle );
  }

  private void StartMission() {
    Manager.CDCore.BroadcastCommand( CDDispatchId.PLAYSOUND, SoundStringHolder.MISSION_START );
    // Sends the mission with the shuttle of its subzone, then clears the selection.
    Manager.CDCore.BroadcastCommand( CDDispatchId.MISSION_START, m_LastSelectedMission, Manager.SpaceMap.GetSubZone(m_LastSelectedMission.SubZoneId).Shuttle );
    m_LastSelectedMission = null;
  }

  private void StartMissionDialog()
  {
    // Opens the dialogue; OnDialogEnd starts the mission when this dialogue id finishes.
    TDialogueConfig dialogueConfig = TemplateConfig.GetDialogue(m_LastSelectedMission.StartDialogId);
    Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.DialogueScreen, dialogueConfig);
  }

  // Button Events:
  public void TogglePanel_OnValueChange( AllalorToggle aToggle ) {
    PanelToggle panel = m_PanelToggleList.Find( ( aPanel ) => aPanel.m_Toggle == aToggle );
    // The toggle's new state picks the sound and animator flag: off plays the outro and hides the
    // panel, on plays the intro and shows it; the state is then reported with the panel id.
    Manager.CDCore.BroadcastCommand( CDDispatchId.PLAYSOUND, ( ( !panel.m_Toggle.isOn ) ? SoundStringHolder.SCREEN_POPUP_OUTRO : SoundStringHolder.SCREEN_POPUP_INTRO) );
    panel.m_Animator.SetBool( "IsVisible", panel.m_Toggle.isOn );
    Manager.CDCore.BroadcastReport( CDDispatchId.SPACEMAP_PANEL_TOGGLE, panel.m_Id, panel.m_Toggle.isOn );
  }

  // Mission

  public void BtnStartMission_OnClick()
  {
    // The panels fold first, but the selection stays set for the paths below.
    this.ReportDeselect();

    bool isRaceAlreadyDiscovered = Manager.Race.IsRaceDiscovered(m_LastSelectedMission.RaceId);
    if (isRaceAlreadyDiscovered == false)
    {
      // An undiscovered race opens its popup and is marked discovered; the dialogue or mission
      // start waits for OnScreenClose of that popup.
      Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.PopupNewRace, m_LastSelectedMission.RaceId);

      Manager.CDCore.BroadcastCommand(CDDispatchId.RACE_DISCOVER, m_LastSelectedMission.RaceId);
    }
    else 
    {
      // Check if there is a dialog to be played
      if ( string.IsNullOrEmpty( m_LastSelectedMission.StartDialogId ) == false 
        && m_LastSelectedMission.StartDialogId != "NULL" ) 
      {
        TDialogueConfig dialogueConfig = TemplateConfig.GetDialogue(m_LastSelectedMission.StartDialogId);
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.DialogueScreen, dialogueConfig);
      }
      else 
      {
        // Send Shuttle
        this.StartMission();
      }
    }
  }

  private void OnRecallShuttleEnergyPopup()
  {
    // Recalls the shuttle of the selected mission's subzone, then folds the panels.
    Manager.CDCore.BroadcastCommand(CDDispatchId.SPACEMAP_SHUTTLE_RECALL, Manager.SpaceMap.GetSubZone(m_LastSelectedMission.SubZoneId).Shuttle);

    this.ReportDeselect();
  }

  // Probe

  public void BtnLaunchProbe_OnClick() {
    Manager.CDCore.BroadcastCommand( CDDispatchId.PLAYSOUND, SoundStringHolder.SPACEMAP_PROBE_LAUNCH );
    
    Probe  probe = null;
    // Takes the first inventory probe whose subzone is alpha as the one to launch.
    List< BaseItem > probes = Manager.Inventory.TryGetItems(EItemCategory.Probe);
    for (int i = 0; i < probes.Count; i++)
    {
      Probe probeItem = probes[i] as Probe;
      var probeItemData = probeItem.GetData<DProbe>();
      if (probeItemData.SubZoneId == SpaceMapManager.ALPHA_ID )
      {
        probe = probeItem;

        break;
      }
    }

    // The travel time from the probe to the selected subzone fills the timed action's fourth
    // argument; TIMED_ACTION_ADD is broadcast with it, and the subzone panel is redrawn
    // afterwards.
    TTimedAction timedAction = new TTimedAction(0, 0, 0, Manager.SpaceMap.GetTravelTime(probe, m_LastSelectedSubZone.Id), 0, false, true);
    TravelProbeAction action = new TravelProbeAction(timedAction, probe, m_LastSelectedSubZone.Id);
    Manager.CDCore.BroadcastCommand( CDDispatchId.TIMED_ACTION_ADD, action );

    // Update Display
    this.UpdateSubzonePanelDisplay( m_LastSelectedSubZone );
  }

  // Shuttle
  public void BtnAssignShuttle_OnClick() {
    // Opens crew assignment for the selected subzone and folds the panels.
    Manager.CDCore.BroadcastCommand( CDDispatchId.SCREEN_OPEN, EScreen.AssignCrew, m_LastSelectedSubZone );
    this.ReportDeselect();
  }

  public void BtnRecall_OnClick() {
    // Recalls the last tapped shuttle, then folds the panels.
    Manager.CDCore.BroadcastCommand( CDDispatchId.SPACEMAP_SHUTTLE_RECALL, m_LastSelectedShuttle );
    this.ReportDeselect();
  }


} // class
