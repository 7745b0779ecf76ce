using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the jobs rest on: CDCore's delivery and ScreenManager's screen state and transitions.
/// </summary>
public class CoreRulesTests
{
    private sealed class Listener : ICDCommandListener, ICDReportListener
    {
        public readonly List<CDDispatch> Seen = new List<CDDispatch>();
        public Action<CDDispatch> OnDispatch;

        public void OnCommand(CDDispatch aCDDispatch) { Seen.Add(aCDDispatch); if (OnDispatch != null) { OnDispatch(aCDDispatch); } }

        public void OnReport(CDDispatch aCDDispatch) { Seen.Add(aCDDispatch); if (OnDispatch != null) { OnDispatch(aCDDispatch); } }
    }

    private sealed class ListenerBehaviour : MonoBehaviour, ICDReportListener
    {
        public int Count;

        public void OnReport(CDDispatch aCDDispatch) { Count++; }
    }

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
        l_Saver.OnDispatch = d => { if (d.m_DispatchID == CDDispatchId.SAVE_GAME) { l_Core.BroadcastReport(CDDispatchId.SAVE_INITIAL_LOADING_DONE, d.m_Params); } };
        l_Core.Register((ICDCommandListener)l_Saver);
        l_Core.Register((ICDReportListener)l_Observer);

        l_Core.BroadcastCommand(CDDispatchId.SAVE_GAME, new object[] { 1, "a" });
        l_Core.BroadcastReport(CDDispatchId.GAME_STARTED);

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
        l_First.OnDispatch = d => { l_Core.Unregister((ICDReportListener)l_Removed); l_Core.Register((ICDReportListener)l_Added); };
        l_Core.Register((ICDReportListener)l_First);
        l_Core.Register((ICDReportListener)l_Removed);

        l_Core.BroadcastReport(CDDispatchId.GAME_STARTED);
        Assert.Empty(l_Removed.Seen);
        Assert.Empty(l_Added.Seen);

        l_Core.BroadcastReport(CDDispatchId.LOADING_END);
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

        Assert.Equal(2, l_Both.Seen.Count);
        Assert.Equal(0, l_Behaviour.Count);
    }

    [Fact]
    public void ThreadSafeReportIsDeliveredOnTheNextFrame()
    {
        CDCore l_Core = NewCore();
        Listener l_Observer = new Listener();
        l_Core.Register((ICDReportListener)l_Observer);

        Task.Run(() => l_Core.BroadcastReportThreadSafe(CDDispatchId.ACHIEVEMENT_CONNECT, true)).Wait();
        Assert.Empty(l_Observer.Seen);

        EngineLoop.Step();
        Assert.Equal(CDDispatchId.ACHIEVEMENT_CONNECT, Assert.Single(l_Observer.Seen).m_DispatchID);
    }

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

        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.DailyLogin, "info");
        Assert.True(Manager.Screen.IsScreenOpen(EScreen.DailyLogin));
        Assert.Contains(l_Daily, Manager.Screen.GetScreensInLayer(ELayer.Overlay));
        Assert.Empty(Manager.Screen.GetScreensInLayer(ELayer.GameScreen));

        // The screen closes itself; no SCREEN_CLOSE command goes to the manager.
        l_Daily.Close();
        Assert.False(Manager.Screen.IsScreenOpen(EScreen.DailyLogin));
        Assert.False(l_Daily.gameObject.activeSelf);

        // No prefab: reported, not opened.
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.PopupGeneric);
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
        Assert.Equal(new object[] { EScreen.AgencyScreen, EScreen.HangarScreen }, l_Recorder.Last(CDDispatchType.COMMAND, CDDispatchId.SCENE_TRANSITION_OUT).m_Params);
        Assert.Equal(new object[] { EScreen.AgencyScreen, EScreen.HangarScreen, "info" }, l_Recorder.Last(CDDispatchType.COMMAND, CDDispatchId.SCENE_TRANSITION_IN).m_Params);
        Assert.Same(l_Hangar, l_Recorder.Last(CDDispatchType.REPORT, CDDispatchId.SCREEN_CHANGE_CURRENT).m_Params[0]);
        Assert.Equal(new[] { l_Hangar }, Manager.Screen.GetScreensInLayer(ELayer.GameScreen));
    }
}
