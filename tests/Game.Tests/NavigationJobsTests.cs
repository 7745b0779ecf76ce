using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Newtonsoft.Json.Linq;
using SpilGames.Unity;
using SpilGames.Unity.Base.SDK;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs G2, G24, G27 and G28 (issue 10): hub navigation, notifications, the back button, pause and
/// resume; then the rules they rest on (screen stacking and layers, back-button priority).
/// </summary>
public class NavigationJobsTests : IDisposable
{
    private readonly List<EScreen> m_Linked = new List<EScreen>();

    /// <summary>
    /// The screen prefabs linked into EScreenMap (a shared asset) are unlinked after each test.
    /// </summary>
    public void Dispose()
    {
        foreach (EScreen l_Screen in m_Linked)
        {
            World.Link(ScreenManager.GetScreenData(l_Screen), "m_Screen", null);
        }
    }

    /// <summary>
    /// A screen prefab as its ScreenData links it: an inactive object with the screen component,
    /// which ScreenManager instantiates under the screen's layer on SCREEN_OPEN and destroys on
    /// close.
    /// </summary>
    private T Prefab<T>(EScreen aScreen) where T : BaseScreen
    {
        GameObject l_Object = new GameObject(aScreen.ToString());
        l_Object.SetActive(false);
        l_Object.AddComponent<RectTransform>();
        T l_Screen = l_Object.AddComponent<T>();
        World.Link(ScreenManager.GetScreenData(aScreen), "m_Screen", l_Screen);
        m_Linked.Add(aScreen);
        return l_Screen;
    }

    private static void Handle(BaseScreen aPrefab, EBackButtonHandle aId, BackButtonHandle.EBackButtonPriority aPriority)
    {
        BackButtonHandle l_Handle = aPrefab.gameObject.AddComponent<BackButtonHandle>();
        l_Handle.Id = aId;
        l_Handle.Priority = aPriority;
    }

    private static T Child<T>(Component aParent) where T : Component
    {
        GameObject l_Child = new GameObject(typeof(T).Name);
        l_Child.transform.SetParent(aParent.transform, false);
        return l_Child.AddComponent<T>();
    }

    /// <summary>
    /// The hub screen, with its year and population texts and the back-button handle that asks
    /// to quit.
    /// </summary>
    private AlphaScreen AlphaViewPrefab()
    {
        AlphaScreen l_Alpha = Prefab<AlphaScreen>(EScreen.AlphaView);
        World.Link(l_Alpha, "m_TxtYear", Child<TextMeshProUGUI>(l_Alpha));
        World.Link(l_Alpha, "m_TotalPopulationText", Child<TextMeshProUGUI>(l_Alpha));
        Handle(l_Alpha, EBackButtonHandle.AlphaViewScreen, BackButtonHandle.EBackButtonPriority.Low);
        return l_Alpha;
    }

    private static void Command(CDDispatchId aId, params object[] aParams)
    {
        Manager.CDCore.BroadcastCommand(aId, aParams);
    }

    private static BaseScreen Current(EScreen aScreen)
    {
        return Manager.Screen.GetScreen(aScreen);
    }

    private static void PressBack()
    {
        UnityEngine.Input.TapKey(KeyCode.Escape);
        EngineLoop.Step();
    }

    /// <summary>
    /// Runs frames until the condition holds or aSeconds of real time passed (the ping server
    /// answers on its own thread).
    /// </summary>
    private static bool WaitFor(Func<bool> aCondition, float aSeconds = 20f)
    {
        Stopwatch l_Clock = Stopwatch.StartNew();
        while (!aCondition())
        {
            if (l_Clock.Elapsed.TotalSeconds > aSeconds)
            {
                return false;
            }
            EngineLoop.Step();
            Thread.Sleep(2);
        }
        return true;
    }

    [Fact]
    public void G2_NavigateBetweenHubScreens()
    {
        GameBoot.Recorder l_Recorder = World.Boot();
        AlphaViewPrefab();
        Prefab<BaseScreen>(EScreen.DistrictScreen);
        Prefab<BaseScreen>(EScreen.GridScreen);
        Prefab<BaseScreen>(EScreen.SpaceMapScreen);

        // The quick access bar: Alpha, then District (Grid under it), then back to Alpha.
        Command(CDDispatchId.SCREEN_OPEN, EScreen.AlphaView);
        Assert.Equal(EScreen.AlphaView, Manager.Screen.GetActiveScreenType());
        Command(CDDispatchId.SCREEN_CLOSE, EScreen.AlphaView);
        Command(CDDispatchId.SCREEN_OPEN, EScreen.DistrictScreen);
        Command(CDDispatchId.SCREEN_OPEN, EScreen.GridScreen);
        Assert.False(Manager.Screen.IsScreenOpen(EScreen.AlphaView));
        Assert.Equal(new[] { Current(EScreen.DistrictScreen), Current(EScreen.GridScreen) }, Manager.Screen.GetScreensInLayer(ELayer.GameScreen));

        Command(CDDispatchId.SCREEN_CLOSE, EScreen.GridScreen);
        Command(CDDispatchId.SCREEN_CHANGE_SPECIFIC, EScreen.DistrictScreen, EScreen.AlphaView);
        EngineLoop.Step();
        Assert.Equal(new object[] { EScreen.DistrictScreen, EScreen.AlphaView }, l_Recorder.Last(CDDispatchType.REPORT, CDDispatchId.SCENE_TRANSITION_OUT_OVER).m_Params);
        Assert.Equal(new object[] { EScreen.DistrictScreen, EScreen.AlphaView, null }, l_Recorder.Last(CDDispatchType.REPORT, CDDispatchId.SCENE_TRANSITION_IN_OVER).m_Params);
        Assert.Same(Current(EScreen.AlphaView), l_Recorder.Last(CDDispatchType.REPORT, CDDispatchId.SCREEN_CHANGE_CURRENT).m_Params[0]);

        // The main menu's space map toggle: the current game screen (Alpha) is swapped for it.
        BroadcastScreenChange l_Toggle = new GameObject("BtnSpaceMap").AddComponent<BroadcastScreenChange>();
        l_Toggle.ScreenType = EScreen.SpaceMapScreen;
        l_Toggle.Broadcast();
        EngineLoop.Step();
        Assert.Equal(new object[] { EScreen.AlphaView, EScreen.SpaceMapScreen }, l_Recorder.Last(CDDispatchType.REPORT, CDDispatchId.SCENE_TRANSITION_OUT_OVER).m_Params);
        Assert.Equal(EScreen.SpaceMapScreen, Manager.Screen.GetActiveScreenType());
        Assert.Equal(new[] { Current(EScreen.SpaceMapScreen) }, Manager.Screen.GetScreensInLayer(ELayer.GameScreen));
        Assert.Null(Current(EScreen.AlphaView));
        Assert.Equal(EScreen.NONE, Manager.Screen.TransitionNextScreen);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
