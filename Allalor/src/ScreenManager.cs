using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Opens, closes and swaps the screens of the UI. A screen is built from its ScreenData in
/// EScreenMap (its prefab, or the scene instance added with AddSceneScreen) under the transform of
/// its layer; a screen with neither is reported and not opened. Which screens are open is kept
/// from the SCREEN_OPEN and SCREEN_CLOSE reports the screens send, so a screen that closes itself
/// is known closed. SCREEN_CHANGE_CURRENT and SCREEN_CHANGE_SPECIFIC swap screens behind the scene
/// transition: SCENE_TRANSITION_OUT, wait for its _OVER report, swap, SCENE_TRANSITION_IN, wait for
/// its _OVER report, then report SCREEN_CHANGE_CURRENT with the new screen.
/// </summary>
public class ScreenManager : AbstractManager, ICDCommandListener, ICDReportListener
{
    private struct ScreenChange
    {
        public bool IsSpecific;
        public EScreen From;
        public EScreen To;
        public object Info;
    }

    [SerializeField]
    private Canvas m_MainCanvas;

    [SerializeField]
    private GameObject m_Blocker;

    private readonly Dictionary<ELayer, Transform> m_Layers = new Dictionary<ELayer, Transform>();

    /// <summary>
    /// Live screens this manager opened, in the order they were opened (closing ones included
    /// until their SCREEN_CLOSE report).
    /// </summary>
    private readonly List<BaseScreen> m_Screens = new List<BaseScreen>();

    /// <summary>
    /// Screens reported open and not yet reported closed, in the order of their reports.
    /// </summary>
    private readonly List<BaseScreen> m_OpenScreens = new List<BaseScreen>();

    private readonly HashSet<BaseScreen> m_Instantiated = new HashSet<BaseScreen>();
    private readonly Dictionary<EScreen, BaseScreen> m_SceneScreens = new Dictionary<EScreen, BaseScreen>();

    private readonly Queue<ScreenChange> m_PendingChanges = new Queue<ScreenChange>();
    private bool m_IsChanging;
    private bool m_TransitionOutOver;
    private bool m_TransitionInOver;

    private bool m_IsMainUiRendered = true;
    private EScreen m_TransitionNextScreen = EScreen.NONE;

    #region Properties

    public bool IsMainUiRendered
    {
        get { return m_IsMainUiRendered; }
    }

    /// <summary>
    /// The screen a change is going to, NONE when no change is running.
    /// </summary>
    public EScreen TransitionNextScreen
    {
        get { return m_TransitionNextScreen; }
    }

    #endregion

    #region AbstractManager

    private void Awake()
    {
        BuildLayers();
    }

