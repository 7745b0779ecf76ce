/*
 * Turns game dispatches into analytics calls on the Spil SDK. The manager publishes itself in the
 * static Manager registry and, during Init, subscribes to CDCore as a report listener; from then
 * on each dispatch reaches OnReport, which wraps ProcessOnReport so a failing case is logged
 * instead of propagated. ProcessOnReport switches on the dispatch ID, unpacks the untyped m_Params
 * array by position and cast, and builds flat or nested dictionaries or Spil tracking objects. It
 * sends at most one SDK call per dispatch, except grid sales, which send one per sold position.
 * Inventory quantities and the active screen are read live from other managers when the dispatch
 * is handled, and TrackStartingKit reports a whole starting inventory in one wallet call.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using SpilGames.Unity.Core;
using SpilGames.Unity.Base.Implementations;
using SpilGames.Unity;
using SpilGames.Unity.Helpers.GameData;
using SpilGames.Unity.Json;
using UnityEngine.Purchasing;
using Newtonsoft.Json;
using Allalor.Igloo;

/// <summary>
/// Plugged into the manager system through AbstractManager, it receives dispatches through the
/// ICDReportListener callback OnReport. Beyond the two Inspector flags it holds no tracking state
/// of its own; everything it sends is derived from the dispatch and from other managers at call
/// time.
/// </summary>
public class EventTrackingManager : AbstractManager, ICDReportListener {
  public enum EEnvironment
  {
    ENV_DEV = 0,
    ENV_LIVE = 1,
    ENV_LOCAL_CONFIG = 2,
  }

  /// <summary>
  /// When set in the Inspector, ProcessOnReport logs the ID of every dispatch it receives before
  /// the switch filters it, which shows which IDs reach this listener.
  /// </summary>
  [SerializeField]
  private bool m_IsDebugMode;

  /// <summary>
  /// When set, ProcessOnReport returns before doing anything, so no analytics call is made for any
  /// dispatch. TrackStartingKit does not read this flag and still sends.
  /// </summary>
  [SerializeField]
  private bool m_IgnoreMode;

  /// <summary>
  /// Publishes this instance as Manager.EventTracking and then announces to CDCore that
  /// registration has ended, so Manager.CDCore has to be assigned before this runs.
  /// </summary>
  public override void Register() {
    Manager.EventTracking = this;
    Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, "EventTrackingManager");
  }

	/// <summary>
	/// Startup coroutine. It reassigns Manager.EventTracking, adds this listener to CDCore and
	/// waits for the base initialization, and only then broadcasts MANAGER_READY_TO_RUN, so the
	/// ready report always comes after the base Init has finished.
	/// </summary>
	public override IEnumerator Init() {
    Manager.EventTracking = this;
    // When CDCore is missing this logs an error and waits one frame, then carries on to the
    // Register call below.
    if (Manager.CDCore == null) {
      Debug.LogError(gameObject.name+" - CDCore must be registered to the Master manager.");
      yield return null;
    }
    // Adds this object as a report listener on CDCore, which is the source of the OnReport calls.
    Manager.CDCore.Register(this);

    yield return base.Init();

    //// Reporting initialization over
    Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, "EventTrackingManager");
  }

  public override void PostInit() {}

  /// <summary>
  /// Entry point from CDCore. Any exception thrown while unpacking parameters or calling the SDK is
  /// caught here and logged with its stack trace, so it does not propagate back to the caller.
  /// Examples are an InvalidCastException from a wrongly typed m_Params entry or an
  /// IndexOutOfRangeException from a short array.
  /// </summary>
  public void OnReport(CDDispatch aCDDispatch) {
    try {
      ProcessOnReport(aCDDispatch);
    } catch (Exception lException) {
      Debug.LogError("EventTracking Error: "+lException.Message + "\n"+ lException.StackTrace);
    }
  }

  /// <summary>
  /// Maps one dispatch to an analytics call. The parameter layout depends on the ID, and each case
  /// casts by position, so the order in which the dispatching code packs m_Params is part of the
  /// contract. Unboxing casts such as (int), (float) and (bool) need exactly that boxed type; a
  /// boxed long or double throws and ends in OnReport's catch. Cases with an empty body accept the
  /// ID without sending, and unlisted IDs pass through the switch silently.
  /// </summary>
  public void ProcessOnReport(CDDispatch aCDDispatch) {
    if (m_IgnoreMode) {
      return;
    }
    // The log runs before the switch, so it also shows IDs that no case handles.
    if (m_IsDebugMode) {
      Debug.Log("EventTrackingManager :: OnReport :: ID :: "+ aCDDispatch.m_DispatchID);
    }
    // Filter per CDDispatchID
    switch (aCDDispatch.m_DispatchID) {
      // Item gained. m_Params[0] must be a DispatchAddItemContent, and a null m_Params skips
      // tracking. The category is tested as a bit flag: any category sharing a bit with
      // EItemCategory.Currency is reported in the wallet list, and every other category in the
      // inventory list.
      case CDDispatchId.ITEM_ADD:
        if (aCDDispatch.m_Params != null) {
          DispatchAddItemContent adi = (DispatchAddItemContent)aCDDispatch.m_Params[0];
          EItemCategory category = adi.m_Item.Category;
          // A missing or empty location is filled from the active screen. The value is written
          // back into the content object itself, so any later reader of the same object sees the
          // filled location.
          if (string.IsNullOrEmpty(adi.m_Location))
          adi.m_Location = GetCurrentLocation();
          if ((category & EItemCategory.Currency)!=0) // this is a currency, use SDK tracking functions PER ARGUMENT
          {
            SpilGames.Unity.Helpers.GameData.TrackingCurrency currency = new SpilGames.Unity.Helpers.GameData.TrackingCurrency();
            // The currency name packs the id and the numeric category together. For example, Id X
            // with a category whose int value is 4 becomes "name:X, id:4".
            currency.name = "name:"+ adi.m_Item.Id+", id:"+(int)adi.m_Item.Category;
            // Only an exact HardCurrency match gets type 0. A combined flag value that merely
            // contains the HardCurrency bit falls to the else branch and sends its raw int value.
            if (adi.m_Item.Category == EItemCategory.HardCurrency) {
              currency.type = 0; // 0 = paid currency, as per spil tracking needs
            } else {
              currency.type = (int) adi.m_Item.Category;
            }
            // The quantity is cast to int before the comparison, so delta is never below 1. A
            // quantity of 5 gives 5, while 0 or any negative quantity gives 1.
            currency.delta = (int) adi.m_Quantity>0? (int) adi.m_Quantity :1;
            // The balance is whatever the inventory holds for this id when the dispatch is
            // handled, not a value computed from delta.
            currency.currentBalance = Manager.Inventory.GetItemQuantityById(adi.m_Item.Id);
            List<TrackingCurrency> currencyList = new List<TrackingCurrency>();
            currencyList.Add(currency);

            // Currencies go in the wallet argument with the inventory argument null, and the item
            // branch below does the reverse, so each call reports only one kind of entry.
            Spil.Instance.TrackWalletInventoryEvent(adi.m_Reason,adi.m_Location,currencyList,null,adi.m_ReasonDetails,null);
          } else {
            SpilGames.Unity.Helpers.GameData.TrackingItem item = new SpilGames.Unity.Helpers.GameData.TrackingItem();
            item.name = adi.m_Item.Id;
            item.type = (int) adi.m_Item.Category;
            item.delta = (int) adi.m_Quantity>0? (int) adi.m_Quantity :1;
            item.amount = Manager.Inventory.GetItemQuantityById(adi.m_Item.Id);
            List<TrackingItem> itemList = new List<TrackingItem>();
            itemList.Add(item);

            Spil.Instance.TrackWalletInventoryEvent(adi.m_Reason,adi.m_Location,null,itemList,adi.m_ReasonDetails,null);
          }
        }

        break;
      // Item lost. m_Params[0] must be a DispatchRemoveItemContent, which may carry a template or
      // an item instance. The template wins when both are set, and nothing is sent when both are
      // null. As with additions, an empty location is filled from the active screen and written
      // back.
      case CDDispatchId.ITEM_REMOVE:
        if (aCDDispatch.m_Params != null) {
          DispatchRemoveItemContent rmi = (DispatchRemoveItemContent)aCDDispatch.m_Params[0];
          if (string.IsNullOrEmpty(rmi.m_Location))
          rmi.m_Location = GetCurrentLocation();
          // For a template, the currency decision is a type check against TCurrency rather than
          // the category flag used for instances, so a template's category bits do not pick the
          // branch.
          if (rmi.m_ItemTemplate != null)
          {
            //this event is still passed an item, which can be either a currency or an normal item
            if (rmi.m_ItemTemplate is TCurrency){
              SpilGames.Unity.Helpers.GameData.TrackingCurrency currency = new SpilGames.Unity.Helpers.GameData.TrackingCurrency();
              // Same "name:<id>, id:<category int>" format as additions, read from the template
              // that the type check matched.
              currency.name = "name:"+ ((TCurrency)rmi.m_ItemTemplate).Id+", id:"+(int)((TCurrency)rmi.m_ItemTemplate).Category;
              if (rmi.m_ItemTemplate.Category == EItemCategory.HardCurrency) {
                currency.type = 0; // 0 = paid currency, as per spil tracking needs
              } else {
                currency.type = (int) ((TCurrency)rmi.m_ItemTemplate).Category;
              }
              // Removal deltas are negative or zero. A quantity of 3 is reported as -3, and a
              // quantity of 0 or less as 0, so unlike additions there is no minimum magnitude of
              // 1.
              currency.delta = (rmi.m_Quantity <= 0) ? 0 : (-1)*rmi.m_Quantity;
              currency.currentBalance = Manager.Inventory.GetItemQuantityById(((TCurrency)rmi.m_ItemTemplate).Id);
              List<TrackingCurrency> currencyList = new List<TrackingCurrency>();
              currencyList.Add(currency);
              Spil.Instance.TrackWalletInventoryEvent(rmi.m_Reason, rmi.m_Location, currencyList, null, rmi.m_ReasonDetails, null);
            } else {
              SpilGames.Unity.Helpers.GameData.TrackingItem item = new SpilGames.Unity.Helpers.GameData.TrackingItem();
              item.name = rmi.m_ItemTemplate.Id;
              item.type = (int) rmi.m_ItemTemplate.Category;
              item.delta = (rmi.m_Quantity <= 0) ? 0 : (-1)*rmi.m_Quantity;
              item.amount = Manager.Inventory.GetItemQuantityById(rmi.m_ItemTemplate.Id);
              List<TrackingItem> itemList = new List<TrackingItem>();
              itemList.Add(item);
              Spil.Instance.TrackWalletInventoryEvent(rmi.m_Reason, rmi.m_Location, null, itemList, rmi.m_ReasonDetails, null);
            }
          } else if (rmi.m_Item != null)
          {
            // Instance path. It uses the same flag test, name format and HardCurrency-to-0 rule as
            // the add case, together with the negative delta rule of the template path.
            EItemCategory category = rmi.m_Item.Category;
            if ((category & EItemCategory.Currency)!=0) // this is a currency, use SDK tracking functions PER ARGUMENT
            {
              SpilGames.Unity.Helpers.GameData.TrackingCurrency currency = new SpilGames.Unity.Helpers.GameData.TrackingCurrency();
              currency.name = "name:"+ rmi.m_Item.Id+", id:"+(int)rmi.m_Item.Category;
              // Single-expression form of the HardCurrency rule: an exact HardCurrency gives 0,
              // and anything else gives its enum int value.
              currency.type = (rmi.m_Item.Category == EItemCategory.HardCurrency) ? 0 : (int) rmi.m_Item.Category; // 0 = paid currency, as per spil tracking needs
              currency.delta = (rmi.m_Quantity <= 0) ? 0 : (-1)*rmi.m_Quantity;
              currency.currentBalance = Manager.Inventory.GetItemQuantityById(rmi.m_Item.Id);
              List<TrackingCurrency> currencyList = new List<TrackingCurrency>();
              currencyList.Add(currency);

              Spil.Instance.TrackWalletInventoryEvent(rmi.m_Reason,rmi.m_Location,currencyList,null,rmi.m_ReasonDetails,null);
            } else {
              SpilGames.Unity.Helpers.GameData.TrackingItem item = new SpilGames.Unity.Helpers.GameData.TrackingItem();
              item.name = rmi.m_Item.Id;
              item.type = (int) rmi.m_Item.Category;
              item.delta = (rmi.m_Quantity <= 0) ? 0 : (-1)*rmi.m_Quantity;
              item.amount = Manager.Inventory.GetItemQuantityById(rmi.m_Item.Id);
              List<TrackingItem> itemList = new List<TrackingItem>();
              itemList.Add(item);

              Spil.Instance.TrackWalletInventoryEvent(rmi.m_Reason,rmi.m_Location,null,itemList,rmi.m_ReasonDetails,null);
            }
          }
        }
        break;
      // Equip. Both params are cast to BaseContainerEquipable. Index 1 is the item being linked
      // and index 0 the container it goes onto, and they are passed to TrackEquipEvent in that
      // order: item, then target.
      case CDDispatchId.EQUIP_ITEM:
        if (aCDDispatch.m_Params != null && aCDDispatch.m_Params.Length > 0) {
          string linkeditemId = ((BaseContainerEquipable)aCDDispatch.m_Params[1]).Id;
          string equippedtoId = ((BaseContainerEquipable)aCDDispatch.m_Params[0]).Id;
          Spil.Instance.TrackEquipEvent(linkeditemId, equippedtoId);
        }

        break;

      // Unequip is sent as a custom "equip" event rather than through the SDK equip call. Index 0
      // is the container the item came off. Index 1 is read as an Id only when it is a
      // BaseContainerEquipable; otherwise equippedItem stays an empty string. equippedTo is always
      // sent as an explicit null value.
      case CDDispatchId.UNEQUIP_ITEM:
        if (aCDDispatch.m_Params != null && aCDDispatch.m_Params.Length > 0) {
          string unlinkedItemId = ((BaseContainerEquipable)aCDDispatch.m_Params[0]).Id;
          //test to see if linked item is empty
          string equippedItemId = String.Empty;
          if(aCDDispatch.m_Params[1] is BaseContainerEquipable) {
            equippedItemId = ((BaseContainerEquipable)aCDDispatch.m_Params[1]).Id;
          }
          Dictionary<string,object> dict = new Dictionary<string, object>();
          dict.Add("equippedItem", equippedItemId);
          dict.Add("equippedTo", null);
          dict.Add("unequippedFrom", unlinkedItemId);
          Spil.Instance.SendCustomEvent("equip", dict);
        }


        break;

      // m_Params[0] is the race id string, appended to a fixed milestone text.
      case CDDispatchId.RACE_DISCOVER:
        Spil.Instance.TrackMilestoneAchievedEvent("New Race discovered: " + (string)aCDDispatch.m_Params[0]);
        break;
      // m_Params[0] is the race id and m_Params[1] a boxed int. The sign of that int picks the
      // event name: +2 sends levelUp with level "2", -1 sends levelDown with level "-1", and 0
      // counts as levelUp. The level field carries m_Params[1] as text.
      case CDDispatchId.RACE_REPUTATION_CHANGE:
        // This case has no braces, so these locals live in the switch's shared scope and their
        // names cannot be declared again by another unbraced case. The braced cases below can
        // reuse names such as agent and mission for that reason.
        string raceId = (string)aCDDispatch.m_Params[0];
        int repuLevelChange = (int)aCDDispatch.m_Params[1];

        Dictionary<string,object> dictLevelUpDown = new Dictionary<string, object>();
        dictLevelUpDown.Add("objectId", raceId);
        dictLevelUpDown.Add("skillId", "reputation");
        dictLevelUpDown.Add("level", repuLevelChange.ToString());

        Spil.Instance.SendCustomEvent((repuLevelChange >= 0 ? "levelUp" : "levelDown"), dictLevelUpDown);

        break;
      // Here m_Params[1] is sent as the level value, with m_Params[0] as the target and the fixed
      // skill name "reputation".
      case CDDispatchId.RACE_REPUTATION_LEVEL_UP:
        string avatar = (string)aCDDispatch.m_Params[0];
        int actualRepu = (int)aCDDispatch.m_Params[1];
        string reputation = "reputation";

        Spil.Instance.TrackLevelUpEvent(actualRepu.ToString(), avatar, reputation);
        break;
      // Only two kinds of closed screen, passed in m_Params[0], produce events. A daily login
      // screen always sends a level-complete call. An objective screen sends something only when a
      // current milestone exists, the tutorial manager exists and no tutorial is playing.
      case CDDispatchId.SCREEN_CLOSE:
        {
          BaseScreen screen = (BaseScreen)aCDDispatch.m_Params[0];
          if (screen is DailyLoginScreen) {

            Spil.Instance.TrackLevelCompleteEvent("InsterstitialTrigger", 0.0f, 0, 0, false);

          } else if (screen is ObjectiveScreen && Manager.Objective != null && Manager.Objective.CurrentMilestone != null && Manager.Tutorial != null && !Manager.Tutorial.IsTutorialPlaying) {
            // The milestone ids are compared one after another, but the current milestone has a
            // single id, so at most one matches. Each match reuses a different SDK call with a
            // fixed label: MILESTONE_002 a level-failed call, MILESTONE_004 a level-create call
            // and MILESTONE_006 a level-download call.
            if (Manager.Objective.CurrentMilestone.Data.Id.Equals("MILESTONE_002")) {
              Spil.Instance.TrackLevelFailedEvent("Tutorial complete splash screen trigger", 0.0f, 0, 0, false);
            }
            if (Manager.Objective.CurrentMilestone.Data.Id.Equals("MILESTONE_004")) {
              Spil.Instance.TrackLevelCreateEvent("Milestone 3 splash screen trigger", string.Empty);
            }
            if (Manager.Objective.CurrentMilestone.Data.Id.Equals("MILESTONE_006")) {
              Spil.Instance.TrackLevelDownloadEvent("Milestone 5 splash screen trigger", string.Empty,0.0f);
            }
          }
        }
        break;
      // Generic timed action start. The timedAction value joins the runtime type name and the
      // action's UniqueId with an underscore. timeToFinish is the remaining time truncated to
      // whole seconds, so 90.7 seconds left is sent as 90.
      case CDDispatchId.TIMED_ACTION_ADD:
        {
          BaseTimedAction timedAction = (BaseTimedAction)aCDDispatch.m_Params[0];

          Dictionary<string,object> dictTimedAdd = new Dictionary<string, object>();
          dictTimedAdd.Add("timedAction", timedAction.GetType()+"_"+timedAction.UniqueId);
          dictTimedAdd.Add("label", "started");
          dictTimedAdd.Add("timeToFinish", (int)timedAction.GetTimeRemaining().TotalSeconds);

          Spil.Instance.SendCustomEvent("timedAction", dictTimedAdd);
        }
        break;
      // Same payload as the add case but with label stopped. The remaining time is read at the
      // moment the remove dispatch is handled.
      case CDDispatchId.TIMED_ACTION_REMOVE:
        {
          BaseTimedAction timedAction = (BaseTimedAction)aCDDispatch.m_Params[0];

          Dictionary<string,object> dictTimedRemove = new Dictionary<string, object>();
          dictTimedRemove.Add("timedAction", timedAction.GetType()+"_"+timedAction.UniqueId);
          dictTimedRemove.Add("label", "stopped");
          dictTimedRemove.Add("timeToFinish", (int)timedAction.GetTimeRemaining().TotalSeconds);

          Spil.Instance.SendCustomEvent("timedAction", dictTimedRemove);
        }
        break;
      // Shuttle arrival. The shuttle data id, origin and destination go in a nested object
      // dictionary under the fixed timedAction name, and there is no timeToFinish key.
      case CDDispatchId.TRAVEL_SHUTTLE_COMPLETE:
        {
          TravelShuttleAction action = (TravelShuttleAction)aCDDispatch.m_Params[0];
          //Object travel_shuttle includes:
          //shuttle : data.id shuttle()
          //origin : origin.id spacemap node where shuttle comes from

          //destination : travelshuttleaction destinationID mission location


          Dictionary<String,object> dictActionShuttle = new Dictionary<string, object>();
          dictActionShuttle.Add("shuttle", action.Shuttle.Data.Id);
          dictActionShuttle.Add("origin", action.OriginId);
          dictActionShuttle.Add("destination", action.DestinationId);

          //Biggest dict
          Dictionary<String,object> dictTimedActionsShuttle = new Dictionary<string, object>();
          dictTimedActionsShuttle.Add("timedAction", "TRAVEL_SHUTTLE_COMPLETE");
          dictTimedActionsShuttle.Add("label", "finished");
          dictTimedActionsShuttle.Add("object", dictActionShuttle);

          Spil.Instance.SendCustomEvent("timedAction", dictTimedActionsShuttle);
        }
        break;
      case CDDispatchId.TRAVEL_PROBE_COMPLETE:
        {

          // Probe arrival reports only its destination, nested the same way as in the shuttle
          // case.
          TravelProbeAction action = (TravelProbeAction) aCDDispatch.m_Params[0];
          //Object travel_probe includes:

          //destination :travelprobeaction.missionfield id, mission location

          Dictionary<string,object> dictActionProbe = new Dictionary<string, object>();
          dictActionProbe.Add("destination", action.Destination);

          //Biggest dict
          Dictionary<string,object> dictTimedActionsProbe = new Dictionary<string, object>();
          dictTimedActionsProbe.Add("timedAction", "TRAVEL_PROBE_COMPLETE");
          dictTimedActionsProbe.Add("label", "finished");
          dictTimedActionsProbe.Add("object", dictActionProbe);

          Spil.Instance.SendCustomEvent("timedAction", dictTimedActionsProbe);
        }
        break;
      // Probe expiry does not read m_Params, so the event carries only the fixed name and label.
      case CDDispatchId.PROBE_EXPIRE_COMPLETE:
        {
          Dictionary<string,object> dictTimedActionsProbeExpire = new Dictionary<string, object>();
          dictTimedActionsProbeExpire.Add("timedAction", "PROBE_EXPIRE_COMPLETE");
          dictTimedActionsProbeExpire.Add("label", "finished");

          Spil.Instance.SendCustomEvent("timedAction", dictTimedActionsProbeExpire);
        }
        break;
      // This case uses an as-cast, so a wrong parameter type gives null and then fails at the
      // SubZoneId read, which OnReport catches. The inner keys include a trailing colon and space
      // exactly as written, and those strings are what the SDK receives.
      case CDDispatchId.DISCOVER_MISSION_COMPLETE:
        {
          DiscoverMissionAction action = aCDDispatch.m_Params[0] as DiscoverMissionAction;

          Dictionary<string,object>  dictActionDiscover = new  Dictionary<string, object>();
          dictActionDiscover.Add("zone: ", action.SubZoneId);
          dictActionDiscover.Add("power-level: ", "N/A");

          Dictionary<string,object> dictTimedActionsDiscover = new Dictionary<string, object>();
          dictTimedActionsDiscover.Add("timedAction", "DISCOVER_MISSION_COMPLETE");
          dictTimedActionsDiscover.Add("label", "finished");
          dictTimedActionsDiscover.Add("object", dictActionDiscover);

          Spil.Instance.SendCustomEvent("timedAction", dictTimedActionsDiscover);
        }
        break;
      // m_Params[0] is the race string. timeToFinish is always sent as 0 in this case.
      case CDDispatchId.GRID_NODE_RACE_CONSTRUCTION_START:
        {
          Dictionary<String,object> dictNodeRaceConstruct1 = new Dictionary<string, object>();
          dictNodeRaceConstruct1.Add("race", (string) aCDDispatch.m_Params[0]);

          float timeToFinish = 0.0f;

          Dictionary<String, object> dictTimedActions = new Dictionary<string, object>();
          dictTimedActions.Add("timedAction", "GRID_NODE_RACE_CONSTRUCTION_START");
          dictTimedActions.Add("label", "started");
          dictTimedActions.Add("object", dictNodeRaceConstruct1);
          dictTimedActions.Add("timeToFinish", timeToFinish);

          Spil.Instance.SendCustomEvent("timedAction", dictTimedActions);
        }
        break;
      // The race comes from the node's data, so node.Data must be non-null for the event to be
      // sent.
      case CDDispatchId.GRID_NODE_RACE_CONSTRUCTION_END://TimedEvent Related
        {
          Node node = (Node) aCDDispatch.m_Params[0];
          Dictionary<String,object> dictNodeRaceConstruction2 = new Dictionary<string, object>();
          dictNodeRaceConstruction2.Add("race", node.Data.Race);

          Dictionary<String, object> dictTimedConstructEnd = new Dictionary<string, object>();
          dictTimedConstructEnd.Add("timedAction", "GRID_NODE_RACE_CONSTRUCTION_END");
          dictTimedConstructEnd.Add("label", "finished");
          dictTimedConstructEnd.Add("object", dictNodeRaceConstruction2);

          Spil.Instance.SendCustomEvent("timedAction", dictTimedConstructEnd);
        }
        break;
      // Swap payload. Params 0 and 1 are boxed int positions, turned into x and y by the XPos and
      // YPos extensions, and param 2 is the grid used to look up both nodes. It is sent as a
      // stateChanged event with the grid name as changedObject.
      case CDDispatchId.GRID_NODE_SWAP:
        {
          int pos1 = (int)aCDDispatch.m_Params[0]; //Node1
          int pos2 = (int)aCDDispatch.m_Params[1]; //Node2
          Grid grid = (Grid) aCDDispatch.m_Params[2]; //grid
          // GetNode must return a node for both positions, because only each node's Data is
          // null-checked, not the node itself. A node without data contributes an empty race name.
          Node n1 = grid.GetNode(pos1.XPos(), pos1.YPos());
          Node n2 = grid.GetNode(pos2.XPos(), pos2.YPos());

          //locationTo:
          string nameNode1 = (n1.Data == null ? String.Empty : n1.Data.Race);
          string nameNode2 = (n2.Data == null ? String.Empty : n2.Data.Race);
          int relativeXposition1 = pos1.XPos();
          int relativeYposition1 = pos1.YPos();

          Dictionary<String,object>node1 = new Dictionary<string, object>();
          node1.Add("posX", relativeXposition1);
          node1.Add("posY", relativeYposition1);
          node1.Add ("race", nameNode1);

          int relativeXposition2 = pos2.XPos();
          int relativeYposition2 = pos2.YPos();

          Dictionary<String,object>node2 = new Dictionary<string, object>();
          node2.Add("posX", relativeXposition2);
          node2.Add("posY", relativeYposition2);
          node2.Add ("race", nameNode2);

          string nameGrid = grid.Name;

          Dictionary<String,object> actionsNodeSwap = new Dictionary<string, object>();
          actionsNodeSwap.Add("node1", node1);
          actionsNodeSwap.Add("node2", node2);

          Dictionary<String,object> changedPropertiesNodeSwap = new Dictionary<string, object>();
          // Each property label is the race name followed by " postion", so an empty node produces
          // just " postion".
          changedPropertiesNodeSwap.Add("property1", nameNode1+" postion");
          changedPropertiesNodeSwap.Add("property2", nameNode2+" postion");

          string changedObject = nameGrid;
          string status = "grid updated";
          string reason = "habitat swapped";

          Dictionary<String,object> dictNodeSwap = new Dictionary<string, object>();
          dictNodeSwap.Add("changedObject", changedObject);
          dictNodeSwap.Add("status", status);
          dictNodeSwap.Add("reason", reason);
          dictNodeSwap.Add("changedProperties", changedPropertiesNodeSwap);
          dictNodeSwap.Add("involvedParties", actionsNodeSwap);

          Spil.Instance.SendCustomEvent("stateChanged", dictNodeSwap);
        }
        break;
      // Node cleaning start. The position comes from the node's XPos and YPos properties and is
      // nested under a "node: " key inside the object dictionary. timeToFinish is fixed at 0.
      case CDDispatchId.GRID_NODE_CLEANING_START:
        {
          Node nodeStartClean = (Node) aCDDispatch.m_Params[0];
          int relativeXposition = nodeStartClean.XPos;
          int relativeYposition = nodeStartClean.YPos;
          Dictionary<String,object>cleanNodeProp = new Dictionary<string, object>();
          cleanNodeProp.Add("posX", relativeXposition);
          cleanNodeProp.Add("posY", relativeYposition);

          Dictionary<String,object> cleanNodeObject = new Dictionary<string, object>();
          cleanNodeObject.Add("node: ", cleanNodeProp);

          string label = "started";
          string timedAction = "cleaning node";
          float timeToFinish = 0.0f;

          Dictionary<String,object> dictNodeClean = new Dictionary<string, object>();
          dictNodeClean.Add("timedAction", timedAction);
          dictNodeClean.Add("label", label);
          dictNodeClean.Add("object", cleanNodeObject);
          dictNodeClean.Add("timeToFinish", timeToFinish);

          Spil.Instance.SendCustomEvent("timedAction", dictNodeClean);
        }
        break;
      // Cleaning end mirrors the start payload, with label finished.
      case CDDispatchId.GRID_NODE_CLEANING_END:
        {
          Node nodeEndClean = (Node) aCDDispatch.m_Params[0];
          int relativeXposition = nodeEndClean.XPos;
          int relativeYposition = nodeEndClean.YPos;
          Dictionary<String,object>cleanNodePropEnd = new Dictionary<string, object>();
          cleanNodePropEnd.Add("posX", relativeXposition);
          cleanNodePropEnd.Add("posY", relativeYposition);

          Dictionary<String,object> cleanNodeObjectEnd = new Dictionary<string, object>();
          cleanNodeObjectEnd.Add("node: ", cleanNodePropEnd);

          //object contains nodes affected by update
          string label = "finished";
          string timedAction = "cleaning node";
          float timeToFinish = 0.0f;

          Dictionary<String,object> dictNodeCleanEnd = new Dictionary<string, object>();
          dictNodeCleanEnd.Add("timedAction", timedAction);
          dictNodeCleanEnd.Add("label", label);
          dictNodeCleanEnd.Add("object", cleanNodeObjectEnd);
          dictNodeCleanEnd.Add("timeToFinish", timeToFinish);

          Spil.Instance.SendCustomEvent("timedAction", dictNodeCleanEnd);
        }
        break;
      // Grid sale. m_Params[0] is the grid and m_Params[1] a HashSet of int positions, so a
      // position cannot appear twice. One updatePlayerData event is sent per position, and an
      // empty set sends nothing. Each node's race is read without a null check, and an exception
      // partway through leaves the earlier events already sent.
      case CDDispatchId.GRID_NODE_SELL:
        {
          Grid gridSell = (Grid) aCDDispatch.m_Params[0];
          HashSet<int> posList = (HashSet<int>) aCDDispatch.m_Params[1];

          foreach (int gridItem in posList) {
            Node node = gridSell.GetNode(gridItem.XPos(), gridItem.YPos());
            Dictionary<string,object>gridDeleteProps = new Dictionary<string, object>();
            gridDeleteProps.Add("location", "Grid");
            gridDeleteProps.Add("reason", "Race Removed");
            gridDeleteProps.Add("reasonDetails", node.Data.Race);

            Spil.Instance.SendCustomEvent("updatePlayerData", gridDeleteProps);
          }
        }
        break;
      // Task updates and completions put the task's data id into a milestone message, for example
      // "Task updated: " followed by the id.
      case CDDispatchId.TASK_UPDATE:
        {
          BaseTask task = (BaseTask) aCDDispatch.m_Params[0];
          string taskId = task.Data.Id;
          string message = "Task updated: " + taskId;
          Spil.Instance.TrackMilestoneAchievedEvent(message);
        }
        break;
      case CDDispatchId.TASK_COMPLETE:
        {
          BaseTask task = (BaseTask) aCDDispatch.m_Params[0];
          string taskId = task.Data.Id;
          string message = "Task complete: " + taskId;
          Spil.Instance.TrackMilestoneAchievedEvent(message);
        }
        break;
      // Primary task and milestone completion both take a Milestone in m_Params[0] and differ only
      // in the message prefix.
      case CDDispatchId.PRIMARY_TASK_COMPLETE:
        {
          var milestone = (Milestone)aCDDispatch.m_Params[0];
          string milestone_id = milestone.Data.Id;
          string message = "Primary task complete: " + milestone_id;
          Spil.Instance.TrackMilestoneAchievedEvent(message);
        }
        break;
      case CDDispatchId.MILESTONE_COMPLETE:
        {
          var milestone = (Milestone)aCDDispatch.m_Params[0];
          string milestone_id = milestone.Data.Id;
          string message = "Final task complete: " + milestone_id;
          Spil.Instance.TrackMilestoneAchievedEvent(message);
        }
        break;
      // Loading timings use Time.realtimeSinceStartup, the real seconds since the application
      // started, which keeps counting regardless of Time.timeScale. Both loading cases send the
      // event name timeElapLoad and differ only in pointInGame.
      case CDDispatchId.INITIAL_LOADING_OVER:
        float timePoint = Time.realtimeSinceStartup;
        Dictionary<string,object> dictLoadOver = new Dictionary<string, object>();
        dictLoadOver.Add("timeElap", timePoint);
        dictLoadOver.Add("pointInGame", "Initial Loading over");
        Spil.Instance.SendCustomEvent("timeElapLoad", dictLoadOver);
        break;
      case CDDispatchId.INITIAL_LOADING_SAVE_OVER:
        float timePointSave = Time.realtimeSinceStartup;
        Dictionary<string,object> dictSaveLoadOver = new Dictionary<string, object>();
        dictSaveLoadOver.Add("timeElap", timePointSave);
        dictSaveLoadOver.Add("pointInGame", "Initial Save Loading over");
        Spil.Instance.SendCustomEvent("timeElapLoad", dictSaveLoadOver);
        break;
      // Upgrade levels are read from AlphaManager and Profile when the dispatch is handled, not
      // taken from m_Params.
      case CDDispatchId.ALPHA_UPGRADE:
        Spil.Instance.TrackUpgradeEvent("Alpha", Manager.AlphaManager.CurrentAlphaLevel.ToString(), null, 0);
        break;
      case CDDispatchId.FACTORY_UPGRADE:
        Spil.Instance.TrackUpgradeEvent("Factory", Manager.Profile.FactoryLevel.ToString(), "Item Upgrade", 0);
        break;
      // Shuttle repair does not read m_Params, so its stateChanged payload is constant.
      case CDDispatchId.SHUTTLE_REPAIR:
        Dictionary<string,object> dictStateChangedNocharge = new Dictionary<string, object>();
        dictStateChangedNocharge.Add("changedObject", "Shuttle");
        dictStateChangedNocharge.Add("status", string.Empty);
        dictStateChangedNocharge.Add("reason", "SHUTTLE_REPAIR");
        dictStateChangedNocharge.Add("changedProperties", "Energy");
        Spil.Instance.SendCustomEvent("stateChanged", dictStateChangedNocharge);
        break;
      // A claimed shuttle is reported as a finished timed action named SHIP_BUILD_CLAIMED, keyed
      // by the shuttle's data id and with no timeToFinish key.
      case CDDispatchId.SHUTTLE_CLAIMED:
        {
        Shuttle shuttle = (Shuttle) aCDDispatch.m_Params[0];
        Dictionary<string,object> dictShuttleProps = new Dictionary<string, object>();
        dictShuttleProps.Add("shuttle", shuttle.Data.Id);

        Dictionary<string,object> dictShuttleObject = new Dictionary<string, object>();
        dictShuttleObject.Add("timedAction", "SHIP_BUILD_CLAIMED");
        dictShuttleObject.Add("object", dictShuttleProps);
        dictShuttleObject.Add("label", "finished");

        Spil.Instance.SendCustomEvent("timedAction", dictShuttleObject);
        }
        break;
      case CDDispatchId.AGENT_SKILL_UPDATE:
        break;
      // m_Params[1] is the skill id. The level sent is the agent's level for that skill as read
      // when the dispatch is handled, and the target is "Agent: " followed by the agent's data id.
      case CDDispatchId.AGENT_INCREASE_SKILL:
        {
          var agent = (Agent)aCDDispatch.m_Params[0];
          var skillChangedId = (string) aCDDispatch.m_Params[1];
          string skillChanged = agent.GetSkill(skillChangedId).Level.ToString();
          string targetChanged = "Agent: " + agent.GetData().Id;
          Spil.Instance.TrackLevelUpEvent(skillChanged, targetChanged, skillChangedId);
        }
        break;
      // Cancelling reads the agent's TrainingAction for the skill id and the remaining time, so
      // the dispatch has to arrive while that action is still set on the agent. The remaining time
      // is truncated to whole seconds, as in the other timed actions.
      case CDDispatchId.AGENT_INCREASE_SKILL_CANCEL:
        {
          var agent = (Agent)aCDDispatch.m_Params[0];

          Dictionary<string,object> dictTimedCanceledProps = new Dictionary<string, object>();
          dictTimedCanceledProps.Add("agent", agent.GetData().Id);
          dictTimedCanceledProps.Add("skill", agent.TrainingAction.SkillId);
          dictTimedCanceledProps.Add("level", agent.GetSkill(agent.TrainingAction.SkillId).Level);

          Dictionary<string,object> dictTimedCanceledObject = new Dictionary<string, object>();
          dictTimedCanceledObject.Add("timedAction", "AGENT_SKILL_INCREASE");
          dictTimedCanceledObject.Add("label", "stopped");
          dictTimedCanceledObject.Add("object", dictTimedCanceledProps);
          dictTimedCanceledObject.Add("timeToFinish", (int)agent.TrainingAction.GetTimeRemaining().TotalSeconds);

          Spil.Instance.SendCustomEvent("timedAction", dictTimedCanceledObject);
        }
        break;
      case CDDispatchId.SPIL_SHOP_BOUGHT_ITEM:
        break;
      // Purchase result. m_Params[1] is a boxed bool and m_Params[2] a Unity IAP Product. When the
      // flag is true, the purchase token is extracted from the receipt and sent as a purchase;
      // when it is false, m_Params[3] is read as an error string and sent as a failure. Any
      // exception in either branch, such as a missing receipt field or a short params array, is
      // caught here and logged as a warning.
      case CDDispatchId.IAP_BUY:
        if (aCDDispatch.m_Params != null && aCDDispatch.m_Params.Length > 0) {
          try {
            bool isAppleStore = (bool)aCDDispatch.m_Params[1];
            Product composedProduct = aCDDispatch.m_Params[2] as Product;
            string yourProductId = composedProduct.definition.storeSpecificId;
            if (isAppleStore) {  // Android
              string transactionID = composedProduct.transactionID;

              // The receipt is JSON whose Payload field is itself a string. That string is parsed
              // to reach its json field, which is one more level of encoded JSON holding
              // purchaseToken, giving the chain receipt, Payload, json, purchaseToken.
              Dictionary<string,object> tempdict = JsonConvert.DeserializeObject<Dictionary<string, object>>(composedProduct.receipt);
              string payload = tempdict["Payload"].ToString();

              JSONObject jsonpayload = new JSONObject(payload);
              string jsonString = jsonpayload.GetField("json").str;

              //we need to replace the \" with real quotation marks to process it in the JSONObject
              jsonString = jsonString.Replace("\\", string.Empty);

              // Every backslash was stripped from jsonString just above, so escaped quotes have
              // become plain quotes before this parse. Any other backslash in the string is
              // removed as well.
              JSONObject jsonPayloadJson = new JSONObject(jsonString);

              string purchaseToken = jsonPayloadJson.GetField("purchaseToken").str;
              // Only the fact that a token arrived is logged, not the token itself.
              Debug.Log("EventTrackingManager :: IAP_BUY :: purchaseToken received");

              Spil.Instance.TrackIAPPurchasedEvent(yourProductId, transactionID, purchaseToken);
            } else {  // Failed
              string errorFlag = (string)aCDDispatch.m_Params[3];
              Spil.Instance.TrackIAPFailedEvent(errorFlag, yourProductId);
            }

          } catch(Exception) {
            Debug.LogWarning("EventTrackingManager :: IAP_BUY :: Invalid parameter!");
		  }
        }

        break;
      case CDDispatchId.IAP_LAUNCH:
        break;
      case CDDispatchId.IAP_RESTORE:
        break;
      // Skill training start. The agent's TrainingAction supplies the skill id and the remaining
      // time, and the level sent is the skill's level at the moment training starts.
      case CDDispatchId.START_INCREASE_SKILL_AGENT:
        {
          var agent = (Agent)aCDDispatch.m_Params[0];
          TrainingAction action = agent.TrainingAction;

          Dictionary<string,object> dictTimedActionProps = new Dictionary<string, object>();
          dictTimedActionProps.Add("agent", agent.Id);
          dictTimedActionProps.Add("skill", action.SkillId);
          dictTimedActionProps.Add("level", agent.GetSkill(action.SkillId).Level);

          Dictionary<string,object> dictTimedAction = new Dictionary<string, object>();
          dictTimedAction.Add("timedAction", "AGENT_SKILL_INCREASE");
          dictTimedAction.Add("label", "started");
          dictTimedAction.Add("object", dictTimedActionProps);
          dictTimedAction.Add("timeToFinish", (int)action.GetTimeRemaining().TotalSeconds);

          Spil.Instance.SendCustomEvent("timedAction", dictTimedAction);
        }


        break;
      case CDDispatchId.AGENT_REMOVE_SKILL:
        break;
      // Skill reroll. m_Params[1] is the skill that was rolled and m_Params[2] the skill removed;
      // both are sent with the agent id.
      case CDDispatchId.AGENT_ROLL_SKILL:
        {
          var agent = (Agent)aCDDispatch.m_Params[0];
          string skillRolled = (string) aCDDispatch.m_Params[1];
          string skillRemoved = (string) aCDDispatch.m_Params[2];

          Dictionary<string,object>dictAgentSkillRoll = new Dictionary<string, object>();
          dictAgentSkillRoll.Add("skillRemoved", skillRemoved);
          dictAgentSkillRoll.Add("skillRolled", skillRolled);
          dictAgentSkillRoll.Add("agent", agent.Id);


          Spil.Instance.SendCustomEvent("agentSkillRoll", dictAgentSkillRoll);
        }
        break;
      case CDDispatchId.LOADING_END:///should not be a tracking event..
        break;
      case CDDispatchId.BLACKMARKET_SELECT_TAB:
        break;
      case CDDispatchId.BLACKMARKET_SELECT_PAGE:
        break;
      // Mission launch is sent as an optionChosen event with label started. Keys not known at
      // launch are present with null values, the same key set that the choice case fills in.
      // Agents on the shuttle get 1-based keys, so two agents give agent1 and agent2.
      case CDDispatchId.MISSION_START:
        {
          Mission mission = (Mission) aCDDispatch.m_Params[0];
          Shuttle shuttle = (Shuttle) aCDDispatch.m_Params[1];

          Dictionary<string,object> dictMissionAction = new Dictionary<string, object>();
          dictMissionAction.Add("task", mission.MissionData.Id);
          dictMissionAction.Add("chosenOption", null);
          dictMissionAction.Add("allOptions", null);
          dictMissionAction.Add("label", "started");
          dictMissionAction.Add("optionResult", null);
          dictMissionAction.Add("situation", null);
          dictMissionAction.Add("zone", mission.MissionData.SubZoneId);

          Dictionary<string,object> dictConditionsMission = new Dictionary<string, object>();
          dictConditionsMission.Add("powerLevelMission", mission.MissionData.PowerLevel);

          dictMissionAction.Add("optionConditions", dictConditionsMission);

          Dictionary<string,object> dictShuttleMission = new Dictionary<string, object>();
          dictShuttleMission.Add("ship", shuttle.Id);
          List<Agent> agents = shuttle.GetAgents();

          for (int i = 0; i<(agents.Count); i++) {
            dictShuttleMission.Add("agent"+(i+1), agents[i].Id);
          }

          dictMissionAction.Add("equipment", dictShuttleMission );


          Spil.Instance.SendCustomEvent("optionChosen", dictMissionAction);
        }
        break;
      // A mission choice. m_Params[1] is the success flag, m_Params[2] the 0-based option index
      // and m_Params[3] the shuttle. The mission itself comes from Manager.Mission rather than
      // from the params, and with no current mission data only the label is sent.
      case CDDispatchId.MISSION_SELECT_CHOICE:
        {
          Dictionary<string,object> dictMissionChoice = new Dictionary<string, object>();
          DMission missionData = Manager.Mission.CurrentMissionData;
          bool successInMission = (bool) aCDDispatch.m_Params[1];
          int optionSelected = (int) aCDDispatch.m_Params[2];
          Shuttle shuttle = (Shuttle) aCDDispatch.m_Params[3];

          dictMissionChoice.Add("label", "choice");
          if (missionData != null) {
            dictMissionChoice.Add("task", missionData.Id);
            // Option numbers are 1-based in the event, so index 0 is sent as option1.
            dictMissionChoice.Add("chosenOption", "option"+(optionSelected+1));

            // CurrentSituationIndex must be a valid index into m_Situations. The situation's
            // choices are listed in order, each under its own optionN key.
            DSituation situation = missionData.m_Situations[Manager.Mission.CurrentSituationIndex];
            Dictionary<string,object> optionsMap = new Dictionary<string, object>();
            //go through all choices and see the dangerlevel of it
            for (int i = 0; i < situation.Choices.Count; i++) {
              DChoice choice = situation.Choices[i];
              string dangerLabel;
              // Danger levels are mapped onto the event's scale: Cakewalk and Safe both become
              // verySafe, Risky becomes safe, Dangerous becomes risky and Impossible becomes
              // veryRisky. Any other value becomes unknown.
              switch (choice.DangerLevel) {
                case EDangerLevel.Cakewalk:
                  dangerLabel = "verySafe";
                  break;
                case EDangerLevel.Safe:
                  dangerLabel = "verySafe";
                  break;
                case EDangerLevel.Risky:
                  dangerLabel = "safe";
                  break;
                case EDangerLevel.Dangerous:
                  dangerLabel = "risky";
                  break;
                case EDangerLevel.Impossible:
                  dangerLabel = "veryRisky";
                  break;
                default:
                  dangerLabel = "unknown";
                  break;
              }


              optionsMap.Add("option"+(i+1), dangerLabel);
            }
            dictMissionChoice.Add("allOptions", optionsMap);
            // The situation number is 1-based too, so CurrentSituationIndex 2 is sent as
            // situation3.
            dictMissionChoice.Add("situation", "situation" + (Manager.Mission.CurrentSituationIndex+1));
            dictMissionChoice.Add("optionResult", successInMission? "success": "failure");
            dictMissionChoice.Add("zone", missionData.SubZoneId);

            Dictionary<string,object> dictConditionsMission = new Dictionary<string, object>();
            dictConditionsMission.Add("powerLevelMission", missionData.PowerLevel);

            dictMissionChoice.Add("optionConditions", dictConditionsMission);

            Dictionary<string,object> dictShuttleMission = new Dictionary<string, object>();
            dictShuttleMission.Add("ship", shuttle.Id);
            List<Agent> agents = shuttle.GetAgents();

            for (int i = 0; i<(agents.Count); i++) {
              dictShuttleMission.Add("agent"+(i+1), agents[i].Id);
            }

            dictMissionChoice.Add("equipment", dictShuttleMission );
          }
          Spil.Instance.SendCustomEvent("optionChosen", dictMissionChoice);
        }

        break;
      // Mission reward builds wallet and inventory lists from the finished mission's situations. A
      // situation counts only when a choice was made, since ChoiceSelected -1 marks none, and a
      // drop item is fetched only when the situation succeeded. Each entry is serialized to a JSON
      // string by JsonHelper, so the lists hold strings. The result is one updatePlayerData event
      // carrying both lists, which may be empty.
      case CDDispatchId.MISSION_END:
        {
          Mission mission = (Mission) aCDDispatch.m_Params[0];
          Dictionary<string,object>dictMissionLoot = new Dictionary<string, object>();
          dictMissionLoot.Add("location", mission.MissionData.SubZoneId);
          dictMissionLoot.Add("reason", "Mission Reward");
          dictMissionLoot.Add("reasonDetails", mission.MissionData.Id);

          List<string> currenciesList = new List<string>(); //this should become a list of currencies
          List<string> itemsList = new List<string>(); //this should become a list of items

          for (int i=0; i<mission.MissionData.m_Situations.Count; i++) {
            DSituation situation = mission.MissionData.m_Situations[i];

            if (situation.ChoiceSelected != -1) {
              DChoice choice = situation.Choices[situation.ChoiceSelected];
              TItem dropItem = null;
              if (situation.Succeeded) {
                // The returned item decides both the currency-or-item branch and the id used for
                // the balance lookup.
                dropItem = choice.Loot.GetItem();
              }

              if (dropItem != null) {
                if ((dropItem.Category & EItemCategory.Currency)!=0) {
                  SpilGames.Unity.Helpers.GameData.TrackingCurrency currency = new SpilGames.Unity.Helpers.GameData.TrackingCurrency();
                  // Unlike the add and remove cases, the mission currency name is the bare id,
                  // without the name and id prefix format.
                  currency.name = dropItem.Id;
                  if (dropItem.Category == EItemCategory.HardCurrency) {
                    currency.type = 0; // 0 = paid currency, as per spil tracking needs
                  } else {
                    currency.type = (int) dropItem.Category;
                  }

                  // The int cast drops any fractional part of the loot quantity toward zero.
                  currency.delta = (int) choice.Loot.Quantity; //only rewards value float, this needs int for Spil Tracking
                  if (!situation.Succeeded) {
                    currency.delta *= -1; // make sure currency is negative when failed
                  }
                  currency.currentBalance = Manager.Inventory.GetItemQuantityById(dropItem.Id);

                  currenciesList.Add(JsonHelper.getJSONFromObject(currency));
                } else {
                  SpilGames.Unity.Helpers.GameData.TrackingItem item = new SpilGames.Unity.Helpers.GameData.TrackingItem();
                  item.name = dropItem.Id;
                  item.type = (int) dropItem.Category;
                  item.delta = (int) choice.Loot.Quantity;
                  if (!situation.Succeeded) {
                    item.delta *= -1; // make sure item is negative when failed
                  }
                  item.amount = Manager.Inventory.GetItemQuantityById(dropItem.Id);

                  itemsList.Add(JsonHelper.getJSONFromObject(item));
                }
              }
            }
          }

          //wallet fill
          Dictionary<string,object> walletFields = new Dictionary<string, object>();
          walletFields.Add("currencies", currenciesList);
          //inventory fill
          Dictionary<string,object> inventoryFields = new Dictionary<string, object>();
          inventoryFields.Add("items", itemsList);

          dictMissionLoot.Add("wallet", walletFields);
          dictMissionLoot.Add("inventory", inventoryFields);


          Spil.Instance.SendCustomEvent("updatePlayerData", dictMissionLoot);
        }
        break;
      // A new mission is sent as optionChosen with label appeared, null equipment and the same
      // null placeholders as the launch case.
      case CDDispatchId.MISSION_ADD:
        {
          Mission mission = (Mission) aCDDispatch.m_Params[0];
          Dictionary<string,object> dictMissionAction = new Dictionary<string, object>();
          dictMissionAction.Add("task", mission.MissionData.Id);
          dictMissionAction.Add("chosenOption", null);
          dictMissionAction.Add("allOptions", null);
          dictMissionAction.Add("label", "appeared");
          dictMissionAction.Add("optionResult", null);
          dictMissionAction.Add("situation", null);
          dictMissionAction.Add("zone", mission.MissionData.SubZoneId);

          Dictionary<string,object> dictConditionsMission = new Dictionary<string, object>();
          dictConditionsMission.Add("powerLevelMission", mission.MissionData.PowerLevel);

          dictMissionAction.Add("optionConditions", dictConditionsMission);
          dictMissionAction.Add("equipment", null);


          Spil.Instance.SendCustomEvent("optionChosen", dictMissionAction);
        }
        break;
      case CDDispatchId.MISSION_EXPIRED:
        break;
      // Zone and grid unlocks take the id string in m_Params[0] and report it inside a milestone
      // message.
      case CDDispatchId.SPACEMAP_UNLOCK_ZONE:
        Spil.Instance.TrackMilestoneAchievedEvent("zone unlocked: " + (string)aCDDispatch.m_Params[0]);
        break;
      case CDDispatchId.GRID_UNLOCK:
        Spil.Instance.TrackMilestoneAchievedEvent("grid unlocked: " + (string)aCDDispatch.m_Params[0]);
        break;
      case CDDispatchId.GRID_SHOW:
        break;
      case CDDispatchId.GRID_HIDE:
        break;
      // This payload is built only from constants and m_Params is not read, so every transition
      // sends identical values. Here changedObject is a dictionary rather than a string as in the
      // swap case.
      case CDDispatchId.GRID_TRANSITION:
        {

          string name1 = "test node 1";
          int posX1 = 1;
          int posY1 = 1;

          Dictionary<String,object> locationFieldsGridTo = new Dictionary<string, object>();
          locationFieldsGridTo.Add("posX", posX1);
          locationFieldsGridTo.Add("posY", posY1);
          locationFieldsGridTo.Add("name", name1);

          string name2 = "test node 2";
          int posX2 = 1;
          int posY2 = 1;

          Dictionary<String,object> locationFieldsGridFrom = new Dictionary<string, object>();
          locationFieldsGridFrom.Add("posX", posX2);
          locationFieldsGridFrom.Add("posY", posY2);
          locationFieldsGridFrom.Add("name", name2);


          string name = "test grid";
          Dictionary<String,object>nodeProps = new Dictionary<string, object>();
          nodeProps.Add("grid: ", name);

          string label = "grid updated";
          string messageTo = "grid transition";

          Dictionary<String,object> eventMessageTransition = new Dictionary<string, object>();
          eventMessageTransition.Add("node1", locationFieldsGridTo);
          eventMessageTransition.Add("node2", locationFieldsGridFrom);

          Dictionary<String,object> properties = new Dictionary<string, object>();
          properties.Add("property1", name1+" postion");
          properties.Add("property2", name2+" postion");

          Dictionary<String,object> dictGridTransition = new Dictionary<string, object>();
          dictGridTransition.Add("changedObject", nodeProps);
          dictGridTransition.Add("status", label);
          dictGridTransition.Add("reason", messageTo);
          dictGridTransition.Add("changedProperties", properties);
          dictGridTransition.Add("involvedParties", eventMessageTransition);

          Spil.Instance.SendCustomEvent("stateChanged", dictGridTransition);
        }
        break;
      case CDDispatchId.RACE_TENSION_CHANGE:
        break;
      // m_Params[0] is the race that caused the destruction and m_Params[1] the race that was
      // destroyed.
      case CDDispatchId.GRID_RACE_DESTROY_RACE:
        {
          string raceInvolvedDeath = (string)aCDDispatch.m_Params[0];
          string raceDied = (string)aCDDispatch.m_Params[1];

          Dictionary<string,object> dictRaceDestroyed = new Dictionary<string, object>();
          dictRaceDestroyed.Add("causedBy", raceInvolvedDeath);
          dictRaceDestroyed.Add("destroyed", raceDied);

          Spil.Instance.SendCustomEvent("raceDestroyed", dictRaceDestroyed);
        }
        break;
      // A gathered cluster sends its race id as involvedParties, with empty strings for status and
      // changedProperties.
      case CDDispatchId.CLUSTER_GATHERED:
        {

          Cluster cluster = (Cluster) aCDDispatch.m_Params[0];

          Dictionary<string,object> clusterProps = new Dictionary<string, object>();
          clusterProps.Add("changedObject", "Cluster");
          clusterProps.Add("status", string.Empty);
          clusterProps.Add("reason", "Cluster Gathered");
          clusterProps.Add("changedProperties", string.Empty);
          clusterProps.Add("involvedParties", cluster.RaceId);

          Spil.Instance.SendCustomEvent("stateChanged", clusterProps);
        }

        break;
      // Tension update with two race strings and a boxed ETensionState. changedObject has no
      // separator before "Race2: ", so races A and B give "Race1: ARace2: B". The tension is sent
      // by its enum name.
      case CDDispatchId.UPDATE_RACE_TENSION_STATE:
        {
          string race1Change = (string)aCDDispatch.m_Params[0];
          string race2Change = (string)aCDDispatch.m_Params[1];

          string changedObjectTensionChange = "Race1: "+race1Change+"Race2: "+race2Change;
          string statusTensionChange = "tension updated";
          string reason = "tension change";
          ETensionState tensionStateChange = (ETensionState)aCDDispatch.m_Params[2];

          Dictionary<string,object> dictTensionProps = new Dictionary<string, object>();
          dictTensionProps.Add("tension", tensionStateChange.ToString());

          Dictionary<string,object> dictTensionObject = new Dictionary<string, object>();
          dictTensionObject.Add("race1", race1Change);
          dictTensionObject.Add("race2", race2Change);

          Dictionary<string,object> dictStateChange = new Dictionary<string, object>();
          dictStateChange.Add("changedObject", changedObjectTensionChange);
          dictStateChange.Add("status", statusTensionChange);
          dictStateChange.Add("reason", reason);
          dictStateChange.Add("changedProperties", dictTensionProps);
          dictStateChange.Add("involvedParties", dictTensionObject);

          Spil.Instance.SendCustomEvent("stateChanged", dictStateChange);
        }
        break;
      // Tutorial start and finish build milestone names from the tutorial id. For example, id X
      // gives "tutorialStep_subTutorialStarted_X" on start and "tutorialStep_X_endOfTutorialPart"
      // on finish.
      case CDDispatchId.TUTORIAL_STARTED:
        {
          string id = (string)aCDDispatch.m_Params[0];

          string message = "tutorialStep_subTutorialStarted_" + id;
          Spil.Instance.TrackMilestoneAchievedEvent(message);
        }
        break;
      case CDDispatchId.TUTORIAL_FINISHED:
        {
          string tutorialId = (string)aCDDispatch.m_Params[0];
          string message = "tutorialStep_" + tutorialId + "_endOfTutorialPart";
          Spil.Instance.TrackMilestoneAchievedEvent(message);
        }
        break;
      // A step with no object, no data or no id is still tracked, as unknownStep, instead of being
      // dropped.
      case CDDispatchId.TUTORIAL_STEP_FINISHED:
        {
          var tutorialStep = (ITutorialStep)aCDDispatch.m_Params[0];
          string stepId;
          if(tutorialStep != null && tutorialStep.BaseData != null && tutorialStep.BaseData.Id != null) {
            stepId = "tutorialStep_" + tutorialStep.BaseData.Id;
          } else {
            stepId = "unknownStep";
          }
          Spil.Instance.TrackMilestoneAchievedEvent(stepId);
        }
        break;
      // m_Params[0] is the shuttle and m_Params[1] a boxed float energy value sent as text. A
      // boxed int or double in that slot would throw at the unbox.
      case CDDispatchId.SHUTTLE_ENERGY_CHANGE:
        {
          Dictionary<string,object> dictStateChange = new Dictionary<string, object>();
          dictStateChange.Add("changedObject", ((Shuttle)(aCDDispatch.m_Params[0])).Id);
          dictStateChange.Add("status", "Shuttle");
          dictStateChange.Add("reason", "Shuttle Energy update");
          dictStateChange.Add("changedProperties", ((float)aCDDispatch.m_Params[1]).ToString());

          Spil.Instance.SendCustomEvent("stateChanged", dictStateChange);
        }

        break;
      // Out of energy reuses the same stateChanged shape, with a fixed "0" as changedProperties.
      case CDDispatchId.SHUTTLE_OUT_OF_ENERGY:
        {
          Dictionary<string,object> dictStateChange = new Dictionary<string, object>();
          dictStateChange.Add("changedObject", ((Shuttle)(aCDDispatch.m_Params[0])).Id);
          dictStateChange.Add("status", "Shuttle");
          dictStateChange.Add("reason", "Shuttle Out of Energy");
          dictStateChange.Add("changedProperties", "0");

          Spil.Instance.SendCustomEvent("stateChanged", dictStateChange);
        }
        break;
      // Intro video start and finish are reported under fixed tutorial step milestone names.
      case CDDispatchId.PLAYVIDEO:
        {
          string startId="tutorialStep_001_IntroductionVideo_Start";
          Spil.Instance.TrackMilestoneAchievedEvent(startId);
        }

        break;

      case CDDispatchId.PLAYVIDEO_OVER:
        {
          string endId="tutorialStep_002_IntroductionVideo_Finished";
          Spil.Instance.TrackMilestoneAchievedEvent(endId);
        }

      break;

      // The video id is optional; with a null or empty params array it is sent as "unknow".
      case CDDispatchId.PLAYVIDEO_ERROR:
        {
          String stringreason= "error playing introduction video";

          Dictionary<string,object> errorProperties = new Dictionary<string,object>();
          errorProperties.Add("reason", stringreason);
          if (aCDDispatch.m_Params != null && aCDDispatch.m_Params.Length > 0)
          {
           errorProperties.Add("videoid",(string)aCDDispatch.m_Params[0]);
          }
          else
          {
            errorProperties.Add("videoid","unknow");
          }

          Spil.Instance.SendCustomEvent("errorShown", errorProperties);
        }

          break;
    }
  }
  /// <summary>
  /// Maps a screen enum to the location label sent with item events. Listed screens get readable
  /// names, any other value uses its enum name, and the value 0 gives "Unknow".
  /// </summary>
  public string GetLocation(EScreen aScreen) {
    switch (aScreen) {
      case EScreen.AgencyScreen: return "Agency screen";
      case EScreen.HangarScreen: return "Hangar screen";
      case EScreen.AgentEquip: return "AgentEquip screen";
      case EScreen.FactoryScreen: return "Factory screen";
      case EScreen.ShuttleBuilder: return "Shuttle builder screen";
      case EScreen.SpaceMapScreen: return "SpaceMap screen";
      case EScreen.ShuttleInspector: return "ShuttleInspector screen";
      case EScreen.ShuttleEquipScreen: return "ShuttleEquip screen";
      case EScreen.AgentSkills: return "Agent skills screen";
      case EScreen.GridScreen: return "Grid screen";
      default: return aScreen == 0 ? "Unknow" : aScreen.ToString();
    }
  }
  /// <summary>
  /// Location of whatever screen Manager.Screen reports as active. It fills empty locations in the
  /// item add and remove cases.
  /// </summary>
  public string GetCurrentLocation() {
    return GetLocation(Manager.Screen.GetActiveScreenType());
  }

  /// <summary>
  /// Reports a whole starting inventory in one wallet call, with reason Starting Kit and location
  /// Loading screen. Entries are split by the Currency flag as in ProcessOnReport, and both lists
  /// are sent even when one is empty. It does not check m_IgnoreMode, so it sends even when
  /// dispatch tracking is switched off.
  /// </summary>
  public void TrackStartingKit(List<BaseItem> aStartingKitItemList) {
    List <SpilGames.Unity.Helpers.GameData.TrackingCurrency> currencyList = new List<SpilGames.Unity.Helpers.GameData.TrackingCurrency>();
    List<SpilGames.Unity.Helpers.GameData.TrackingItem> itemList = new List<SpilGames.Unity.Helpers.GameData.TrackingItem>();

    for(int i=0;i<aStartingKitItemList.Count;i++) {
      BaseItem baseItem = aStartingKitItemList[i];
      if((baseItem.Category&EItemCategory.Currency)!=0) {
        SpilGames.Unity.Helpers.GameData.TrackingCurrency trackCurrency = new SpilGames.Unity.Helpers.GameData.TrackingCurrency();
        // Same "name:<id>, id:<category int>" format and HardCurrency-to-0 rule as item additions.
        trackCurrency.name = "name:"+ baseItem.Id+", id:"+(int)baseItem.Category;
        if (baseItem.Category == EItemCategory.HardCurrency) {
          trackCurrency.type = 0; // 0 = paid currency, as per spil tracking needs
        } else {
          trackCurrency.type = (int) baseItem.Category;
        }

        // The count is the stack quantity for IStackable items and 1 otherwise. The balance is set
        // equal to that count rather than read from the inventory, so a stack of 50 gives delta 50
        // and balance 50.
        trackCurrency.delta = (!(baseItem is IStackable))? 1:((IStackable)baseItem).Quantity ;
        trackCurrency.currentBalance = trackCurrency.delta;

        currencyList.Add(trackCurrency);
      } else {
        SpilGames.Unity.Helpers.GameData.TrackingItem trackItem = new SpilGames.Unity.Helpers.GameData.TrackingItem();
        trackItem.name = baseItem.Id;
        trackItem.type = (int) baseItem.Category;
        trackItem.delta = (!(baseItem is IStackable))? 1:((IStackable)baseItem).Quantity ;
        trackItem.amount = trackItem.delta;

        itemList.Add(trackItem);
      }
    }
    Spil.Instance.TrackWalletInventoryEvent(
      "Starting Kit",
      "Loading screen",
      currencyList,
      itemList,
      "Initial game inventory",
      null);
  }
 }
