using System.Collections;
using System.Collections.Generic;
using Allalor.Igloo.AssetBundle;
using Allalor.Igloo.AssetBundleUtil;
using Newtonsoft.Json;
using SpilGames.Unity;
using UnityEngine;

/// <summary>
/// Runs the boot behind the loading screen: opens it with its step count, registers every module
/// (MANAGER_REGISTER_ENDED each, then MANAGERS_REGISTER_ENDED), runs their Init coroutines until
/// each is ready (MANAGER_READY_TO_RUN), then PostInit; then loads the localization, the template
/// config, the asset bundles and the videos, each step reported as LOADERS_STEP_END, and sends
/// CONFIG_GAME_UPDATE for the save to load. When the loading screen reports LOADING_SCREEN_ENDED
/// it loads the Alpha scene, opens the hub and HUD screens, reports GAME_STARTED and resumes the
/// tutorial.
/// </summary>
public class LoadingModule : AbstractManager, ICDReportListener, ICDCommandListener
{
    /// <summary>
    /// The loading screen's steps: MANAGERS_REGISTER_ENDED, the five LOADERS_STEP_END of the
    /// boot (modules ready, localization, templates, asset bundles, videos) and
    /// SAVE_INITIAL_LOADING_DONE.
    /// </summary>
    public const int LOADING_STEPS = 7;

    private int m_RegisteredCount;
    private int m_ReadyCount;
    private bool m_IsLoadingScreenEnded;
    private bool m_IsGameStarted;
    private bool m_IsVideoDownloadFailed;

    public bool IsGameStarted
    {
        get { return m_IsGameStarted; }
    }

    #region AbstractManager