    public override void Register()
    {
        Manager.Screen = this;
        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, gameObject.name);
    }

    public override IEnumerator Init()
    {
        Manager.CDCore.Register((ICDCommandListener)this);
        Manager.CDCore.Register((ICDReportListener)this);

        yield return base.Init();

        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, "ScreenManager");
    }

    private void OnDestroy()
    {
        if (Manager.CDCore != null)
        {
            Manager.CDCore.Unregister((ICDCommandListener)this);
            Manager.CDCore.Unregister((ICDReportListener)this);
        }
    }

    #endregion

    #region Static

    public static ScreenData GetScreenData(EScreen aScreen)
    {
        return EScreenMap.Value[aScreen];
    }

    /// <summary>
    /// True when the finger (or mouse pointer) is over a UI element.
    /// </summary>
    public static bool IsOverUI(int aFingerId)
    {
        return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject(aFingerId);
    }

    #endregion

    #region Queries

    public bool IsScreenOpen(EScreen aScreen)
    {
        return m_OpenScreens.Exists(aOpen => aOpen != null && aOpen.ScreenType == aScreen);
    }

    /// <summary>
    /// The last opened live screen of that type (opening, open or closing), or null.
    /// </summary>
    public BaseScreen GetScreen(EScreen aScreen)
    {
        for (int i = m_Screens.Count - 1; i >= 0; i--)
        {
            if (m_Screens[i] != null && m_Screens[i].ScreenType == aScreen)
            {
                return m_Screens[i];
            }
        }
        return null;
    }

    /// <summary>
    /// The type of the screen opened last among those still open, None when none is.
    /// </summary>
    public EScreen GetActiveScreenType()
    {
        for (int i = m_OpenScreens.Count - 1; i >= 0; i--)
        {
            if (m_OpenScreens[i] != null && m_OpenScreens[i].ScreenType != EScreen.None)
            {
                return m_OpenScreens[i].ScreenType;
            }
        }
        return EScreen.None;
    }

    /// <summary>
    /// The open screens placed under any of the given layers.
    /// </summary>
    public List<BaseScreen> GetScreensInLayer(params ELayer[] aLayers)
    {
        List<BaseScreen> l_Result = new List<BaseScreen>();
        foreach (BaseScreen l_Screen in m_OpenScreens)
        {
            if (l_Screen == null)
            {
                continue;
            }
            foreach (ELayer l_Layer in aLayers)
            {
                if (l_Screen.transform.IsChildOf(GetLayerTransform(l_Layer)))
                {
                    l_Result.Add(l_Screen);
                    break;
                }
            }
        }
        return l_Result;
    }

    /// <summary>
    /// The transform screens of that layer are placed under; None gives the UI root.
    /// </summary>
    public Transform GetLayerTransform(ELayer aLayer)
    {
        Transform l_Layer;
        return m_Layers.TryGetValue(aLayer, out l_Layer) ? l_Layer : m_MainCanvas.transform;
    }

    #endregion

    #region Screens

    /// <summary>
    /// A screen that lives in the scene rather than in a prefab (the loading screen): it is used
    /// when its type is opened, and hidden rather than destroyed when it closes.
    /// </summary>
    public void AddSceneScreen(EScreen aScreen, BaseScreen aInstance)
    {
        aInstance.ScreenType = aScreen;
        aInstance.transform.SetParent(GetLayerTransform(GetScreenData(aScreen).Layer), false);
        aInstance.gameObject.SetActive(false);
        m_SceneScreens[aScreen] = aInstance;
    }

    private BaseScreen OpenScreen(EScreen aScreen, object aInfo)
    {
        ScreenData l_Data = GetScreenData(aScreen);
        if (l_Data == null)
        {
            Debug.LogError("ScreenManager :: OpenScreen :: no ScreenData for " + aScreen + " in EScreenMap");
            return null;
        }

        BaseScreen l_Screen = GetScreen(aScreen);
        if (l_Screen != null && !l_Screen.IsOutroPlaying && !l_Data.IsStackable)
        {
            Debug.LogWarning("ScreenManager :: OpenScreen :: " + aScreen + " is already open");
            return l_Screen;
        }

        if (m_SceneScreens.TryGetValue(aScreen, out l_Screen) && l_Screen != null)
        {
            l_Screen.gameObject.SetActive(true);
        }
        else
        {
            BaseScreen l_Prefab = l_Data.Screen;
            if (l_Prefab == null)
            {
                Debug.LogError("ScreenManager :: OpenScreen :: the prefab of " + aScreen + " is missing, the screen is not opened");
                return null;
            }
            l_Screen = Instantiate(l_Prefab, GetLayerTransform(l_Data.Layer), false);
            l_Screen.gameObject.SetActive(true);
            m_Instantiated.Add(l_Screen);
        }

        l_Screen.ScreenType = aScreen;
        m_Screens.Remove(l_Screen);
        m_Screens.Add(l_Screen);
        l_Screen.Setup(aInfo);
        l_Screen.Open();
        return l_Screen;
    }

    private void CloseScreen(EScreen aScreen)
    {
        for (int i = m_Screens.Count - 1; i >= 0; i--)
        {
            BaseScreen l_Screen = m_Screens[i];
            if (l_Screen != null && l_Screen.ScreenType == aScreen && !l_Screen.IsOutroPlaying)
            {
                l_Screen.Close();
                return;
            }
        }
    }

    private void OnScreenClosed(BaseScreen aScreen)
    {
        m_OpenScreens.Remove(aScreen);
        if (!m_Screens.Remove(aScreen))
        {
            return;
        }
        if (m_Instantiated.Remove(aScreen))
        {
            Destroy(aScreen.gameObject);
        }
        else if (aScreen != null)
        {
            aScreen.gameObject.SetActive(false);
        }
    }

    private void SetScreenActive(EScreen aScreen, bool aActive)
    {
        BaseScreen l_Screen = GetScreen(aScreen);
        if (l_Screen != null)
        {
            l_Screen.gameObject.SetActive(aActive);
        }
    }

    /// <summary>
    /// The last live screen of the GameScreen layer: the one SCREEN_CHANGE_CURRENT replaces.
    /// </summary>
    private EScreen GetCurrentGameScreen()
    {
        for (int i = m_Screens.Count - 1; i >= 0; i--)
        {
            BaseScreen l_Screen = m_Screens[i];
            if (l_Screen != null && !l_Screen.IsOutroPlaying && GetScreenData(l_Screen.ScreenType).Layer == ELayer.GameScreen)
            {
                return l_Screen.ScreenType;
            }
        }
        return EScreen.None;
    }

    #endregion

    #region Transitions

    private void RequestChange(ScreenChange aChange)
    {
        m_PendingChanges.Enqueue(aChange);
        if (!m_IsChanging)
        {
            StartCoroutine(ChangeRoutine());
        }
    }

    private IEnumerator ChangeRoutine()
    {
        m_IsChanging = true;
        while (m_PendingChanges.Count > 0)
        {
            ScreenChange l_Change = m_PendingChanges.Dequeue();
            EScreen l_From = l_Change.IsSpecific ? l_Change.From : GetCurrentGameScreen();
            m_TransitionNextScreen = l_Change.To;

            m_TransitionOutOver = false;
            Manager.CDCore.BroadcastCommand(CDDispatchId.SCENE_TRANSITION_OUT, l_From, l_Change.To);
            while (!m_TransitionOutOver)
            {
                yield return null;
            }

            CloseScreen(l_From);
            BaseScreen l_To = OpenScreen(l_Change.To, l_Change.Info);

            m_TransitionInOver = false;
            Manager.CDCore.BroadcastCommand(CDDispatchId.SCENE_TRANSITION_IN, l_From, l_Change.To, l_Change.Info);
            while (!m_TransitionInOver)
            {
                yield return null;
            }

            m_TransitionNextScreen = EScreen.NONE;
            if (l_To != null)
            {
                Manager.CDCore.BroadcastReport(CDDispatchId.SCREEN_CHANGE_CURRENT, l_To);
            }
        }
        m_IsChanging = false;
    }

    #endregion

    #region Rendering

    private void BuildLayers()
    {
        if (m_MainCanvas == null)
        {
            GameObject l_Root = new GameObject("UIRoot");
            l_Root.transform.SetParent(transform, false);
            m_MainCanvas = l_Root.AddComponent<Canvas>();
            l_Root.AddComponent<CanvasScaler>();
            l_Root.AddComponent<GraphicRaycaster>();
        }

        foreach (ELayer l_Layer in Enum.GetValues(typeof(ELayer)))
        {
            if (l_Layer == ELayer.None)
            {
                continue;
            }
            Transform l_Transform = m_MainCanvas.transform.Find(l_Layer.ToString());
            if (l_Transform == null)
            {
                GameObject l_LayerObject = new GameObject(l_Layer.ToString());
                l_LayerObject.AddComponent<RectTransform>();
                l_Transform = l_LayerObject.transform;
                l_Transform.SetParent(m_MainCanvas.transform, false);
            }
            if (l_Transform.GetComponent<Canvas>() == null)
            {
                l_Transform.gameObject.AddComponent<Canvas>();
            }
            m_Layers[l_Layer] = l_Transform;
        }

        if (m_Blocker == null)
        {
            m_Blocker = new GameObject("Blocker");
            m_Blocker.AddComponent<RectTransform>();
            m_Blocker.AddComponent<Image>().raycastTarget = true;
            m_Blocker.transform.SetParent(m_MainCanvas.transform, false);
            m_Blocker.SetActive(false);
        }
        m_Blocker.transform.SetAsLastSibling();
    }

    /// <summary>
    /// The main UI is the game screens, which the full-screen screens of the Overlay layer
    /// (factory, black market, loot box...) cover: those and the HUD stay rendered.
    /// </summary>
    private void SetMainUiRendered(bool aRendered)
    {
        m_IsMainUiRendered = aRendered;
        GetLayerTransform(ELayer.GameScreen).GetComponent<Canvas>().enabled = aRendered;
    }

    private void Set3DRendered(bool aRendered)
    {
        Camera l_Camera = Camera.main;
        if (l_Camera != null)
        {
            l_Camera.enabled = aRendered;
        }
    }

    #endregion

    #region Dispatch

    public void OnCommand(CDDispatch aCDDispatch)
    {
        object[] l_Params = aCDDispatch.m_Params;
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.SCREEN_OPEN:
                OpenScreen((EScreen)l_Params[0], l_Params.Length > 1 ? l_Params[1] : null);
                break;

            case CDDispatchId.SCREEN_CLOSE:
                CloseScreen((EScreen)l_Params[0]);
                break;

            case CDDispatchId.SCREEN_CHANGE_CURRENT:
                RequestChange(new ScreenChange
                {
                    To = (EScreen)l_Params[0],
                    Info = l_Params.Length > 1 ? l_Params[1] : null
                });
                break;

            case CDDispatchId.SCREEN_CHANGE_SPECIFIC:
                RequestChange(new ScreenChange
                {
                    IsSpecific = true,
                    From = (EScreen)l_Params[0],
                    To = (EScreen)l_Params[1],
                    Info = l_Params.Length > 2 ? l_Params[2] : null
                });
                break;

            case CDDispatchId.SCREEN_ACTIVATE:
                SetScreenActive((EScreen)l_Params[0], true);
                break;

            case CDDispatchId.SCREEN_DEACTIVATE:
                SetScreenActive((EScreen)l_Params[0], false);
                break;

            case CDDispatchId.ENABLE_MAIN_UI_RENDERING:
                SetMainUiRendered((bool)l_Params[0]);
                break;

            case CDDispatchId.ENABLE_3D_RENDERING:
                Set3DRendered((bool)l_Params[0]);
                break;

            case CDDispatchId.BLOCKER_ENABLE:
                m_Blocker.SetActive((bool)l_Params[0]);
                break;
        }
    }

    public void OnReport(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.SCREEN_OPEN:
                {
                    BaseScreen l_Screen = aCDDispatch.m_Params[0] as BaseScreen;
                    if (l_Screen != null && !m_OpenScreens.Contains(l_Screen))
                    {
                        m_OpenScreens.Add(l_Screen);
                    }
                }
                break;

            case CDDispatchId.SCREEN_CLOSE:
                {
                    BaseScreen l_Screen = aCDDispatch.m_Params[0] as BaseScreen;
                    if (!ReferenceEquals(l_Screen, null))
                    {
                        OnScreenClosed(l_Screen);
                    }
                }
                break;

            case CDDispatchId.SCENE_TRANSITION_OUT_OVER:
                m_TransitionOutOver = true;
                break;

            case CDDispatchId.SCENE_TRANSITION_IN_OVER:
                m_TransitionInOver = true;
                break;
        }
    }

    #endregion
}
