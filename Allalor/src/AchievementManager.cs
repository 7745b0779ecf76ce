/*
 * Turns gameplay events into achievement unlocks and reports them to Google Play Games through
 * Unity's Social API. Init fills the enum-to-id table and registers on the dispatcher for commands
 * and reports. A GAME_STARTED report leads to a connect command, which activates Play Games,
 * authenticates, broadcasts the result and caches the player's achievement states. Game reports
 * such as reputation level-ups, bought items, alpha upgrades and grid purchases become
 * ACHIEVEMENT_PROGRESS commands. Those commands come back through OnCommand to UpdateAchievement,
 * which reports to the platform only while the user is signed in and broadcasts each outcome.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using Allalor.Igloo.ExtensionMethods.Dotnet;
using Allalor.Igloo.CheatManager;

public class AchievementManager : AbstractManager, ICDCommandListener, ICDReportListener
{
	/// <summary>
	/// Stays null until a successful sign-in loads the achievements; until then
	/// GetAchievementProgress answers 0 for every id.
	/// </summary>
	private IAchievement[] m_Achievements = null;
	/// <summary>
	/// Filled by InitializeAchievementIds during Init; looking up an enum value before that, or one
	/// never added, makes the indexer throw KeyNotFoundException.
	/// </summary>
	public Dictionary<EAchievementId, AchievementId> AchievementIds = new Dictionary<EAchievementId, AchievementId>();
	private static Action<bool> s_OnAchievementConnect;
	
	/// <summary>
	/// This is the same check UpdateAchievement makes before sending progress.
	/// </summary>
	public bool IsConnected
	{
		get
		{
			return Social.localUser.authenticated;
		}
	}

	public enum EAchievementId
	{
		GalaxyExplorer,
		CityBuilder,
		InterplanetaryAgency,
		OneSmallStepForMan,
		SetTheSails,
		EpicTeam,
		District_TheDocklands,
		District_VenusViews,
		District_SerenityNode,
		District_TurretTown,
		Ambassador_Alkala,
		Ambassador_ArysumKormn,
		Ambassador_Aspan,
		Ambassador_AzinMo,
		Ambassador_BoulanBathor,
		Ambassador_Chrysokar,
		Ambassador_Human,
		Ambassador_KCO2,
		Ambassador_KortanDahuk,
		Ambassador_Martapurai,
		Ambassador_MercuryMirror,
		Ambassador_Omelite,
		Ambassador_PalmMuret,
		Ambassador_Poulong,
		Ambassador_SaloahTarh,
		Ambassador_Toinul
	};

	public enum EAchievementType
	{
		Simple,
		Incremental
	};

	/// <summary>
	/// Holds the platform-specific identifiers for one achievement; GetAchievementId reads only
	/// AndroidId.
	/// </summary>
	public class AchievementId
	{
		public string AndroidId;
		public string IosId;

		public AchievementId(string aAndroidId, string aIosId)
		{
			AndroidId = aAndroidId;
			IosId = aIosId;
		}
	}

	/// <summary>
	/// Assigns through the indexer rather than Add, so running it again overwrites entries instead
	/// of throwing on duplicate keys.
	/// </summary>
	private void InitializeAchievementIds()
	{
		AchievementIds[EAchievementId.GalaxyExplorer] = new AchievementId("ACHIEVEMENT_ID_GALAXYEXPLORER", "com.example.val.galaxyexplorer");
		AchievementIds[EAchievementId.CityBuilder] = new AchievementId("ACHIEVEMENT_ID_CITYBUILDER", "com.example.val.citybuilder");
		AchievementIds[EAchievementId.InterplanetaryAgency] = new AchievementId("ACHIEVEMENT_ID_INTERPLANETARYAGENCY", "com.example.val.interplanetaryagency");
		AchievementIds[EAchievementId.OneSmallStepForMan] = new AchievementId("ACHIEVEMENT_ID_TUTORIALFINISHED", "com.example.val.tutorialfinished");
		AchievementIds[EAchievementId.SetTheSails] = new AchievementId("ACHIEVEMENT_ID_SETTHESAILS", "com.example.val.setthesails");
		AchievementIds[EAchievementId.EpicTeam] = new AchievementId("ACHIEVEMENT_ID_LEGENDARYTEAM", "com.example.val.legendaryteam");

		AchievementIds[EAchievementId.District_TheDocklands] = new AchievementId("ACHIEVEMENT_ID_THEDOCKLANDS", "com.example.val.thedocklands");
		AchievementIds[EAchievementId.District_VenusViews] = new AchievementId("ACHIEVEMENT_ID_VENUSVIEWS", "com.example.val.venusviews");
		AchievementIds[EAchievementId.District_SerenityNode] = new AchievementId("ACHIEVEMENT_ID_SERENITYNODE", "com.example.val.serenitynode");
		AchievementIds[EAchievementId.District_TurretTown] = new AchievementId("ACHIEVEMENT_ID_TURRETTOWN", "com.example.val.turrettown");

		AchievementIds[EAchievementId.Ambassador_Alkala] = new AchievementId("ACHIEVEMENT_ID_ALKALAALLY", "com.example.val.alkalaally");
		AchievementIds[EAchievementId.Ambassador_ArysumKormn] = new AchievementId("ACHIEVEMENT_ID_ARSYUMKORMNAMBASSADOR", "com.example.val.arsyumkormnambassador");
		AchievementIds[EAchievementId.Ambassador_Aspan] = new AchievementId("ACHIEVEMENT_ID_ASPANALLY", "com.example.val.aspanally");
		AchievementIds[EAchievementId.Ambassador_AzinMo] = new AchievementId("ACHIEVEMENT_ID_AZINMOALLY", "com.example.val.azinmoally");
		AchievementIds[EAchievementId.Ambassador_BoulanBathor] = new AchievementId("ACHIEVEMENT_ID_BOULANBATHORALLY", "com.example.val.boulanbathorally");
		AchievementIds[EAchievementId.Ambassador_Chrysokar] = new AchievementId("ACHIEVEMENT_ID_CHRYSOKARALLY", "com.example.val.chrysokarally");
		AchievementIds[EAchievementId.Ambassador_Human] = new AchievementId("ACHIEVEMENT_ID_HUMANAMBASSADOR", "com.example.val.humanambassador");
		AchievementIds[EAchievementId.Ambassador_KCO2] = new AchievementId("ACHIEVEMENT_ID_KCO2ALLY", "com.example.val.kco2ally");
		AchievementIds[EAchievementId.Ambassador_KortanDahuk] = new AchievementId("ACHIEVEMENT_ID_KORTANDAHUKAMBASSADOR", "com.example.val.kortandahukambassador");
		AchievementIds[EAchievementId.Ambassador_Martapurai] = new AchievementId("ACHIEVEMENT_ID_MARTAPURAIALLY", "com.example.val.martapuraially");
		AchievementIds[EAchievementId.Ambassador_MercuryMirror] = new AchievementId("ACHIEVEMENT_ID_MERCURYMIRRORAMBASSADOR", "com.example.val.mercurymirrorambassador");
		AchievementIds[EAchievementId.Ambassador_Omelite] = new AchievementId("ACHIEVEMENT_ID_OMELITEALLY", "com.example.val.omeliteally");
		AchievementIds[EAchievementId.Ambassador_PalmMuret] = new AchievementId("ACHIEVEMENT_ID_PALMMURETAMBASSADOR", "com.example.val.palmmuretambassador");
		AchievementIds[EAchievementId.Ambassador_Poulong] = new AchievementId("ACHIEVEMENT_ID_POULONGALLY", "com.example.val.poulongally");
		AchievementIds[EAchievementId.Ambassador_SaloahTarh] = new AchievementId("ACHIEVEMENT_ID_SALOAHTARHALLY", "com.example.val.saloahtarhally");
		AchievementIds[EAchievementId.Ambassador_Toinul] = new AchievementId("ACHIEVEMENT_ID_TOINULALLY", "com.example.val.toinulally");
	}

	/// <summary>
	/// Returns the Android identifier for the enum value; this is the id that ACHIEVEMENT_PROGRESS
	/// commands and GetAchievementProgress compare against.
	/// </summary>
	public string GetAchievementId(EAchievementId aAchievementId)
	{
		Debug.Log("AchievementManager.GetAchievementId(" + aAchievementId + ")");

		return AchievementIds[aAchievementId].AndroidId;
	}

	public override void Register()
	{
		Manager.Achievement = this;

		Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, "AchievementManager");
	}

	/// <summary>
	/// The id table is filled before the listeners are registered, so any report handled afterwards
	/// can already resolve ids.
	/// </summary>
	public override IEnumerator Init()
	{
		InitializeAchievementIds();

		RegisterListener();

		yield return base.Init();

		Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, "AchievementManager");
	}

	void OnDestroy()
	{
		// The dispatcher may already be gone during teardown, so unregistering is skipped in that
		// case.
		if (Manager.CDCore.IsNotNullExt())
		{
			UnregisterListener();
		}
	}

	private void RegisterListener()
	{
		Manager.CDCore.Register(this as ICDCommandListener);
		Manager.CDCore.Register(this as ICDReportListener);
	}

	private void UnregisterListener()
	{
		Manager.CDCore.Unregister(this as ICDCommandListener);
		Manager.CDCore.Unregister(this as ICDReportListener);
	}

	public void OnCommand(CDDispatch aDispatch)
	{
		switch (aDispatch.m_DispatchID)
		{
			case CDDispatchId.ACHIEVEMENT_SIGN_OUT:
				SignOut();
				break;

			case CDDispatchId.ACHIEVEMENT_CONNECT:
				ConnectAndAuthenticate();
				break;

			case CDDispatchId.ACHIEVEMENT_PROGRESS:
				// Parameters are positional: id string, float percent, EAchievementType. The casts
				// unbox exactly, so a boxed int such as 100 instead of 100f throws
				// InvalidCastException.
				string achievementId = (string)aDispatch.m_Params[0];
				float progress = (float)aDispatch.m_Params[1];
				EAchievementType achievementType = (EAchievementType)aDispatch.m_Params[2];
				UpdateAchievement(achievementId, progress, achievementType);
				break;
		}
	}

	public void OnReport(CDDispatch aDispatch)
	{
		switch (aDispatch.m_DispatchID)
		{
			case CDDispatchId.GAME_STARTED:
				// Connects when the player was never asked, or was asked and signed in. Only the
				// case asked-and-not-signed skips the prompt and reports a failed connection
				// straight away.
				if (!Manager.Save.GameCenterAlreadyAsked || Manager.Save.GameCenterSigned)
				{
					Manager.CDCore.BroadcastCommand(CDDispatchId.ACHIEVEMENT_CONNECT);
				}
				else
				{
					Manager.CDCore.BroadcastReport(CDDispatchId.ACHIEVEMENT_CONNECT, false);
				}
				break;

			case CDDispatchId.RACE_REPUTATION_LEVEL_UP:
				string raceId = (string)aDispatch.m_Params[0];
				int level = (int)aDispatch.m_Params[1];
				// Reward table of the leveled race; its entry count is the race's top reputation
				// level.
				List<ReputationReward> rewardsList = TemplateConfig.GetReputationRewardTable(TemplateConfig.GetRace(raceId).ReputationRewardsTable.Id).LevelRewards;

				// A race whose table has no entries falls back to the global default table, so
				// maxLevel is never taken from an empty race table.
				if (rewardsList.Count == 0)
				{
					rewardsList = TemplateConfig.GetReputationRewardTable(TemplateConfig.GlobalConfig().DefaultReputationRewardTable.Id).LevelRewards;
				}

				int maxLevel = rewardsList.Count;
				// Example: with 5 rewards, reaching level 5 sends the ambassador unlock, level 4
				// sends nothing. Each unlock in this method sends 100, which completes a simple
				// achievement. An unlisted race id yields an empty id string.
				if (level >= maxLevel)
				{
					Manager.CDCore.BroadcastCommand(CDDispatchId.ACHIEVEMENT_PROGRESS, GetAchievementId_Ambassador(raceId), 100f, EAchievementType.Simple);
				}
				break;

			case CDDispatchId.ITEM_ADD:
				DispatchAddItemContent contentDispatch = (DispatchAddItemContent)aDispatch.m_Params[0];
				// Only bought agents count here; a shuttle is checked only when the item is not a
				// bought agent, and only if it was crafted.
				if (contentDispatch.m_Item is Agent && contentDispatch.m_Reason == EventReasons.ItemBought)
				{
					if ((contentDispatch.m_Item as Agent).GetData<DAgent>().RaceId != "RACE_Human")
					{
						Manager.CDCore.BroadcastCommand(CDDispatchId.ACHIEVEMENT_PROGRESS, GetAchievementId(EAchievementId.InterplanetaryAgency), 100f, EAchievementType.Simple);
					}

					ERarity rarity = (contentDispatch.m_Item as Agent).GetData<DAgent>().Rarity;
					// The rarity checks overlap: a Legendary or Mythical agent sends both
					// GalaxyExplorer and EpicTeam, so a bought non-Human Legendary agent sends
					// three commands.
					if (rarity == ERarity.Epic || rarity == ERarity.Legendary || rarity == ERarity.Mythical)
					{
						Manager.CDCore.BroadcastCommand(CDDispatchId.ACHIEVEMENT_PROGRESS, GetAchievementId(EAchievementId.GalaxyExplorer), 100f, EAchievementType.Simple);
					}

					if (rarity == ERarity.Legendary || rarity == ERarity.Mythical)
					{
						Manager.CDCore.BroadcastCommand(CDDispatchId.ACHIEVEMENT_PROGRESS, GetAchievementId(EAchievementId.EpicTeam), 100f, EAchievementType.Simple);
					}
				}
				else if (contentDispatch.m_Item is Shuttle && contentDispatch.m_IsCrafted)
				{
					Manager.CDCore.BroadcastCommand(CDDispatchId.ACHIEVEMENT_PROGRESS, GetAchievementId(EAchievementId.SetTheSails), 100f, EAchievementType.Simple);
				}
				break;

			// This report comes from AlphaManager after it handles the ALPHA_UPGRADE command.
			case CDDispatchId.ALPHA_UPGRADE:
				Manager.CDCore.BroadcastCommand(CDDispatchId.ACHIEVEMENT_PROGRESS, GetAchievementId(EAchievementId.OneSmallStepForMan), 100f, EAchievementType.Simple);
				break;

			case CDDispatchId.GRID_PURCHASE:
				Grid grid = (Grid)aDispatch.m_Params[0];
				// Grid template ids outside the four mapped districts give an empty id string.
				Manager.CDCore.BroadcastCommand(CDDispatchId.ACHIEVEMENT_PROGRESS, GetAchievementId_GridUnlock(grid.Template.Id), 100f, EAchievementType.Simple);
				break;
		}
	}

	private void OnAchievementsLoaded(IAchievement[] achievements)
	{
		m_Achievements = achievements;
	}

	private void ConnectAndAuthenticate()
	{
		Debug.Log("AchievementManager.Connect() - ANDROID");
		// Builds a default client configuration. InitializeInstance and Activate must run before
		// Authenticate, because Activate makes Play Games the Social.Active platform that later
		// Social calls go to.
		var config = (new PlayGamesClientConfiguration.Builder()).Build();

		PlayGamesPlatform.DebugLogEnabled = true;
		PlayGamesPlatform.InitializeInstance(config);
		PlayGamesPlatform.Activate();
		Social.localUser.Authenticate(AuthenticateCallback);
	}

	/// <summary>
	/// Expects Play Games to have been activated by ConnectAndAuthenticate; otherwise the cast on
	/// Social.Active throws.
	/// </summary>
	public void SignOut()
	{
		((PlayGamesPlatform)Social.Active).SignOut();
		Manager.CDCore.BroadcastReport(CDDispatchId.ACHIEVEMENT_SIGN_OUT);
	}

	public void AuthenticateCallback(bool aSuccess)
	{
		Debug.Log("AchievementManager.AuthenticateCallback(aSuccess=" + aSuccess + ")");

		// The result is broadcast through the thread-safe report call, as are the progress
		// callbacks below. Achievement states are loaded only on success, so m_Achievements stays
		// as it was after a failed sign-in.
		Manager.CDCore.BroadcastReportThreadSafe(CDDispatchId.ACHIEVEMENT_CONNECT, aSuccess);

		if (aSuccess)
		{
			Social.LoadAchievements(OnAchievementsLoaded);
		}
	}

	/// <summary>
	/// When the user is not signed in, the update is dropped with a warning and never queued, so it
	/// is not resent after a later sign-in.
	/// </summary>
	private void UpdateAchievement(string aId, float aProgress, EAchievementType aAchievementType)
	{
		Debug.Log("AchievementManager.UpdateAchievement(aId=" + aId + ", aProgress=" + aProgress + ") - ANDROID");

		if (Social.localUser.authenticated)
		{
			switch (aAchievementType)
			{
				case EAchievementType.Simple:
					// Simple achievements take a percentage, with 100 marking them complete.
					Social.ReportProgress(aId, aProgress,

					(bool aSuccess) =>
					{
						Debug.Log("Social.ReportProgress(aId=" + aId + ", aSuccess=" + aSuccess + ")");
						Manager.CDCore.BroadcastReportThreadSafe(CDDispatchId.ACHIEVEMENT_PROGRESS, aId, aSuccess);
					}
					);

					break;

				case EAchievementType.Incremental:

					// Incremental achievements take a step count; the float is truncated, so 2.9
					// adds 2 steps and 0.5 adds none.
					PlayGamesPlatform.Instance.IncrementAchievement(aId, (int)aProgress,

					(bool aSuccess) =>
					{
						Debug.Log("PlayGamesPlatform.Instance.ReportProgress(aId=" + aId + ", aSuccess=" + aSuccess + ")");
						Manager.CDCore.BroadcastReportThreadSafe(CDDispatchId.ACHIEVEMENT_PROGRESS, aId, aSuccess);
					}
					);

					break;
			}
		}
		else
		{
			Debug.LogWarning("Trying to Update achievement while user is not authenticated : Social.localUser.authenticated=false");
		}
	}

	/// <summary>
	/// Linear search over the cached states. Returns 0 both when nothing is loaded and when the id
	/// is absent, so 0 does not tell these apart from real zero progress.
	/// </summary>
	public float GetAchievementProgress(string aId)
	{
		if (m_Achievements != null)
		{
			for (int i = 0; i < m_Achievements.Length; i++)
			{
				if (m_Achievements[i].id == aId)
				{
					return (float)m_Achievements[i].percentCompleted;
				}
			}
		}

		return 0f;
	}

	/// <summary>
	/// Maps a race id to its ambassador achievement by exact string match; an unmatched id returns
	/// string.Empty.
	/// </summary>
	public string GetAchievementId_Ambassador(string aRaceId)
	{
		if (aRaceId == "RACE_Alkala")
		{
			return GetAchievementId(EAchievementId.Ambassador_Alkala);
		}
		else if (aRaceId == "RACE_ArysumKormn")
		{
			return GetAchievementId(EAchievementId.Ambassador_ArysumKormn);
		}
		else if (aRaceId == "RACE_Aspan")
		{
			return GetAchievementId(EAchievementId.Ambassador_Aspan);
		}
		else if (aRaceId == "RACE_AzinMo")
		{
			return GetAchievementId(EAchievementId.Ambassador_AzinMo);
		}
		else if (aRaceId == "RACE_BoulanBathor")
		{
			return GetAchievementId(EAchievementId.Ambassador_BoulanBathor);
		}
		else if (aRaceId == "RACE_Chrysokar")
		{
			return GetAchievementId(EAchievementId.Ambassador_Chrysokar);
		}
		else if (aRaceId == "RACE_Human")
		{
			return GetAchievementId(EAchievementId.Ambassador_Human);
		}
		else if (aRaceId == "RACE_KCO2")
		{
			return GetAchievementId(EAchievementId.Ambassador_KCO2);
		}
		else if (aRaceId == "RACE_KortanDahuk")
		{
			return GetAchievementId(EAchievementId.Ambassador_KortanDahuk);
		}
		else if (aRaceId == "RACE_Martapurai")
		{
			return GetAchievementId(EAchievementId.Ambassador_Martapurai);
		}
		else if (aRaceId == "RACE_MercuryMirror")
		{
			return GetAchievementId(EAchievementId.Ambassador_MercuryMirror);
		}
		else if (aRaceId == "RACE_Omelite")
		{
			return GetAchievementId(EAchievementId.Ambassador_Omelite);
		}
		else if (aRaceId == "RACE_PalmMuret")
		{
			return GetAchievementId(EAchievementId.Ambassador_PalmMuret);
		}
		else if (aRaceId == "RACE_Poulong")
		{
			return GetAchievementId(EAchievementId.Ambassador_Poulong);
		}
		else if (aRaceId == "RACE_SaloahTarh")
		{
			return GetAchievementId(EAchievementId.Ambassador_SaloahTarh);
		}
		else if (aRaceId == "RACE_Toinul")
		{
			return GetAchievementId(EAchievementId.Ambassador_Toinul);
		}

		return string.Empty;
	}

	/// <summary>
	/// Maps four grid template ids to district achievements; any other id returns string.Empty.
	/// </summary>
	public string GetAchievementId_GridUnlock(string aGridId)
	{
		if (aGridId == "GRID_001")
		{
			return GetAchievementId(EAchievementId.District_TheDocklands);
		}
		else if (aGridId == "GRID_002")
		{
			return GetAchievementId(EAchievementId.District_VenusViews);
		}
		else if (aGridId == "GRID_003")
		{
			return GetAchievementId(EAchievementId.District_SerenityNode);
		}
		else if (aGridId == "GRID_004")
		{
			return GetAchievementId(EAchievementId.District_TurretTown);
		}

		return string.Empty;
	}

	#region Cheats
	[Cheat("Achievement", "Reset All Achievement")]
	static public void Cheat_ResetAllAchievement()
	{
		// Resets through the Game Center platform and only logs whether the reset succeeded.
		GameCenterPlatform.ResetAllAchievements(
		(bool aResetResult) =>
		{
			Debug.Log(aResetResult == false ? "Failed to reset achievements" : "All Achievements reset successfully");
		}
		);
	}

	[Cheat("Achievement", "Complete Achievement Simple")]
	static public void Cheat_UpdateAchievementSimple()
	{
		// Goes through the dispatcher, so it takes the same path as a real unlock, including the
		// sign-in check.
		Manager.CDCore.BroadcastCommand(CDDispatchId.ACHIEVEMENT_PROGRESS, Manager.Achievement.GetAchievementId(EAchievementId.EpicTeam), 100f, EAchievementType.Simple);
	}

	[Cheat("Achievement", "Show Achievements UI")]
	static public void Cheat_ShowAchievementsUI()
	{
		Social.ShowAchievementsUI();
	}

	[Cheat("Achievement", "Authenticate User")]
	static public void Cheat_AuthenticateUser()
	{
		// Sends the same connect command GAME_STARTED sends, without checking the saved sign-in
		// flags.
		Manager.CDCore.BroadcastCommand(CDDispatchId.ACHIEVEMENT_CONNECT);
	}
	#endregion
}