    public override void Register()
    {
        Manager.Loading = this;
        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, gameObject.name);
    }

    public override IEnumerator Init()
    {
        yield return base.Init();

        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, "LoadingModule");
    }

    private void OnDestroy()
    {
        if (Manager.CDCore != null)
        {
            Manager.CDCore.Unregister(this);
        }
    }

    #endregion

    #region Boot

    /// <summary>
    /// Coroutine of the whole boot, over the modules of Manager (CDCore and ScreenManager already
    /// running, this module among aModules).
    /// </summary>
    public IEnumerator Boot(List<AbstractManager> aModules)
    {
        Manager.CDCore.Register(this);

        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.LoadingScreen);
        Manager.CDCore.BroadcastCommand(CDDispatchId.LOADING_INCREASE_STEPS, LOADING_STEPS);

        RegisterModules(aModules);

        yield return InitModules(aModules);
        StepEnd();

        foreach (AbstractManager l_Module in aModules)
        {
            l_Module.PostInit();
            Starter.NotifyManagerInited(l_Module);
        }

        yield return Manager.LocalizationLoader.LoadSections();
        StepEnd();

        LoadTemplateConfig();
        StepEnd();

        yield return LoadAssetBundles();
        StepEnd();

        yield return DownloadVideos();
        StepEnd();

        Manager.CDCore.BroadcastCommand(CDDispatchId.CONFIG_GAME_UPDATE);

        while (!m_IsLoadingScreenEnded)
        {
            yield return null;
        }

        yield return StartGame();
    }

    private void RegisterModules(List<AbstractManager> aModules)
    {
        m_RegisteredCount = 0;
        foreach (AbstractManager l_Module in aModules)
        {
            l_Module.Register();
        }
        if (m_RegisteredCount < aModules.Count)
        {
            Debug.LogWarning("LoadingModule :: " + m_RegisteredCount + " of " + aModules.Count + " modules reported their registration");
        }
        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGERS_REGISTER_ENDED);
    }

    /// <summary>
    /// Starts every Init and waits until each module has reported ready, or its Init has ended
    /// without it (that one is logged).
    /// </summary>
    private IEnumerator InitModules(List<AbstractManager> aModules)
    {
        m_ReadyCount = 0;
        List<Coroutine> l_Inits = new List<Coroutine>();
        foreach (AbstractManager l_Module in aModules)
        {
            l_Inits.Add(l_Module.StartCoroutine(l_Module.Init()));
        }
        foreach (Coroutine l_Init in l_Inits)
        {
            yield return l_Init;
        }
        foreach (AbstractManager l_Module in aModules)
        {
            if (!l_Module.IsInit)
            {
                Debug.LogError("LoadingModule :: " + l_Module.GetType().Name + " did not complete its Init");
            }
        }
        if (m_ReadyCount < aModules.Count)
        {
            Debug.LogWarning("LoadingModule :: " + m_ReadyCount + " of " + aModules.Count + " modules reported ready to run");
        }
    }

    private void LoadTemplateConfig()
    {
        TextAsset l_File = Resources.Load<TextAsset>(TemplateConfig.TEMPLATE_LOCATION_CONFIG_RUNTIME + TemplateConfig.TEMPLATE_FILENAME_CONFIG);
        TemplateConfig l_Config = JsonConvert.DeserializeObject<TemplateConfig>(l_File.text, TemplateConfig.GetJsonSettings());
        l_Config.ExtractAllTemplates();
        Manager.ConfigModule.TemplateConfig = l_Config;

        // The publisher's remote config may override templates; it is applied after the local
        // tables are in place, which would otherwise overwrite it.
        string l_Remote = Spil.Instance.GetConfigAll();
        if (!string.IsNullOrEmpty(l_Remote))
        {
            GameConfig l_GameConfig = JsonConvert.DeserializeObject<GameConfig>(l_Remote, TemplateConfig.GetJsonSettings());
            if (l_GameConfig != null)
            {
                if (l_GameConfig.TemplateConfig != null)
                {
                    l_Config.MergeTemplates(l_GameConfig.TemplateConfig);
                }
                l_Config.MergeTemplates(l_GameConfig.TGlobalConfig);
                l_Config.MergeTemplates(l_GameConfig.TVersionConfig);
            }
        }

        ConfigModule.AllConfigLoaded = true;
    }

    /// <summary>
    /// Without a readable bundle config the bundle system stays off and the game runs on its
    /// scenes and resources alone.
    /// </summary>
    private IEnumerator LoadAssetBundles()
    {
        AssetBundleManager l_Bundles = Manager.AssetBundleManager;
        yield return l_Bundles.LoadConfig();
        if (AssetBundleConfig.Instance == null)
        {
            Debug.LogWarning("LoadingModule :: no asset bundle config, the game starts without asset bundles");
            yield break;
        }
        yield return l_Bundles.UpdateBundles();
        yield return l_Bundles.WaitInitComplete();
    }

    /// <summary>
    /// The videos are optional: when a download fails (the video manager opens its retry popup)
    /// the game goes on without them, and playing one ends in PLAYVIDEO_ERROR.
    /// </summary>
    private IEnumerator DownloadVideos()
    {
        bool l_Done = false;
        m_IsVideoDownloadFailed = false;
        Manager.Video.DownloadVideos(null, () => l_Done = true);
        while (!l_Done && !m_IsVideoDownloadFailed)
        {
            yield return null;
        }
    }

    private IEnumerator StartGame()
    {
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CLOSE, EScreen.LoadingScreen);

        AlphaManager l_Alpha = Manager.AlphaManager;
        int l_Level = (int)l_Alpha.CurrentAlphaLevel;
        if (l_Alpha.AlphaSceneNames != null && l_Level < l_Alpha.AlphaSceneNames.Length)
        {
            AssetBundleAndSceneName l_Scene = new AssetBundleAndSceneName { bundleName = null, sceneName = l_Alpha.AlphaSceneNames[l_Level] };
            yield return Manager.Resource.LoadSceneAsync(l_Scene, true);
        }
        else
        {
            Debug.LogError("LoadingModule :: AlphaManager has no scene name for " + l_Alpha.CurrentAlphaLevel);
        }

        // The HUD first, so that it hears the hub open as it does every later screen.
        OpenHudScreens();
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.AlphaView);

        m_IsGameStarted = true;
        Manager.CDCore.BroadcastReport(CDDispatchId.GAME_STARTED);
        Manager.CDCore.BroadcastCommand(CDDispatchId.TUTORIAL_CONTINUE_SAVED);
        Manager.CDCore.BroadcastReport(CDDispatchId.LOADING_END);
    }

    /// <summary>
    /// The HUD screens (quick access, main menu, notifications) live in the HUD layer of the
    /// scene and stay open all game.
    /// </summary>
    private void OpenHudScreens()
    {
        BaseScreen[] l_HudScreens = Manager.Screen.GetLayerTransform(ELayer.Hud).GetComponentsInChildren<BaseScreen>(true);
        if (l_HudScreens.Length == 0)
        {
            Debug.LogWarning("LoadingModule :: the scene holds no HUD screen");
        }
        foreach (BaseScreen l_Screen in l_HudScreens)
        {
            l_Screen.gameObject.SetActive(true);
            l_Screen.Setup(null);
            l_Screen.Open();
        }
    }

    private void StepEnd()
    {
        Manager.CDCore.BroadcastReport(CDDispatchId.LOADERS_STEP_END);
    }

    #endregion

    public void OnCommand(CDDispatch aCDDispatch)
    {
        if (aCDDispatch.m_DispatchID == CDDispatchId.SCREEN_OPEN && (EScreen)aCDDispatch.m_Params[0] == EScreen.PopupError)
        {
            m_IsVideoDownloadFailed = true;
        }
    }

    public void OnReport(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.MANAGER_REGISTER_ENDED:
                m_RegisteredCount++;
                break;

            case CDDispatchId.MANAGER_READY_TO_RUN:
                m_ReadyCount++;
                break;

            case CDDispatchId.SAVE_INITIAL_LOADING_DONE:
                Manager.CDCore.BroadcastReport(CDDispatchId.INITIAL_LOADING_SAVE_OVER);
                break;

            case CDDispatchId.LOADING_SCREEN_ENDED:
                m_IsLoadingScreenEnded = true;
                break;
        }
    }
}
