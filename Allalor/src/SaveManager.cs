using UnityEngine;
using Allalor.Igloo.CheatManager;
using System.Collections.Generic;
using Newtonsoft.Json;
using Allalor.Igloo.ExtensionMethods;
using System.IO;
using System;
using System.Collections;
using Allalor.Igloo.AssetBundleUtil;
using System.Linq;
using allalor.localization.driver;
using System.Text;

public class SaveManager : AbstractManager, ICDCommandListener, ICDReportListener
{
	#region Public and Private members

	private GameState m_GameState;
	public bool FirstTimePlayed
	{
		get { return m_GameState.m_FirstTimePlayed; } 
		set { m_GameState.m_FirstTimePlayed = value; }
	}

	public string FacebookId
	{
		get { return m_GameState.m_FacebookID; }
		set { m_GameState.m_FacebookID = value; }
	}

	public bool GameCenterAlreadyAsked
	{
		get { return m_GameState.m_GameCenterDismissed; }
		set { m_GameState.m_GameCenterDismissed = value; }
	}

	public bool GameCenterSigned
	{
		get { return m_GameState.m_GameCenterSigned; }
		set { m_GameState.m_GameCenterSigned = value; }
	}

	[SerializeField]
	private GameObject m_ImportSaveFeedback;
	#endregion

	#region Save state related Methods

	private const float	AUTO_SAVE_TIME	= 15.0f;		// In seconds.
	private float		m_AutoSaveTimer	= 0.0f;			// In seconds.
	[SerializeField]
	private bool		m_IsAutoSaving	= true;


	private readonly List<ISave> m_SavedModule = new List<ISave>();
	string m_SaveName = "ValerianSave";
	const string SAVE_FORMAT = "/{0}.json";

	private bool m_InternetRequiredPopupDisplayed;

	[SerializeField]
	private bool m_IsSaveEnabled = true;

	public bool IsSaveEnabled
	{
		get
		{
			return this.m_IsSaveEnabled;
		}
		set
		{
			this.m_IsSaveEnabled = value;
		}
	}

    public GameState GameState
    {
		get
		{
			return m_GameState;
		}
		set
		{
			m_GameState = value;
		}
	}

