/*
 * Serves as the registered error manager: it filters messages against a minimum level set in the
 * inspector and writes them to the Unity console, and fatal messages also open a popup that
 * reboots the game when closed. Error popups offer to write a report of the last save state and
 * current stack trace to persistent storage. Register and Init both use CDCore; Init also
 * subscribes to its commands so a REBOOT_GAME dispatch restarts the game, and OnDestroy
 * unsubscribes.
 */
using System;
using System.IO;
using allalor.common.log;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace com.selrinex.Valerian.Error
{
    using Debug = UnityEngine.Debug;

    public class ErrorManager : AbstractManager, ICDCommandListener
    {
        private const string FULL_REPORT_FILE_NAME = "/Valerian_Full_Report.txt";

        private const string MAIN_SCENE_NAME = "MainScene";

        #region textLocKey
        private const string SAVE_REPORT_DEVICE = "Save Full Report on Device";
        private const string DONT_SAVE_REPORT_DEVICE = "Don't Save Full Report";
        private const string BUTTON_TEXT = "OKAY!";
        #endregion
        
        /// <summary>
        /// Minimum level a message needs to be logged, compared by enum value in Log.
        /// </summary>
        [SerializeField]
        private LogLevel m_CurrentLogLevel;

        #region AbstractManager

        public override void Register()
        {
            // Once this is set, the global Debug wrapper routes its calls here during play.
            Manager.Error = this;

            Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, gameObject.name);
        }

        public override System.Collections.IEnumerator Init()
        {
            if (Manager.CDCore == null)
            {
                // global:: reaches the project's Debug wrapper, because Debug inside this
                // namespace is aliased to Unity's.
                global::Debug.LogError(gameObject.name + " - CDCore must be registered to the Master manager.");
                yield break;
            }

            yield return base.Init();
            Manager.CDCore.Register(this);

            Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, gameObject.name);
        }
  
        private void OnDestroy()
        {
            if (Manager.CDCore != null)
            {
                Manager.CDCore.Unregister(this);
            }
            else
            {
                global::Debug.LogError("CDCore isn't initialized at this time.");
            }
        }

        #endregion

        #region log

        public void Log(string aLog, LogLevel aLogLevel)
        {
            // Messages whose level value is below the configured minimum are dropped silently; an
            // undefined level throws.
            if (m_CurrentLogLevel <= aLogLevel)
            {
                switch (aLogLevel)
                {
                    case LogLevel.Debug:
                    case LogLevel.Info:
                    case LogLevel.Severe:
                        // These go straight to Unity's console through the alias; calling the
                        // wrapper here would re-enter this manager.
                        Debug.Log(aLog);
                        break;
                    case LogLevel.Warning:
                        Debug.LogWarning(aLog);
                        break;
                    case LogLevel.Error:
                        LogError(aLog);
                        break;
                    case LogLevel.Fatal:
                        LogFatal(aLog);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("aLogLevel", aLogLevel, null);
                }           
            }
        }

        public void LogInToaster(string aLog)
        {
            LaunchToasterError(aLog, LogLevel.Debug);
        }

        private void LogError(string aLog)
        {
            
            Debug.LogError(aLog);
        }

        private void LogFatal(string aLog)
        {
            // The popup opens before the console error is written, and closing it reboots the
            // game.
            LaunchRebootGameError(aLog, LogLevel.Fatal);

            Debug.LogError(aLog);
        }
        #endregion

        #region Errors

        private void ShowErrorPopup(PopupConfig aConfig)
        {
            // Replaces the labels from CreatePopupConfig so the confirm button offers to save the
            // report; OnDebugScreenClose is added after any close handler the caller attached.
            aConfig.CancelButtonLocKey = DONT_SAVE_REPORT_DEVICE;
            aConfig.ConfirmButtonLocKey = SAVE_REPORT_DEVICE;
            aConfig.OnClose += OnDebugScreenClose;

            Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN,
                                    EScreen.PopupGeneric,
                                    aConfig);
        }

        private PopupConfig CreatePopupConfig(string aLog, LogLevel aError)
        {
            return new PopupConfig
                   {
                       TitleLocKey = aError.ToString(),
                       TextLocKey = aLog,
                       ConfirmButtonLocKey = BUTTON_TEXT
                   };
        }

        public void LaunchReloadSaveError(string aLog, LogLevel aError)
        {
            PopupConfig popupConfig = CreatePopupConfig(aLog, aError);
            // Closing this popup reloads the save state, alongside the report handler that
            // ShowErrorPopup adds.
            popupConfig.OnClose += ReloadSaveGame;
            ShowErrorPopup(popupConfig);
        }

        private void LaunchRebootGameError(string aLog, LogLevel aError)
        {
            PopupConfig popupConfig = CreatePopupConfig(aLog, aError);
            popupConfig.OnClose += RebootGame;
            ShowErrorPopup(popupConfig);
        }

        private void LaunchToasterError(string aLog, LogLevel aError)
        {

        }

#endregion

        public string GetFullReportLog()
        {
            string lReturn = string.Empty;

            // The {1} slots put a newline on each side of the value, so each value sits on its own
            // line under its heading.
            lReturn += string.Format("Save Game: {1} {0} {1}", Manager.Save.GetLastSaveState(), '\n');
            lReturn += string.Format("Call Stack: {1} {0} {1}", Environment.StackTrace, '\n');
            lReturn += string.Format("Action History: {1} {0} {1}", string.Empty, '\n');
           
            return lReturn;
        }

        public void SaveFullReportOnDevice()
        {
            // The file name constant starts with a slash, so plain concatenation gives a path
            // inside persistent data; an existing report is overwritten.
            string lDirectory = Application.persistentDataPath + FULL_REPORT_FILE_NAME;
            File.WriteAllText(lDirectory, GetFullReportLog());

            Log(lDirectory, LogLevel.Info);
        }

        #region Handle callbacks

        public void OnCommand(CDDispatch aCDDispatch)
        {
            switch (aCDDispatch.m_DispatchID)
            {
                case CDDispatchId.REBOOT_GAME:
                    // A broadcast reboot takes the same path as the fatal popup, with a fixed Okay
                    // response.
                    RebootGame(EScreenResponse.Okay);
                    break;
               
                default:
                    break;
            }
        }

        private void ReloadSaveGame(EScreenResponse aResponse)
        {
            // Any response, including cancel, reloads the save state.
            Manager.Save.LoadSaveState(true);
        }

        private void RebootGame(EScreenResponse aResponse)
        {
            // Managers are torn down before MainScene loads by name; LoadScene only finds a scene
            // that is in the build settings.
            Manager.DestroyManagers();
            SceneManager.LoadScene(MAIN_SCENE_NAME);
        }

        private void OnDebugScreenClose(EScreenResponse aResponse)
        {
            // Only an Okay response writes the report file; other responses leave nothing on disk.
            if (aResponse == EScreenResponse.Okay)
            {
                SaveFullReportOnDevice();
            }
        }
        #endregion
    }
}
