/*
 * Checks the core behaviour the game's features rest on: CDCore command and report dispatch,
 * ScreenManager open, close and change-current handling with its layers and transitions, and the
 * HUD hearing the start screen open. It also covers main UI rendering, the pinch from the hub,
 * toaster timing and UpdateType registration. Most tests reset global state with GameBoot.Reset or
 * World.Boot, then drive the game through Manager.CDCore broadcasts, stepping EngineLoop or World
 * time where work lands in later frames. Two private listeners record what CDCore delivers, so its
 * order and content can be asserted.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the jobs rest on: CDCore's delivery, ScreenManager's screen state, transitions and
/// rendering, the HUD at the start, the pinch and the in-game notifications' timing.
/// </summary>
public class CoreRulesTests
{
    /// <summary>
    /// Records every command and report in arrival order and runs an optional hook inside the
    /// delivery, so a test can broadcast, register or unregister from within a dispatch.
    /// </summary>
    private sealed class Listener : ICDCommandListener, ICDReportListener
    {
        public readonly List<CDDispatch> Seen = new List<CDDispatch>();
        public Action<CDDispatch> OnDispatch;

        public void OnCommand(CDDispatch aCDDispatch) { Seen.Add(aCDDispatch); if (OnDispatch != null) { OnDispatch(aCDDispatch); } }

        public void OnReport(CDDispatch aCDDispatch) { Seen.Add(aCDDispatch); if (OnDispatch != null) { OnDispatch(aCDDispatch); } }
    }

    /// <summary>
    /// A MonoBehaviour listener used to check that CDCore skips one whose GameObject was destroyed.
    /// </summary>
    private sealed class ListenerBehaviour : MonoBehaviour, ICDReportListener
    {
        public int Count;

        public void OnReport(CDDispatch aCDDispatch) { Count++; }
    }

    /// <summary>
    /// Resets the game's global state and returns a fresh CDCore on its own GameObject.
    /// </summary>
    private static CDCore NewCore()
    {
        GameBoot.Reset();
        return new GameObject("CDCore").AddComponent<CDCore>();
    }

    [Fact]
    public void DispatchIsSynchronousAndReentrantWithParamsUnwrapped()
    {
        CDCore l_Core = NewCore();
        Listener l_Saver = new Listener();
        Listener l_Observer = new Listener();
        // Answers SAVE_GAME by sending a report from inside the command's delivery, passing the
        // same params array on.
        l_Saver.OnDispatch = d => { if (d.m_DispatchID == CDDispatchId.SAVE_GAME) { l_Core.BroadcastReport(CDDispatchId.SAVE_INITIAL_LOADING_DONE, d.m_Params); } };
        l_Core.Register((ICDCommandListener)l_Saver);
        l_Core.Register((ICDReportListener)l_Observer);

        l_Core.BroadcastCommand(CDDispatchId.SAVE_GAME, new object[] { 1, "a" });
        l_Core.BroadcastReport(CDDispatchId.GAME_STARTED);

        // The nested report arrives before GAME_STARTED, so dispatch runs inside BroadcastCommand.
        // The object[] handed on becomes the params (1, "a") rather than one wrapped argument, and
        // a report with no params gets an empty array.
        Assert.Equal(2, l_Observer.Seen.Count);
        Assert.Equal(CDDispatchId.SAVE_INITIAL_LOADING_DONE, l_Observer.Seen[0].m_DispatchID);
        Assert.Equal(new object[] { 1, "a" }, l_Observer.Seen[0].m_Params);
        Assert.Empty(l_Observer.Seen[1].m_Params);
    }

    [Fact]
    public void ListenersChangedDuringABroadcastTakeEffectAtOnce()
    {
        CDCore l_Core = NewCore();
        Listener l_First = new Listener();
        Listener l_Removed = new Listener();
        Listener l_Added = new Listener();
        // While GAME_STARTED is being delivered to l_First, l_Removed is unregistered and l_Added
        // registered.
        l_First.OnDispatch = d => { l_Core.Unregister((ICDReportListener)l_Removed); l_Core.Register((ICDReportListener)l_Added); };
        l_Core.Register((ICDReportListener)l_First);
        l_Core.Register((ICDReportListener)l_Removed);

        l_Core.BroadcastReport(CDDispatchId.GAME_STARTED);
        // The removed listener is skipped at once, and the added one is not reached by the
        // broadcast already running.
        Assert.Empty(l_Removed.Seen);
        Assert.Empty(l_Added.Seen);

        l_Core.BroadcastReport(CDDispatchId.LOADING_END);
        // l_First registers l_Added again during this broadcast, and Single shows that the repeat
        // Register added no second entry.
        Assert.Single(l_Added.Seen);
    }

    [Fact]
    public void RegisterIsIdempotentAndDestroyedListenersAreSkipped()
    {
        CDCore l_Core = NewCore();
        Listener l_Both = new Listener();
        l_Core.Register(l_Both);
        l_Core.Register((ICDCommandListener)l_Both);
        l_Core.Register((ICDReportListener)l_Both);
        ListenerBehaviour l_Behaviour = new GameObject("Listener").AddComponent<ListenerBehaviour>();
        l_Core.Register(l_Behaviour);
        UnityEngine.Object.DestroyImmediate(l_Behaviour.gameObject);

        l_Core.BroadcastCommand(CDDispatchId.SAVE_GAME);
        l_Core.BroadcastReport(CDDispatchId.GAME_STARTED);

        // Three Register calls for one object still give one command and one report, two
        // dispatches in all; the destroyed behaviour is never called.
        Assert.Equal(2, l_Both.Seen.Count);
        Assert.Equal(0, l_Behaviour.Count);
    }

    [Fact]
    public void ThreadSafeReportIsDeliveredOnTheNextFrame()
    {
        CDCore l_Core = NewCore();
        Listener l_Observer = new Listener();
        l_Core.Register((ICDReportListener)l_Observer);

        // The report is raised on a worker thread and waited for, yet nothing arrives until the
        // next EngineLoop frame delivers it.
        Task.Run(() => l_Core.BroadcastReportThreadSafe(CDDispatchId.ACHIEVEMENT_CONNECT, true)).Wait();
        Assert.Empty(l_Observer.Seen);

        EngineLoop.Step();
        Assert.Equal(CDDispatchId.ACHIEVEMENT_CONNECT, Assert.Single(l_Observer.Seen).m_DispatchID);
    }

    /// <summary>
    /// Creates a BaseScreen named after the enum value and registers it with the ScreenManager
    /// under that value.
    /// </summary>
    private static BaseScreen AddScreen(EScreen aScreen)
    {
        BaseScreen l_Screen = new GameObject(aScreen.ToString()).AddComponent<BaseScreen>();
        Manager.Screen.AddSceneScreen(aScreen, l_Screen);
        return l_Screen;
    }

    [Fact]
    public void ScreenStateFollowsTheScreensReports()
    {
        GameBoot.Reset();
        Assert.True(GameBoot.Boot(out _));
        BaseScreen l_Daily = AddScreen(EScreen.DailyLogin);

        // DailyLogin, opened with an extra "info" argument, lands in the Overlay layer and leaves
        // the GameScreen layer empty.
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.DailyLogin, "info");
        Assert.True(Manager.Screen.IsScreenOpen(EScreen.DailyLogin));
        Assert.Contains(l_Daily, Manager.Screen.GetScreensInLayer(ELayer.Overlay));
        Assert.Empty(Manager.Screen.GetScreensInLayer(ELayer.GameScreen));

        // The screen closes itself; no SCREEN_CLOSE command goes to the manager.
        l_Daily.Close();
        // The manager's open state follows the screen's own Close, and its GameObject is
        // deactivated.
        Assert.False(Manager.Screen.IsScreenOpen(EScreen.DailyLogin));
        Assert.False(l_Daily.gameObject.activeSelf);

        // No prefab: reported, not opened.
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.PopupGeneric);
        // No screen was added for PopupGeneric, so the open request leaves GetScreen returning
        // null.
        Assert.Null(Manager.Screen.GetScreen(EScreen.PopupGeneric));
    }

    [Fact]
    public void ChangeCurrentSwapsTheGameScreenBehindTheTransition()
    {
        GameBoot.Reset();
        Assert.True(GameBoot.Boot(out GameBoot.Recorder l_Recorder));
        BaseScreen l_Agency = AddScreen(EScreen.AgencyScreen);
        BaseScreen l_Hangar = AddScreen(EScreen.HangarScreen);

        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CHANGE_CURRENT, EScreen.AgencyScreen);
        EngineLoop.Run(3);
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_CHANGE_CURRENT, EScreen.HangarScreen, "info");
        EngineLoop.Run(3);

        Assert.True(Manager.Screen.IsScreenOpen(EScreen.HangarScreen));
        Assert.False(Manager.Screen.IsScreenOpen(EScreen.AgencyScreen));
        Assert.Equal(EScreen.NONE, Manager.Screen.TransitionNextScreen);
        // The transition out carries the old and new screens, and the transition in adds the
        // caller's "info". The change report carries the new BaseScreen itself, and
        // TransitionNextScreen is back to NONE.
        Assert.Equal(new object[] { EScreen.AgencyScreen, EScreen.HangarScreen }, l_Recorder.Last(CDDispatchType.COMMAND, CDDispatchId.SCENE_TRANSITION_OUT).m_Params);
        Assert.Equal(new object[] { EScreen.AgencyScreen, EScreen.HangarScreen, "info" }, l_Recorder.Last(CDDispatchType.COMMAND, CDDispatchId.SCENE_TRANSITION_IN).m_Params);
        Assert.Same(l_Hangar, l_Recorder.Last(CDDispatchType.REPORT, CDDispatchId.SCREEN_CHANGE_CURRENT).m_Params[0]);
        // Only Hangar is left in the GameScreen layer, so the old game screen was taken out of it.
        Assert.Equal(new[] { l_Hangar }, Manager.Screen.GetScreensInLayer(ELayer.GameScreen));
    }

    private sealed class HudScreen : BaseScreen
    {
        public readonly List<EScreen> Opened = new List<EScreen>();

        /// <summary>
        /// Records the ScreenType of each screen reported as opened; that report's first param is
        /// the BaseScreen.
        /// </summary>
        public override void OnReport(CDDispatch aCDDispatch) { if (aCDDispatch.m_DispatchID == CDDispatchId.SCREEN_OPEN) { Opened.Add(((BaseScreen)aCDDispatch.m_Params[0]).ScreenType); } }
    }

    [Fact]
    public void TheHudHearsTheHubOpenAtTheStart()
    {
        GameBoot.Reset();
        HudScreen l_Hud = null;
        Action<AbstractManager> l_Build = null;
        // Unsubscribes on its first call, so it runs once when Starter reports a manager
        // initialised. There it puts the HUD under the Hud layer and adds the hub screen.
        l_Build = aModule =>
        {
            Starter.OnManagerInited -= l_Build;
            // The scene's HUD (quick access menu) and the hub screen.
            l_Hud = new GameObject("QuickAccess").AddComponent<HudScreen>();
            l_Hud.transform.SetParent(Manager.Screen.GetLayerTransform(ELayer.Hud), false);
            AddScreen(EScreen.AlphaView);
        };
        Starter.OnManagerInited += l_Build;
        // The finally also unsubscribes the hook if Boot throws before it runs.
        try
        {
            Assert.True(GameBoot.Boot(out _));
        }
        finally
        {
            Starter.OnManagerInited -= l_Build;
        }
        // The HUD was in place in time to hear the AlphaView hub open during boot.
        Assert.Contains(EScreen.AlphaView, l_Hud.Opened);
    }

    [Fact]
    public void AFullScreenOverlayStopsRenderingOnlyTheGameScreensUnderIt()
    {
        GameBoot.Reset();
        Assert.True(GameBoot.Boot(out _));
        // A layer counts as rendered only when every Canvas from it up through its parents is
        // enabled.
        Func<ELayer, bool> Rendered = aLayer => Array.TrueForAll(Manager.Screen.GetLayerTransform(aLayer).GetComponentsInParent<Canvas>(), aX => aX.enabled);

        // As the factory, the black market or a loot box opens (Overlay layer).
        Manager.CDCore.BroadcastCommand(CDDispatchId.ENABLE_MAIN_UI_RENDERING, false);
        // With main UI rendering off, the GameScreen chain holds a disabled Canvas while Overlay
        // and Hud still render.
        Assert.False(Manager.Screen.IsMainUiRendered);
        Assert.False(Rendered(ELayer.GameScreen));
        Assert.True(Rendered(ELayer.Overlay) && Rendered(ELayer.Hud));
    }

    [Fact]
    public void SpreadingTwoFingersOnTheHubGoesDownToTheDistrict()
    {
        World.Boot();
        Ui.Screen<AlphaScreen>(EScreen.AlphaView);
        AddScreen(EScreen.DistrictScreen);
        AddScreen(EScreen.GridScreen);
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.AlphaView);
        // Past the first tutorial, which blocks the 3D inputs.
        Manager.Input.BlockInput = false;
        EngineLoop.Step(1f);

        // The fingers start 20,20 apart (about 28.3 px) and spread to 50,50 and 250,250 (about
        // 282.8 px), ten times wider. One finger is then lifted, and two frames later District is
        // open and the hub closed.
        UnityEngine.Input.BeginTouch(0, new Vector2(140f, 140f));
        UnityEngine.Input.BeginTouch(1, new Vector2(160f, 160f));
        EngineLoop.Step();
        UnityEngine.Input.MoveTouch(0, new Vector2(50f, 50f));
        UnityEngine.Input.MoveTouch(1, new Vector2(250f, 250f));
        EngineLoop.Step();
        UnityEngine.Input.EndTouch(1);
        EngineLoop.Run(2);

        Assert.True(Manager.Screen.IsScreenOpen(EScreen.DistrictScreen));
        Assert.False(Manager.Screen.IsScreenOpen(EScreen.AlphaView));
    }

    [Fact]
    public void ATappedToasterEndsAndTheNextNotificationKeepsItsWholeDuration()
    {
        World.Boot();
        // The toaster pool and the HUD's notification screen, as the scene holds them.
        NotificationToaster l_Prefab = Ui.Build<NotificationToaster>();
        // Sets the PoolManager's m_Pools field to a pool whose prefab is the toaster, so the
        // screen can take toasters from it.
        World.Link(Manager.Pool, "m_Pools", new List<PoolManager.PoolSettings>
        {
            new PoolManager.PoolSettings { m_Id = PoolObjectId.NotificationToaster, m_Prefab = l_Prefab.gameObject.AddComponent<PoolObject>() },
        });
        NotificationScreen l_Screen = Ui.Build<NotificationScreen>();
        l_Screen.Setup(null);
        l_Screen.Open();
        NotificationData l_First = new NotificationData(TemplateConfig.GetNotification(FacadeNotification.TEMPLATE_ID_CREW_ARRIVED));
        NotificationData l_Second = new NotificationData(TemplateConfig.GetNotification(FacadeNotification.TEMPLATE_ID_ITEM_COMPLETE));
        Manager.CDCore.BroadcastCommand(CDDispatchId.NOTIFICATION_ADD, l_First);
        Manager.CDCore.BroadcastCommand(CDDispatchId.NOTIFICATION_ADD, l_Second);
        // The shown toaster is the one active in the hierarchy under the screen, or null when none
        // is.
        Func<NotificationToaster> Shown = () => Array.Find(l_Screen.GetComponentsInChildren<NotificationToaster>(), aX => aX.gameObject.activeInHierarchy);
        Assert.Same(l_First, Shown().Data);

        World.Pass(1f);
        // After one second the first toaster is tapped, and the second shows at once.
        Shown().GetComponentInChildren<UnityEngine.UI.Button>().onClick.Invoke();
        Assert.Same(l_Second, Shown().Data);
        // At 1 + Duration - 0.5 seconds the second is still up, and a second later nothing is
        // shown, so its timer ran from its own appearance.
        World.Pass(l_First.Duration - 0.5f);
        Assert.Same(l_Second, Shown().Data);
        World.Pass(1f);
        Assert.Null(Shown());
    }

    [Fact]
    public void AnActionUnregisteredThenRegisteredAgainBeforeTheNextRunKeepsRunning()
    {
        UpdateType l_Update = new UpdateType();
        int l_Calls = 0;
        Action l_Action = () => l_Calls++;
        l_Update.Register(l_Action);
        l_Update.RunUpdate();

        // A panel disabled and enabled again in the same frame.
        l_Update.Unregister(l_Action);
        l_Update.Register(l_Action);
        // Registering again before the next run cancels the removal, so both later runs call it: 1
        // + 2 = 3 calls.
        l_Update.RunUpdate();
        l_Update.RunUpdate();

        Assert.Equal(3, l_Calls);
    }
}
