/*
 * Holds the whole savable game state as public fields, each mapped to a JSON key by Newtonsoft
 * attributes. The constructor creates empty collections and stamps the current save version.
 * Passing true to it, or calling SetDefault later, builds a new game: zones, subzones and races
 * come from the managers, then starting items, the first milestone, batteries, factory slots,
 * default features and the opening timed actions are added. SetDefault's order matters, because
 * the battery step reads the zones filled just before it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.ComponentModel;
using System;
using Newtonsoft.Json;

public class GameState
{
	#region Data
	[JsonProperty("ver")] public int m_SaveVersion;
	[JsonProperty("grids")] public List<Grid> m_GridList;

    [JsonProperty("alpha_level")] public int m_AlphaLevel;
    [JsonProperty("alpha_sectors")] public List<AlphaSector> m_AlphaSectors;

	[JsonProperty("items")] public List<BaseItem> m_ItemList;

    [JsonProperty("construction_slots")] public List<EConstructionSlotState> m_ConstructionSlotsData;

    /// <summary>
    /// Fields marked obsolete still carry a JSON key, so they are still read and written with the
    /// save.
    /// </summary>
    [JsonProperty("agency_level")][System.Obsolete("v9")] public int m_AgencyLevel;
	[JsonProperty("hangar_level")][System.Obsolete("v9")] public int m_HangarLevel;
    [JsonProperty("factory_level")] public int m_FactoryLevel;

	[JsonProperty("VolumeSfx")][System.Obsolete("v8")] public float m_VolumeSfx;
	[JsonProperty("VolumeMusic")][System.Obsolete("v8")] public float m_VolumeMusic;

	[JsonProperty("objectivedata")] public ObjectiveData m_ObjectiveData;

	[JsonProperty("races")] public Dictionary<string, Race> m_RaceDict;
	[JsonProperty("zones")] public Dictionary<string, DZone> m_Zones;
	[JsonProperty("subzones")] public Dictionary<string, DSubZone> m_SubZones;

	[JsonProperty("timedactions")] public List<BaseTimedAction> m_TimedActionList = new List<BaseTimedAction>();

	[JsonProperty("dailyloginsave")] public DailyLoginSave m_DailyLoginSave;

	[JsonProperty("language")][System.Obsolete("v8")] public string m_Language;
	[JsonProperty("revision")] public int m_Revision;

	[JsonProperty("tutorial")] public DTutorial m_Tutorial;
	[JsonProperty("tutorialcompleted")] public List<string> m_CompletedTutorials;

	[JsonProperty("FacebookId"), DefaultValue("")] public string m_FacebookID;

	[JsonProperty("UseCharactersAnimated")] public bool m_UseCharactersAnimated = true;

	[JsonProperty("missions")] public List<Mission> m_MissionList = new List<Mission>();

	[JsonProperty("activeBadgeIds")] public List<string> m_ActiveBadgeIdList = new List<string>();

	[JsonProperty("videosState")] public Dictionary<string, int> m_VideosState;
	
	[JsonProperty("MerchantLastOffers")] public Dictionary<string, int> m_MerchantLastOffers;

	[JsonProperty("unlockedFeatures")] public List<EGameFeature> m_UnlockedGameFeatures = new List<EGameFeature>();
	
	[JsonProperty("LEProgress")] public LiveEventProgress m_LiveEventProgress;

	[JsonProperty("tensions")] public List<TensionLevel> m_TensionLevels = new List<TensionLevel>();

	#region Local Notifications
	[JsonProperty("LocalNotifications")] public List<LocalNotificationData> m_LocalNotifs = new List<LocalNotificationData>();

	[JsonProperty("ScheduldedLocalNotifications")] public Dictionary<int, List<string>> m_ScheduldedLocalNotifs = new Dictionary<int, List<string>>(); 

	[JsonProperty("ScheduldedLocalNotifs")][System.Obsolete("v8")] public Dictionary<int, string> m_ObsoleteScheduldedLocalNotifs = new Dictionary<int, string>(); 
	#endregion
	#endregion

	[JsonProperty("firstTimePlayed")] public bool m_FirstTimePlayed;
	[JsonProperty("gameCenterDismissed")] public bool m_GameCenterDismissed;
	[JsonProperty("gameCenterSigned")] public bool m_GameCenterSigned;

	#region Data Methods
	/// <summary>
	/// With aSetDefault false only the collections are created; m_ConstructionSlotsData and
	/// m_ObjectiveData stay null until SetDefault runs. Fields with initializers, such as
	/// m_TimedActionList, already exist before this body runs.
	/// </summary>
	public GameState(bool aSetDefault = false)
	{
		m_SaveVersion = TemplateConfig.VersionsConfig().SavegameVersion;
		m_GridList = new List<Grid>();
		m_AlphaSectors = new List<AlphaSector>();
		m_ItemList = new List<BaseItem>();
		m_RaceDict = new Dictionary<string, Race>();
		m_Zones = new Dictionary<string, DZone>();
		m_SubZones = new Dictionary<string, DSubZone>();
		m_CompletedTutorials = new List<string>();
		m_VideosState = new Dictionary<string, int>();
		m_MerchantLastOffers = new Dictionary<string, int>();
		m_FacebookID = string.Empty;

		if(aSetDefault)
		{
			SetDefault();
		}
	}

	public void SetDefault()
	{
		// The zones must be assigned before InitBatteries, which walks m_Zones.Values.
		m_Zones = Manager.SpaceMap.GenerateZoneData();
		m_SubZones = Manager.SpaceMap.GenerateSubZoneData();
		m_RaceDict = Manager.Race.GenerateRaces();

		LevelUpDiscoveredRaces();
		AddStartingItem();
		SetFirstMilestone();

        InitBatteries();
        InitFactoryConstructionSlots();
        InitUnlockedByDefaultFeatures();

		ResetSpaceMapAction resetMapAction = new ResetSpaceMapAction(new TTimedAction(1, 0, 0, 0, 0, true, true));
        // DateTime.Today is local midnight, so subtracting 21 hours puts the start at 03:00 on the
        // previous day.
        resetMapAction.SetStartTime(System.DateTime.Today.Subtract(new System.TimeSpan(0, 21,0, 0)));

        m_TimedActionList.Add(resetMapAction);


		// The starter kit offer is queued only when the config names a kit; an empty Id skips it.
		if(TemplateConfig.GlobalConfig().StartingKit.Id != string.Empty)
		{
			TTransactionStarterKit starterKitTransaction = TemplateConfig.GetTransaction(TemplateConfig.GlobalConfig().StartingKit.Id) as TTransactionStarterKit;
			StarterKitAction starterKitAction = new StarterKitAction(new TTimedAction(starterKitTransaction.OfferDuration, false, true), starterKitTransaction);

			m_TimedActionList.Add(starterKitAction);
		}

		m_Revision = Manager.BuildInfo.SvnRevision;
		m_FacebookID = string.Empty;

		m_FirstTimePlayed = false;
		m_GameCenterDismissed = false;
		m_GameCenterSigned = false;
		// Runs last, so the tracked list already holds the items added by AddStartingItem.
		Manager.EventTracking.TrackStartingKit(m_ItemList);
	}

    /// <summary>
    /// Walks every value of EGameFeature. A feature is unlocked if it is flagged as unlocked by
    /// default, or if it unlocks when the tutorial finishes while the tutorial is disabled. The
    /// list is appended to, not cleared, so each call adds its matches again.
    /// </summary>
    private void InitUnlockedByDefaultFeatures()
    {
        foreach (EGameFeature feature in Enum.GetValues(typeof(EGameFeature)))
        {
            GameFeatureData featureData = EGameFeatureMap.GetValue(feature);
            if (featureData.UnlockedByDefault ||
                (featureData.UnlockType == GameFeatureData.EUnlockType.TutorialFinished && !Manager.Tutorial.IsTutorialEnabled))
            {
                m_UnlockedGameFeatures.Add(feature);
            }
        }
    }

    /// <summary>
    /// Only unlocked zones get a spawn action. Each one spawns StartingBatteries batteries right
    /// away, for example 3 when that setting is 3.
    /// </summary>
    private void InitBatteries()
    {
        foreach (DZone zone in m_Zones.Values)
        {
            if (!zone.IsLocked)
            {
                BatterySpawnAction action = BatterySpawnAction.CreateSpawnActionForZone(zone);
                m_TimedActionList.Add(action);
                for (int i = 0; i < TemplateConfig.GlobalConfig().StartingBatteries; i++)
                {
                    action.SpawnBattery();
                }
                // Resets the counter after the initial spawns, so those batteries do not count
                // toward the zone's spawn total.
                zone.BatteriesSpawnedSinceReset = 0;
            }
        }
    }

    /// <summary>
    /// Builds one slot state per factory level entry, in the same order. For example, three level
    /// entries give a three-element list copied from their State values.
    /// </summary>
    private void InitFactoryConstructionSlots()
    {
        m_ConstructionSlotsData = new List<EConstructionSlotState>();

        for (int i = 0; i < TemplateConfig.FactoryConfig.LevelData.Count; ++i)
        {
            m_ConstructionSlotsData.Add(TemplateConfig.FactoryConfig.LevelData[i].State);
        }
    }

    private void SetFirstMilestone()
	{
		// Reads element 0 of MilestoneList, so that list must not be empty; m_Index 0 marks the
		// first milestone.
		m_ObjectiveData = new ObjectiveData { m_Current = TemplateConfig.GetMilestone(TemplateConfig.GlobalConfig().MilestoneList[0].Id).CreateMilestone(), m_Index = 0 };
	}

	private void LevelUpDiscoveredRaces()
	{
		List<Race> raceList = Manager.Race.GetDiscoveredRaces();

		for(int i = 0 ; i < raceList.Count ; i++)
		{
			// The reputation is added first, using the amount needed at the current level, and
			// only then is the level raised. The reward is refreshed last so it matches the new
			// level.
			raceList[i].Data.Reputation += raceList[i].ExperienceNeededToNextLevel;
			raceList[i].Data.Level++;
			raceList[i].UpdateNextReward();
		}
	}

	private void AddStartingItem()
	{
		List<TemplateItemLot> itemList = TemplateConfig.GlobalConfig().StartingItems;

		for(int i = 0 ; i < itemList.Count ; i++)
		{
			TItem itemTemplate = itemList[i].GetItem();
			int count = (int)itemList[i].Quantity;
			// The item's class decides the path: an IStackable item becomes one entry that holds
			// the whole count, and any other item becomes one entry per unit.
			bool isStackable = typeof(IStackable).IsAssignableFrom(itemTemplate.ClassTypeReference.Type);

			if(isStackable)
			{
				BaseItem item = Manager.Inventory.Create(itemTemplate);
				((IStackable)item).Quantity = count;

				m_ItemList.Add(item);
				Manager.Inventory.AddItem(item, count);
			}
			else
			{
				// A non-stackable lot of 3 creates three separate items, and each is added to the
				// inventory on its own.
				for(int j = 0 ; j < itemList[i].Quantity ; j++)
				{
					BaseItem item = Manager.Inventory.Create(itemTemplate);

					m_ItemList.Add(item);
					Manager.Inventory.AddItem(item);
				}
			}
		}
	}
	#endregion
}