	public override void Register()
	{
		Manager.Save = this;
		Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, gameObject.name);
	}

	public override IEnumerator Init()
	{
		SpilGames.Unity.Spil.Instance.OnGameStateError += OnGameStateError;
		
		Manager.CDCore.Register((ICDCommandListener)this);
		Manager.CDCore.Register((ICDReportListener)this);
		
		yield return base.Init();
		
		Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, gameObject.name);
	}

	private void SetUserId()
	{
		SpilGames.Unity.Spil.Instance.SetUserId(
			"valerian", 
			SpilGames.Unity.Spil.Instance.GetSpilUserId()
		);
	}

	private bool m_AlreadyLoaded = false;

	void OnDestroy()
	{
		if(SpilGames.Unity.Spil.Instance != null)
			SpilGames.Unity.Spil.Instance.OnGameStateError -= OnGameStateError;

        if (Manager.Update != null)
            Manager.Update.Unregister(EUpdateType.Late, StandardUpdate);

		if(Manager.CDCore != null)
		{
			Manager.CDCore.Unregister((ICDCommandListener)this);
			Manager.CDCore.Unregister((ICDReportListener)this);
		}
	}

	private void StandardUpdate()
	{		
		// Auto save
		if(m_IsAutoSaving)
		{
			m_AutoSaveTimer += Time.deltaTime;
			if(m_AutoSaveTimer > AUTO_SAVE_TIME)
			{
				SaveGameState();
			}
		}
	}

	public void Register (ISave aSaveModule)
	{
		m_SavedModule.Add(aSaveModule);
	}

	public void Unregister (ISave aSaveModule)
	{
		m_SavedModule.Remove(aSaveModule);
	}

	public bool IsAlphaSaved()
	{
		return m_GameState.m_AlphaSectors != null && !m_GameState.m_AlphaSectors.IsNullOrEmpty();
	}

	public void ResetAlphaSectors()
	{
		m_GameState.m_AlphaSectors = null;
	}

	private JsonSerializerSettings GetJsonSettings()
	{
		JsonSerializerSettings lSettings = new JsonSerializerSettings();
		lSettings.TypeNameHandling = TypeNameHandling.Auto;
		lSettings.DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate;
		lSettings.NullValueHandling = NullValueHandling.Ignore;
		return lSettings;
	}

	public void LoadSaveState(bool a_SendOnGameStateLoaded = true)
	{
		if(m_AlreadyLoaded)
			return;
		m_AlreadyLoaded = true;
		
		string lJsonSaveStates = SpilGames.Unity.Spil.Instance.GetPrivateGameState();

		try
		{
			// Get private save state.
			if( string.IsNullOrEmpty(lJsonSaveStates) )
			{
				// Don't have nay save : create default save.
				m_GameState = new GameState(true);
			}
			else
			{
				// We parse the save.
				lJsonSaveStates = lJsonSaveStates.Replace("\\", string.Empty);
				m_GameState = JsonConvert.DeserializeObject<GameState>(lJsonSaveStates, GetJsonSettings());
			}
		}
		catch(Exception ex)
		{
            Debug.LogError("Deserialization does not ended correctly. You want to create a new save state? Message: " + ex.Message);
			Fabric.Crashlytics.Crashlytics.RecordCustomException( "Savegame deserialization fail!", ex.Message, ex.StackTrace );
			PopupConfig lPopupConfig = new PopupConfig() 
			{
				TitleLocKey = LocalizationDriver.Instance.GetString(ELocSections.PreDownload, "UI_POPUP_Save_Title"),
				TextLocKey = LocalizationDriver.Instance.GetString(ELocSections.PreDownload, "UI_POPUP_Save_Desc"),
				ConfirmButtonLocKey = LocalizationDriver.Instance.GetString(ELocSections.PreDownload, "UI_POPUP_Save_BTN_DeleteSave"), 
				CancelButtonLocKey = LocalizationDriver.Instance.GetString(ELocSections.PreDownload, "UI_POPUP_Save_BTN_Retry")
			};
			lPopupConfig.OnClose += OnGameDeserializationFailed;
			Manager.CDCore.BroadcastCommand( CDDispatchId.SCREEN_OPEN, EScreen.PopupError, lPopupConfig);
			// Not loaded: the popup's answer reads the save again.
			m_AlreadyLoaded = false;
			return;
		}
		

        ManageSavegameVersions(ref m_GameState);

		try		
		{
			// Spread the savestate to the "observers".
			if(a_SendOnGameStateLoaded)
			{
				for(int lId = 0; lId < m_SavedModule.Count; ++lId)
				{
					m_SavedModule[lId].OnGameStateLoaded(ref m_GameState);
				}
			}
		}
		catch (Exception ex)
		{
			Debug.Log ("Error while assigning data to managers. Stack : " + ex.StackTrace);
			return;
		}

		Manager.CDCore.BroadcastReport(CDDispatchId.SAVE_INITIAL_LOADING_DONE);
	}

    private void ManageSavegameVersions(ref GameState aGameStateToConvert)
    {
        // Update state
        if (m_GameState.m_SaveVersion != TemplateConfig.VersionsConfig().SavegameVersion)
        {
            // Step1: Convert savegame from version:1 to version:2
            try
            {
                if (m_GameState.m_SaveVersion <= 1)
                {
                    // This can be a savegame from version 1.0.X 
                    // Convert the loaded save into the new version
                    // Then increment the GameState .SaveVersion, i.e. 1 -> 2
                    SaveConverterV1 saveConverter = new SaveConverterV1();
                    saveConverter.Convert(ref aGameStateToConvert);
                    m_GameState.m_SaveVersion = 2;
                }
            }
            catch (Exception)
            {
                Debug.LogError("SaveManager::ManageSavegameVersion - Error in the SaveConverterV1.");
            }

            // Step2: Convert savegame from version:2 to version:3
            try
            {
                if (m_GameState.m_SaveVersion == 2)
                {
                    // This is a savegame from version 1.0.9 to 1.1.1 
                    // We have to add free energy here according to the deltatime stored in the savegame
                    SaveConverterV2 saveConverter = new SaveConverterV2();
                    saveConverter.Convert(ref aGameStateToConvert);
                    m_GameState.m_SaveVersion = 3;
                }
            }
            catch (Exception)
            {
                Debug.LogError("SaveManager::ManageSavegameVersion - Error in the SaveConverterV2.");
            }

            // Step3: Convert savegame from version:3 to version:4
            try
            {
                if (m_GameState.m_SaveVersion == 3)
                {
                    // This is a savegame from version 1.1.1 to 1.1.6
                    // We have to change the workshop content
                    SaveConverterV3 saveConverter = new SaveConverterV3();
                    saveConverter.Convert(ref aGameStateToConvert);
                    m_GameState.m_SaveVersion = 4;
                }
            }
            catch (Exception)
            {
                Debug.LogError("SaveManager::ManageSavegameVersion - Error in the SaveConverterV3.");
            }

            // Step4: Convert savegame from version:4 to version:5
            try
            {
                if (m_GameState.m_SaveVersion == 4)
                {
                    // This is a savegame from version 1.1.6 to 1.2.0
                    // We have to update the story flags
                    SaveConverterV4 saveConverter = new SaveConverterV4();
                    saveConverter.Convert(ref aGameStateToConvert);
                    m_GameState.m_SaveVersion = 5;
                }
            }
            catch (Exception)
            {
                Debug.LogError("SaveManager::ManageSavegameVersion - Error in the SaveConverterV4.");
            }

			// Step5: Convert savegame from version:5 to version:6
			try
			{
				if (m_GameState.m_SaveVersion == 5)
				{
					// This is a savegame from version 1.2.0 to 1.2.2
					// We need to replace the registry entry by the first dig VO
					SaveConverterV5 saveConverter = new SaveConverterV5();
					saveConverter.Convert(ref aGameStateToConvert);
					m_GameState.m_SaveVersion = 6;
				}
			}
			catch (Exception ex)
			{
				Debug.LogError("SaveManager::ManageSavegameVersion - Error in the SaveConverterV5. " + ex.Message);
			}

			// Step6: Convert savegame from version:6 to version:7
			try
			{
				if (m_GameState.m_SaveVersion == 6)
				{
					// This is a savegame from version 1.2.2 to 1.2.3
					// We need to replace the MP4 fullscreenFlags by file name from a dictionnary
					SaveConverterV6 saveConverter = new SaveConverterV6();
					saveConverter.Convert(ref aGameStateToConvert);
					m_GameState.m_SaveVersion = 7;
				}
			}
			catch (Exception ex)
			{
				Debug.LogError("SaveManager::ManageSavegameVersion - Error in the SaveConverterV6. " + ex.Message);
			}

			//Step 7 : Convert savegame from version:7 to version:8
			try
			{
				if (m_GameState.m_SaveVersion == 7)
				{
					//Paper Lab skill for paper jam
					SaveConverterV7 saveConverter = new SaveConverterV7();
					saveConverter.Convert(ref aGameStateToConvert);
					m_GameState.m_SaveVersion = 8;
				}
			}
			catch (Exception ex)
			{
				Debug.LogError("SaveManager::ManageSavegameVersion - Error in the SaveConverterV7. " + ex.Message);
			}
			
			//Step 8 : Convert savegame from version:8 to version:9
			try
			{
				if (m_GameState.m_SaveVersion == 8)
				{
					//22B Skills removal (10 -> 999 NRJ banked)
					SaveConverterV8 saveConverter = new SaveConverterV8();
					saveConverter.Convert(ref aGameStateToConvert);
					m_GameState.m_SaveVersion = 9;
				}
			}
			catch (Exception ex)
			{
				Debug.LogError("SaveManager::ManageSavegameVersion - Error in the SaveConverterV8. " + ex.Message);
			}
			
			//Step 9 : Convert savegame from version:9 to version:10
			try
			{
				if (m_GameState.m_SaveVersion == 9)
				{
					//X First time use for single use items
					SaveConverterV9 saveConverter = new SaveConverterV9();
					saveConverter.Convert(ref aGameStateToConvert);
					m_GameState.m_SaveVersion = 10;
				}
			}
			catch (Exception ex)
			{
				Debug.LogError("SaveManager::ManageSavegameVersion - Error in the SaveConverterV9. " + ex.Message);
			}

			//Step 10 : Convert savegame from version:10 to version:11
			try
			{
				if (m_GameState.m_SaveVersion == 10)
				{
					//Minimap reset for 1.2.11
					SaveConverterV10 saveConverter = new SaveConverterV10();
					saveConverter.Convert(ref aGameStateToConvert);
					m_GameState.m_SaveVersion = 11;
				}
			}
			catch (Exception ex)
			{
				Debug.LogError("SaveManager::ManageSavegameVersion - Error in the SaveConverterV10. " + ex.Message);
			}

			//Step 11 : Convert savegame from version:11 to version:12
			try
			{
				if (m_GameState.m_SaveVersion == 11)
				{
					//Unlock the components and show the minimap
					SaveConverterV11 saveConverter = new SaveConverterV11();
					saveConverter.Convert(ref aGameStateToConvert);
					m_GameState.m_SaveVersion++;
				}
			}
			catch (Exception ex)
			{
				Debug.LogError("SaveManager::ManageSavegameVersion - Error in the SaveConverterV11. " + ex.Message);
			}

			// The loaded game state is newer than the one in the versions config:
			// no converter matches it.
			if (m_GameState.m_SaveVersion > TemplateConfig.VersionsConfig().SavegameVersion)
			{
				Debug.LogError("The loaded savegame version isn't the same as the one in GlobalConfig and the loaded savegame version doesn't coincide with any save conversion. Implement the converter or double check your savegame versions.");
			}
        }  
    }
	
	private void OnGameDeserializationFailed(EScreenResponse aScreenResponse)
	{
		Dictionary<string, object> customEventData = new Dictionary<string, object>()
		{
			{ "location", "Loading screen" },
			{ "reason", "Deserialization failed" },
			{ "playerAwnser", ( ( aScreenResponse != EScreenResponse.Okay)?"Retry":"Delete" ) }
		};
		SpilGames.Unity.Spil.Instance.SendCustomEvent("saveGameDelete", customEventData);
		if(aScreenResponse == EScreenResponse.Okay)
		{
			// Delete save: the load below starts a new game as a first run does.
			DeleteSave();
		}
		// Retry
		LoadSaveState();
	}

	private string SerializeSaveStateToJson()
	{
		GameState lGameState = new GameState(false)
		{
			m_Revision = Manager.BuildInfo.SvnRevision,
			m_SaveVersion = TemplateConfig.VersionsConfig().SavegameVersion,
			m_FirstTimePlayed = FirstTimePlayed,
			m_GameCenterSigned = GameCenterSigned,
			m_GameCenterDismissed = GameCenterAlreadyAsked,
			m_FacebookID = FacebookId
		};

		// Spread the save to the "observers".
		for(int lId = 0; lId < m_SavedModule.Count; ++lId)
			m_SavedModule[lId].OnGameStateSaved(ref lGameState);

		
		// Serialize the save state into JSON format.
		return JsonConvert.SerializeObject(lGameState, GetJsonSettings());
	}

	/// <summary>
	/// Save all app state.
	/// </summary>
	public string SaveGameState()
	{
		if(m_IsSaveEnabled && Manager.PingServerManager.IsConnectedToServer)
		{
			m_AutoSaveTimer = 0.0f;

			string lJson = SerializeSaveStateToJson();

			// Save all things that need to be saved.
			SavePrivate (lJson);

			return lJson;
        }
		return string.Empty;
	}

	public string GetLastSaveState()
	{
		return SpilGames.Unity.Spil.Instance.GetPrivateGameState ();
	}

	/// <summary>
	/// Save in private cloud.
	/// </summary>
	static private void SavePrivate(string aNewSave)
	{
		SpilGames.Unity.Spil.Instance.SetPrivateGameState(aNewSave);
	}

	public void SaveLocal(string aSaveContent)
	{
		// For save local import/export
		File.WriteAllText(Application.persistentDataPath + "/" + GetFileName(), aSaveContent);
	}

	/// <summary>
	/// Delete private save state.
	/// </summary>
	public void DeleteSave()
	{
		// Nothing more to do
		if (string.IsNullOrEmpty(SpilGames.Unity.Spil.Instance.GetPrivateGameState ()))
		{
			Debug.LogWarning ("SavePrivate :: Save can't be done. No private savegame found!");
			return;
		}
		SavePrivate (string.Empty);
	}

	public string GetFileName()
	{
		return string.Format (SAVE_FORMAT, m_SaveName);
	}

	public int GetVideoState(string aFilename)
	{
		return m_GameState.m_VideosState.ContainsKey(aFilename)
			? m_GameState.m_VideosState[aFilename]
			: -1;
	}

	#endregion Save state related Methods

	#region Cheat Methods

	[Cheat(cCategory:"Save", cName:"Delete Save Private")]
	public static void CheatDeleteSavePrivate()
	{
		Manager.Save.DeleteSave();
	}

	/// <summary>
	/// Force save in private cloud
	/// </summary>
	[Cheat(cCategory:"Save", cName:"Save Private")]
	public static void CheatSavePrivate()
	{
		Manager.CDCore.BroadcastCommand(CDDispatchId.SAVE_GAME);
	}

    [Cheat(cCategory: "Save", cName: "Auto Save")]
    public static bool SetAutoSave
    {
		get { return Manager.Save.m_IsAutoSaving; } 
		set { Manager.Save.m_IsAutoSaving = value; }
    }

    /// <summary>
    /// Simulate the failure to save due to Ping Server not working
    /// - temporary disable the save
    /// - disable ping server
    /// - launch a save
    /// - restore the save state
    /// - restore the ping server
    /// </summary>
	[Cheat(cCategory: "Save", cName: "Simulate save with failed ping")]
    public static void SimulateSaveFailedPing()
    {
	    bool lSaveEnabled = Manager.Save.IsSaveEnabled;
	    Manager.Save.IsSaveEnabled = false;
		Manager.PingServerManager.StopPingServer();
	    Manager.CDCore.BroadcastCommand(CDDispatchId.SAVE_GAME);
	    Manager.Save.IsSaveEnabled = lSaveEnabled;
	    Manager.PingServerManager.StartPingServer();
    }

	public void OnCommand(CDDispatch aCDDispatch)
	{
		CDDispatchId lCommand = aCDDispatch.m_DispatchID;
		switch(lCommand)
		{
		case CDDispatchId.SAVE_GAME:
			if (!Manager.Tutorial.IsTutorialPlaying || m_IsAutoSaving)
			{
				SaveGameState();
			}
			break;
		case CDDispatchId.ENABLE_AUTO_SAVE:
			m_IsAutoSaving = (bool)aCDDispatch.m_Params[0];
			break;
		case CDDispatchId.CONFIG_GAME_UPDATE:
			LoadSaveState();
			break;
		case CDDispatchId.TUTORIAL_SAVE_GAME:
            SaveGameState();
			break;
		}
	}

	public void OnReport(CDDispatch aCDDispatch)
	{
		CDDispatchId lReport = aCDDispatch.m_DispatchID;
		switch(lReport)
		{
		case CDDispatchId.SAVE_INITIAL_LOADING_DONE:
			Manager.CDCore.BroadcastCommand(CDDispatchId.SAVE_GAME);
			Manager.Update.Register(EUpdateType.Late, StandardUpdate);
			break;
		case CDDispatchId.ACHIEVEMENT_CONNECT:
			bool lGameCenterSigned = (bool) aCDDispatch.m_Params[0];
			if (Manager.Save.GameCenterSigned != lGameCenterSigned)
			{
				Manager.Save.GameCenterSigned = lGameCenterSigned;
			}

			// Prevent spam when Game Center popup is cancelled
			if (!Manager.Save.GameCenterAlreadyAsked)
			{
				Manager.Save.GameCenterAlreadyAsked = true;
			}

			SaveGameState();
			break;
		case CDDispatchId.ACHIEVEMENT_SIGN_OUT:
			if (Manager.Save.GameCenterSigned)
			{
				Manager.Save.GameCenterSigned = false;
				SaveGameState();
			}
			break;
		}
	}
	
	#region Save Save Methods
	
	[Cheat(cCategory:"Save", cName:"Import Save", cParameterNames:new object[] { "Save" })]
	public static void CheatImportSave(string aFileName)
	{
		string filePath = Application.persistentDataPath + "/" + aFileName;

		if (File.Exists(filePath))
		{
			try
			{
				using (StreamReader streamReader = File.OpenText(filePath))
				{
					string fileLine = string.Empty;
					StringBuilder stringBuilder = new StringBuilder();

					while((fileLine = streamReader.ReadLine()) != null)
					{
						stringBuilder.Append(fileLine);
					}

					string saveStateData = stringBuilder.ToString();

					SetAutoSave = false;
					Manager.Save.IsSaveEnabled = false;

					// Delete private game state
					Manager.Save.DeleteSave();
					Manager.Save.SaveLocal(saveStateData);

					// Save Private Data
					SavePrivate(saveStateData);

					Manager.Save.DisplayImportedSaveFeedback();
				}
			}
			catch (Exception e)
			{
				Debug.LogError("[CHEAT] Import Save error: " + e);
			}
		}
		else 
		{
			Debug.LogError("[CHEAT] Import Save error: no such file or directory " + filePath);
		}
	}
	
	[Cheat(cCategory:"Save", cName:"Export Save")]
	public static void CheatExportSave()
	{
        string jsonSaveState = Manager.Save.SerializeSaveStateToJson();
        int saveVersion = TemplateConfig.VersionsConfig().SavegameVersion;
        DateTime now = DateTime.Now;

        string finalFile = Application.persistentDataPath +
		"/Save_v" + saveVersion
		+ "_" + now.Year
		+ "-" + now.Month.ToString().PadLeft(2, '0')
		+ "-" + now.Day.ToString().PadLeft(2, '0')
		+ "_" + SpilGames.Unity.Spil.Instance.GetSpilUserId();

		if (File.Exists(finalFile))
		{
			File.Delete(finalFile);
		}

		using (var fs = File.Create(finalFile))
		{
			Byte[] info = new UTF8Encoding(true).GetBytes(jsonSaveState);
			fs.Write(info, 0, info.Length);
		}
	}
	#endregion
	
	[Cheat(cCategory:"Save", cName:"Enable SaveGame")]
	[Cheat(cCategory:"~Util", cName:"Enable SaveGame")]
	public static bool EnableSaveGame
	{
		get { return Manager.Save.IsSaveEnabled; }
		set { Manager.Save.IsSaveEnabled = value; }
	}

	private void DisplayImportedSaveFeedback()
	{
		GameObject importedSaveFeedback = Instantiate(m_ImportSaveFeedback);
		importedSaveFeedback.transform.SetParent(Manager.Screen.GetLayerTransform(ELayer.ExitPopup), false);
	}

	#endregion Cheat methods

	#region Spil OnGameStateError
	private static void OnGameStateError(SpilGames.Unity.Base.SDK.SpilErrorMessage errorMessage) 
	{
		switch (errorMessage.id) 
		{
		case 404:
			// private gamestate by userid was not found, you can ignore this error
			Debug.LogWarning(errorMessage.id + " - " + errorMessage.name + " : " + errorMessage.message);
        	break;
		}
	}
	#endregion
}
