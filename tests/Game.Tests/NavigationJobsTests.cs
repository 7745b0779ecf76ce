/*
 * Runs the screen, back-button and notification systems against a booted game. ScreenData in
 * EScreenMap is a shared asset, so each test links its own minimal screen prefabs through Prefab,
 * which records every linked screen for Dispose to unlink after the test. Screens are opened and
 * closed by CDCore commands. The checks read ScreenManager's layers and the Recorder's dispatches,
 * such as the transition reports, EXECUTE_BACK_BUTTON_CODE and NOTIFICATION_START. Tests that need
 * the server use GameBoot's ping server together with WaitFor, and GoToBackground captures the log
 * lines written while the pause is handled.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using SpilGames.Unity;
using SpilGames.Unity.Base.SDK;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// Hub navigation, notifications, the back button, pause and
/// resume; then the rules they rest on (screen stacking and layers, back-button priority).
/// </summary>
public class NavigationJobsTests : IDisposable
{
    /// <summary>
    /// The screens whose ScreenData received a test prefab in this test; Dispose walks this list to
    /// clear each link.
    /// </summary>
    private readonly List<EScreen> m_Linked = new List<EScreen>();

    /// <summary>
    /// The screen prefabs linked into EScreenMap (a shared asset) are unlinked after each test.
    /// </summary>
    public void Dispose()
    {
        // xUnit creates a new instance for each test and calls Dispose after it, so only this
        // test's links are cleared; a screen linked twice is simply cleared twice.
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
        // Set inactive before the screen component is added, as a prefab object is.
        l_Object.SetActive(false);
        l_Object.AddComponent<RectTransform>();
        T l_Screen = l_Object.AddComponent<T>();
        // Overwrites the shared ScreenData's m_Screen field, and the screen is recorded straight
        // after so that Dispose puts null back.
        World.Link(ScreenManager.GetScreenData(aScreen), "m_Screen", l_Screen);
        m_Linked.Add(aScreen);
        return l_Screen;
    }

    private static BackButtonHandle AddHandle(GameObject aObject, EBackButtonHandle aId, BackButtonHandle.EBackButtonPriority aPriority)
    {
        // The Id is what EXECUTE_BACK_BUTTON_CODE carries when this handle takes a press, and the
        // Priority decides which handle gets the press first.
        BackButtonHandle l_Handle = aObject.AddComponent<BackButtonHandle>();
        l_Handle.Id = aId;
        l_Handle.Priority = aPriority;
        return l_Handle;
    }

    private static T Child<T>(Component aParent) where T : Component
    {
        // A fresh child object under aParent that keeps its local position (false) and holds one
        // added T; it gives the hub prefab the text fields it links.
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
        // Low priority, so any open handle of higher priority, such as the quit popup's, takes a
        // press first.
        AddHandle(l_Alpha.gameObject, EBackButtonHandle.AlphaViewScreen, BackButtonHandle.EBackButtonPriority.Low);
        return l_Alpha;
    }

    private static void Command(CDDispatchId aId, params object[] aParams)
    {
        // The tests assert straight after a Command, relying on its listeners having run by the
        // time BroadcastCommand returns.
        Manager.CDCore.BroadcastCommand(aId, aParams);
    }

    private static BaseScreen Current(EScreen aScreen)
    {
        // Null when the screen is not open; for a type that stacks it is the copy opened last, as
        // the popup stacking test shows.
        return Manager.Screen.GetScreen(aScreen);
    }

    private static void PressBack()
    {
        UnityEngine.Input.TapKey(KeyCode.Escape);
        // One frame is stepped after the Escape tap so the back-button handling that reads the key
        // has run before the caller asserts.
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
            // The condition is checked before each step, so one that already holds costs no frame;
            // the 2 ms sleep gives the server thread time to answer between steps.
            if (l_Clock.Elapsed.TotalSeconds > aSeconds)
            {
                return false;
            }
            EngineLoop.Step();
            Thread.Sleep(2);
        }
        return true;
    }

    /// <summary>
    /// The game sent to the background: what it logs meanwhile (the notifications handed to the
    /// device).
    /// </summary>
    private static List<string> GoToBackground()
    {
        List<string> l_Log = new List<string>();
        // The handler only collects messages and is removed right after the pause, so the list
        // holds just what the pause logged; callers look for "scheduled <title>" lines in it.
        Application.LogCallback l_OnLog = (aMessage, aStack, aType) => l_Log.Add(aMessage);
        Application.logMessageReceived += l_OnLog;
        EngineLoop.SendApplicationPause(true);
        Application.logMessageReceived -= l_OnLog;
        return l_Log;
    }

    [Fact]
    public void NavigateBetweenHubScreens()
    {
        GameBoot.Recorder l_Recorder = World.Boot();
        AlphaViewPrefab();
        Prefab<BaseScreen>(EScreen.DistrictScreen);
        Prefab<BaseScreen>(EScreen.GridScreen);
        Prefab<BaseScreen>(EScreen.SpaceMapScreen);

        // The quick access bar: Alpha, then District (Grid under it), then back to Alpha.
        Command(CDDispatchId.SCREEN_OPEN, EScreen.AlphaView);
        Assert.Equal(EScreen.AlphaView, Manager.Screen.GetActiveScreenType());
        // Alpha is closed before District opens, so GameScreen then holds District and Grid
        // stacked in the order they were opened.
        Command(CDDispatchId.SCREEN_CLOSE, EScreen.AlphaView);
        Command(CDDispatchId.SCREEN_OPEN, EScreen.DistrictScreen);
        Command(CDDispatchId.SCREEN_OPEN, EScreen.GridScreen);
        Assert.False(Manager.Screen.IsScreenOpen(EScreen.AlphaView));
        Assert.Equal(new[] { Current(EScreen.DistrictScreen), Current(EScreen.GridScreen) }, Manager.Screen.GetScreensInLayer(ELayer.GameScreen));

        Command(CDDispatchId.SCREEN_CLOSE, EScreen.GridScreen);
        // Changing from District to Alpha: after a frame, both transition reports carry the
        // from/to pair (the in-report with a third, null parameter), and SCREEN_CHANGE_CURRENT
        // names the new Alpha instance.
        Command(CDDispatchId.SCREEN_CHANGE_SPECIFIC, EScreen.DistrictScreen, EScreen.AlphaView);
        EngineLoop.Step();
        Assert.Equal(new object[] { EScreen.DistrictScreen, EScreen.AlphaView }, l_Recorder.Last(CDDispatchType.REPORT, CDDispatchId.SCENE_TRANSITION_OUT_OVER).m_Params);
        Assert.Equal(new object[] { EScreen.DistrictScreen, EScreen.AlphaView, null }, l_Recorder.Last(CDDispatchType.REPORT, CDDispatchId.SCENE_TRANSITION_IN_OVER).m_Params);
        Assert.Same(Current(EScreen.AlphaView), l_Recorder.Last(CDDispatchType.REPORT, CDDispatchId.SCREEN_CHANGE_CURRENT).m_Params[0]);

        // The main menu's space map toggle: the current game screen (Alpha) is swapped for it.
        BroadcastScreenChange l_Toggle = new GameObject("BtnSpaceMap").AddComponent<BroadcastScreenChange>();
        l_Toggle.ScreenType = EScreen.SpaceMapScreen;
        // With ScreenType set, Broadcast swaps the current game screen, here Alpha, for the space
        // map in one transition.
        l_Toggle.Broadcast();
        EngineLoop.Step();
        Assert.Equal(new object[] { EScreen.AlphaView, EScreen.SpaceMapScreen }, l_Recorder.Last(CDDispatchType.REPORT, CDDispatchId.SCENE_TRANSITION_OUT_OVER).m_Params);
        Assert.Equal(EScreen.SpaceMapScreen, Manager.Screen.GetActiveScreenType());
        // After the swap only the space map is in GameScreen, the Alpha copy is gone, and no
        // transition is left pending (TransitionNextScreen is back to NONE).
        Assert.Equal(new[] { Current(EScreen.SpaceMapScreen) }, Manager.Screen.GetScreensInLayer(ELayer.GameScreen));
        Assert.Null(Current(EScreen.AlphaView));
        Assert.Equal(EScreen.NONE, Manager.Screen.TransitionNextScreen);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void NotificationsInGameLocalAndPush()
    {
        GameBoot.Recorder l_Recorder = World.Boot();
        Shuttle l_Shuttle = World.FirstShuttle();
        // The launch starts a timed flight; its arrival is checked twice, first as a scheduled
        // device notification while in the background, then as an in-game notification on
        // completion.
        Manager.CDCore.BroadcastCommand(CDDispatchId.SPACEMAP_LAUNCH_SHUTTLE, l_Shuttle, World.SUBZONE);

        // Sent to the background while the shuttle flies: its arrival and the launch reminder
        // are handed to the device.
        List<string> l_Log = GoToBackground();
        // Matched by substring, because each log line holds more than the scheduled title.
        Assert.Contains(l_Log, aLine => aLine.Contains("scheduled LOCALNOTIF_TravelShuttle_Title"));
        Assert.Contains(l_Log, aLine => aLine.Contains("scheduled LOCALNOTIF_Reminder_1Day_Title"));

        // The arrival (TIMED_ACTION_COMPLETE) becomes an in-game notification, shown for its
        // template's duration.
        World.Pass(Manager.SpaceMap.GetTravelTime(l_Shuttle, World.SUBZONE) + 1);
        // The first parameter of the last NOTIFICATION_ADD is the arrival's data; that same object
        // must be the one started, with no END sent until its Duration has also passed.
        NotificationData l_Data = (NotificationData)l_Recorder.Last(CDDispatchType.COMMAND, CDDispatchId.NOTIFICATION_ADD).m_Params[0];
        Assert.Equal(FacadeNotification.TEMPLATE_ID_CREW_ARRIVED, l_Data.Template.TemplateId.Id);
        Assert.Same(l_Data, l_Recorder.Last(CDDispatchType.COMMAND, CDDispatchId.NOTIFICATION_START).m_Params[0]);
        Assert.False(l_Recorder.Has(CDDispatchType.COMMAND, CDDispatchId.NOTIFICATION_END));
        World.Pass(l_Data.Duration);
        Assert.True(l_Recorder.Has(CDDispatchType.COMMAND, CDDispatchId.NOTIFICATION_END));

        // A push notification's reward from the publisher's server.
        Spil.Instance.SimulatePushReward(new PushNotificationRewardResponse { data = new PushNotificationRewardResponse.PushNotificationRewardData { eventData = new PushNotificationRewardResponse.PushNotificationRewardEventData { reward = 1 } } });
        // The simulated reward of 1 must come back out of the game as a
        // SPIL_PUSH_NOTIFICATION_RECEIVED report.
        Assert.True(l_Recorder.Has(CDDispatchType.REPORT, CDDispatchId.SPIL_PUSH_NOTIFICATION_RECEIVED));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void BackOnTheHubAsksToQuit()
    {
        GameBoot.Recorder l_Recorder = World.Boot();
        AlphaViewPrefab();
        // The quit popup gets a High GenericPopup handle, above the hub's Low one, so once the
        // popup is open a press goes to it.
        AddHandle(Prefab<BasePopup>(EScreen.PopupExit).gameObject, EBackButtonHandle.GenericPopup, BackButtonHandle.EBackButtonPriority.High);
        Command(CDDispatchId.SCREEN_OPEN, EScreen.AlphaView);
        EngineLoop.Step();

        // Nothing above the hub: its handle asks whether to quit.
        PressBack();
        Assert.Equal(EBackButtonHandle.AlphaViewScreen, l_Recorder.Last(CDDispatchType.COMMAND, CDDispatchId.EXECUTE_BACK_BUTTON_CODE).m_Params[0]);
        // The hub's handle opened PopupExit, and it is the only screen in the ExitPopup layer.
        Assert.Equal(new[] { Current(EScreen.PopupExit) }, Manager.Screen.GetScreensInLayer(ELayer.ExitPopup));
        // A frame passes between presses, as in the Back helper further down, before the next
        // handle is expected to answer.
        EngineLoop.Step();

        // Back on the quit popup is its stay button.
        PressBack();
        Assert.Equal(EBackButtonHandle.GenericPopup, l_Recorder.Last(CDDispatchType.COMMAND, CDDispatchId.EXECUTE_BACK_BUTTON_CODE).m_Params[0]);
        Assert.False(Manager.Screen.IsScreenOpen(EScreen.PopupExit));
        Assert.True(Manager.Screen.IsScreenOpen(EScreen.AlphaView));

        // The popup gone with its handle, the hub asks again.
        EngineLoop.Step();
        PressBack();
        Assert.True(Manager.Screen.IsScreenOpen(EScreen.PopupExit));
    }

    [Fact]
    public void ResumeWaitsBehindTheLoadingOverlayForTheServer()
    {
        GameBoot.Reset();
        using (GameBoot.StartPingServer())
        {
            Assert.True(GameBoot.Boot(out GameBoot.Recorder l_Recorder));
            // LoadingOverlay needs a linked prefab to open; the resume is expected to open it at
            // once.
            Prefab<BaseScreen>(EScreen.LoadingOverlay);
            int l_Updates = 0;
            // A counter on the Normal update loop shows whether game updates run: it must stay
            // still for a frame while the overlay waits for the server, then move on once the ping
            // has succeeded.
            Manager.Update.Register(EUpdateType.Normal, () => l_Updates++);

            EngineLoop.SendApplicationPause(true);
            EngineLoop.SendApplicationPause(false);
            Assert.True(Manager.Screen.IsScreenOpen(EScreen.LoadingOverlay));
            int l_Paused = l_Updates;
            EngineLoop.Step();
            Assert.Equal(l_Paused, l_Updates);

            Assert.True(WaitFor(() => !Manager.Screen.IsScreenOpen(EScreen.LoadingOverlay)));
            Assert.True(l_Recorder.Has(CDDispatchType.REPORT, CDDispatchId.PING_SERVER_SUCCESS));
            // The last APPLICATION_ON_PAUSE report carries false, so the resume was reported after
            // the pause.
            Assert.False((bool)l_Recorder.Last(CDDispatchType.REPORT, CDDispatchId.APPLICATION_ON_PAUSE).m_Params[0]);
            EngineLoop.Step();
            Assert.True(l_Updates > l_Paused);
        }
    }

    [Fact]
    public void ScreensStackOnlyWhenTheirDataSaysSoAndLayersDrawInOrder()
    {
        World.Boot();
        Prefab<BaseScreen>(EScreen.AgencyScreen);
        Prefab<BaseScreen>(EScreen.PopupGeneric);

        Command(CDDispatchId.SCREEN_OPEN, EScreen.AgencyScreen);
        Command(CDDispatchId.SCREEN_OPEN, EScreen.AgencyScreen);
        // Opening AgencyScreen twice still leaves a single one in GameScreen, while PopupGeneric
        // opened twice gives two copies stacked in Overlay: stacking follows each screen's data,
        // not its layer.
        BaseScreen l_Agency = Assert.Single(Manager.Screen.GetScreensInLayer(ELayer.GameScreen));
        Command(CDDispatchId.SCREEN_OPEN, EScreen.PopupGeneric);
        BaseScreen l_First = Current(EScreen.PopupGeneric);
        Command(CDDispatchId.SCREEN_OPEN, EScreen.PopupGeneric);
        BaseScreen l_Second = Current(EScreen.PopupGeneric);
        Assert.Equal(new[] { l_First, l_Second }, Manager.Screen.GetScreensInLayer(ELayer.Overlay));

        // A close takes the popup opened last; the one under it, then the game screen, are current.
        Command(CDDispatchId.SCREEN_CLOSE, EScreen.PopupGeneric);
        // A frame is stepped before the checks, by which time the second popup's object has been
        // destroyed.
        EngineLoop.Step();
        Assert.Same(l_First, Current(EScreen.PopupGeneric));
        // Compared with == instead of Assert.Null, so Unity's overloaded equality counts the
        // destroyed object as null.
        Assert.True(l_Second == null); // destroyed
        Command(CDDispatchId.SCREEN_CLOSE, EScreen.PopupGeneric);
        // The second close removes the remaining popup, leaving the agency screen active.
        Assert.Equal(EScreen.AgencyScreen, Manager.Screen.GetActiveScreenType());

        // Each screen sits under its layer, and the layers follow ELayer up the UI root.
        Assert.Same(Manager.Screen.GetLayerTransform(ELayer.GameScreen), l_Agency.transform.parent);
        ELayer[] l_Layers = { ELayer.GameScreen, ELayer.Hud, ELayer.Overlay, ELayer.ExitPopup };
        // Each pair of neighbouring layers must have rising sibling indices under the UI root, so
        // GameScreen is drawn first and ExitPopup last, over the rest.
        for (int i = 1; i < l_Layers.Length; i++)
        {
            Assert.True(Manager.Screen.GetLayerTransform(l_Layers[i - 1]).GetSiblingIndex() < Manager.Screen.GetLayerTransform(l_Layers[i]).GetSiblingIndex());
        }
    }

    [Fact]
    public void BackGoesToTheNewestHandleOfTheHighestPriority()
    {
        GameBoot.Recorder l_Recorder = World.Boot();
        // Steps a frame, broadcasts ON_BACK_BUTTON_PRESSED as a report, and returns the Id of the
        // first EXECUTE_BACK_BUTTON_CODE recorded after it, or null when none was sent.
        Func<object> Back = () =>
        {
            EngineLoop.Step();
            int l_Count = l_Recorder.Dispatches.Count;
            Manager.CDCore.BroadcastReport(CDDispatchId.ON_BACK_BUTTON_PRESSED);
            // Skipping to the count taken before the broadcast keeps dispatches from earlier
            // presses out of the search.
            CDDispatch l_Executed = l_Recorder.Dispatches.Skip(l_Count).FirstOrDefault(aX => aX.m_DispatchID == CDDispatchId.EXECUTE_BACK_BUTTON_CODE);
            return l_Executed == null ? null : l_Executed.m_Params[0];
        };
        GameObject l_Hangar = new GameObject("HangarScreen");
        AddHandle(new GameObject("AlphaScreen"), EBackButtonHandle.AlphaViewScreen, BackButtonHandle.EBackButtonPriority.Low);
        // Hangar and Factory share Medium priority; Factory's handle is added last, so it answers
        // first: among equal priorities the newest handle wins.
        AddHandle(l_Hangar, EBackButtonHandle.HangarScreen, BackButtonHandle.EBackButtonPriority.Medium);
        BackButtonHandle l_Factory = AddHandle(new GameObject("FactoryScreen"), EBackButtonHandle.FactoryScreen, BackButtonHandle.EBackButtonPriority.Medium);
        Assert.Equal(EBackButtonHandle.FactoryScreen, Back());
        // Destroy takes effect at the end of a frame, and Back steps one first, so the factory
        // handle is gone when the hangar is expected to answer.
        UnityEngine.Object.Destroy(l_Factory.gameObject);
        Assert.Equal(EBackButtonHandle.HangarScreen, Back());

        // A hidden handle of the highest priority passes the press on within its priority only.
        GameObject l_Popup = new GameObject("PopupNewRace");
        AddHandle(l_Popup, EBackButtonHandle.NewRacePopup, BackButtonHandle.EBackButtonPriority.High);
        EngineLoop.Step();
        l_Popup.SetActive(false);
        // With no other High handle, the inactive one swallows the press: the hangar's Medium
        // handle is not reached and no code is executed.
        Assert.Null(Back());
        // Destroyed so that the later presses fall back to the hangar's handle.
        UnityEngine.Object.Destroy(l_Popup);

        // A screen's sub-menu handle goes over the screen's own until it is removed.
        Manager.BackButtonManager.AddSubMenuBackButton(l_Hangar, EBackButtonHandle.FilterHangarSubScreen);
        Assert.Equal(EBackButtonHandle.FilterHangarSubScreen, Back());
        Manager.BackButtonManager.RemoveSubMenuBackButton(EBackButtonHandle.FilterHangarSubScreen);
        Assert.Equal(EBackButtonHandle.HangarScreen, Back());
    }

    [Fact]
    public void WaitingNotificationsStartByPriorityOnceTheShownOneIsRemoved()
    {
        GameBoot.Recorder l_Recorder = World.Boot();
        // Add wraps a notification template in new NotificationData and sends it with
        // NOTIFICATION_ADD; Shown returns the data carried by the last NOTIFICATION_START.
        Func<string, NotificationData> Add = aId =>
        {
            NotificationData l_Data = new NotificationData(TemplateConfig.GetNotification(aId));
            Command(CDDispatchId.NOTIFICATION_ADD, l_Data);
            return l_Data;
        };
        Func<object> Shown = () => l_Recorder.Last(CDDispatchType.COMMAND, CDDispatchId.NOTIFICATION_START).m_Params[0];

        // Added in the order item complete, crew arrived, critical conflict; only the first is
        // started, and the other two wait.
        NotificationData l_Shown = Add(FacadeNotification.TEMPLATE_ID_ITEM_COMPLETE);
        NotificationData l_Medium = Add(FacadeNotification.TEMPLATE_ID_CREW_ARRIVED);
        NotificationData l_High = Add(FacadeNotification.TEMPLATE_ID_CRITICAL_CONFLICT);
        World.Pass(l_Shown.Duration);
        Assert.True(l_Recorder.Has(CDDispatchType.COMMAND, CDDispatchId.NOTIFICATION_END));
        // The END after the first one's Duration starts nothing new: the last one started is still
        // the first.
        Assert.Same(l_Shown, Shown());

        // The notification screen removes its toaster: the next one starts.
        Command(CDDispatchId.NOTIFICATION_REMOVE);
        // Critical conflict was added last but starts before crew arrived, so waiting
        // notifications are taken by priority rather than by arrival order.
        Assert.Same(l_High, Shown());
        Command(CDDispatchId.NOTIFICATION_REMOVE);
        Assert.Same(l_Medium, Shown());
    }

    [Fact]
    public void LocalNotificationsComeBackFromTheSaveWithTheReminderAtItsHour()
    {
        string l_DataPath = GameBoot.Reset();
        using (GameBoot.StartPingServer())
        {
            Assert.True(GameBoot.Boot(out _));
            // Waits for the connection so that TUTORIAL_SAVE_GAME below writes the save file.
            Assert.True(WaitFor(() => Manager.PingServerManager.IsConnectedToServer));
            Command(CDDispatchId.SPACEMAP_LAUNCH_SHUTTLE, World.FirstShuttle(), World.SUBZONE);
            Command(CDDispatchId.TUTORIAL_SAVE_GAME);
            JObject l_Save = JObject.Parse(File.ReadAllText(GameBoot.SavePath));
            // The saved JSON holds exactly one local notification, the shuttle's, identified by
            // its TemplateId.
            Assert.Equal("LOCALNOTIF_TravelShuttle", (string)l_Save["LocalNotifications"].Single()["TemplateId"]);

            GameBoot.Reset(l_DataPath);
            Assert.True(GameBoot.Boot(out _));
        }

        // The background pause after the second boot schedules the travel notification that was
        // restored from the save.
        List<string> l_Log = GoToBackground();
        Assert.Contains(l_Log, aLine => aLine.Contains("scheduled LOCALNOTIF_TravelShuttle_Title"));
        // The reminder, a day on, goes at its template's time of day.
        TLocalNotifLaunchReminder l_Reminder = (TLocalNotifLaunchReminder)TemplateConfig.GetBaseLocalNotif("LOCALNOTIF_Reminder_1Day");
        // The reminder's expected time: take server time plus the template's Days, put TimeOfDay
        // on that date, and move it a day later if it falls before that moment. At 18:00 with Days
        // 1 and 09:00, the next day's 09:00 is earlier than the next day's 18:00, so the reminder
        // is due two days on at 09:00.
        DateTime l_Day = Manager.Time.ServerTime.AddDays(l_Reminder.Days);
        DateTime l_At = l_Day.Date + l_Reminder.TimeOfDay;
        string l_Expected = "scheduled LOCALNOTIF_Reminder_1Day_Title at " + (l_At < l_Day ? l_At.AddDays(1) : l_At);
        // The DateTime is appended with its default ToString, so EndsWith matches only if the game
        // logs the time in that same format.
        Assert.Contains(l_Log, aLine => aLine.EndsWith(l_Expected));
    }
}
