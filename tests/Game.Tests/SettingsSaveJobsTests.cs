/*
 * Drives the booted game end to end with xUnit facts: settings and their persistence across a
 * restart, the cutscene with and without a reachable video address, saving gated by the ping
 * server and the autosave, importing an export rewritten as each older version, and achievements
 * for a player whose sign-in fails. The full-run tests take a data path from GameBoot.Reset, boot,
 * then Reset on that same path and boot again, so the second run reads what the first wrote. The
 * converter tests skip that: Old deserializes a compact single-quoted JSON snippet into a
 * GameState, and each SaveConverterVn is applied to it directly through Convert(ref ...). Checks
 * go through the dispatch recorder, EngineLoop.RunUntil with a bound, and EngineLoop.Exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Allalor.Igloo.CheatManager;
using allalor.localization.driver;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Settings, a cutscene, saving and reloading (old saves
/// converted, the save cheats), achievements with a player never signed in.
/// </summary>
public class SettingsSaveJobsTests
{
    /// <summary>
    /// Reads the named private instance Button field by reflection and invokes its onClick
    /// listeners, as a tap would; if the field is renamed, GetField returns null and the call
    /// throws, so this helper is tied to the screen's field names.
    /// </summary>
    private static void Click(object aScreen, string aButton)
    {
        ((Button)aScreen.GetType().GetField(aButton, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(aScreen)).onClick.Invoke();
    }

    [Fact]
    public void SettingsChangeLanguageVolumesAndAnimatedCharactersAndKeepThem()
    {
        // The returned data path is kept so the restart at the end reads back what this run saved.
        string l_DataPath = GameBoot.Reset();
        using (GameBoot.StartPingServer())
        {
            Assert.True(GameBoot.Boot(out GameBoot.Recorder l_Recorder));
            // Saving does nothing while offline (see the save test), so the connection must be up
            // before Apply or the settings would not persist.
            Assert.True(EngineLoop.RunUntil(() => Manager.PingServerManager.IsConnectedToServer, 600));
            // The first tutorial keeps SAVE_GAME off; the end of the tutorials turns it on.
            Manager.CDCore.BroadcastCommand(CDDispatchId.ENABLE_AUTO_SAVE, true);
            // Every font asset reported by the font manager is collected, so the later check can
            // count how often the language switch swapped the font.
            List<TMP_FontAsset> l_Fonts = new List<TMP_FontAsset>();
            Manager.Font.OnFontAssetChanged += l_Fonts.Add;
            // The screen instance is taken first and then opened by broadcast command, so the
            // private buttons clicked below belong to the open screen.
            SettingScreen l_Screen = Ui.Screen<SettingScreen>(EScreen.SettingsScreen);
            Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.SettingsScreen);

            // Each click moves one setting by one step; the asserts after Apply pin the outcome:
            // SFX 0.4, music 0.6, animated characters off, and French one step forward.
            Click(l_Screen, "m_SfxLessButton");
            Click(l_Screen, "m_MusicMoreButton");
            Click(l_Screen, "m_AnimatedCharactersLessButton");
            Click(l_Screen, "m_LanguageMoreButton");
            // Nothing is committed before Apply, and the culture change is reported later, so the
            // loop runs until that REPORT is recorded.
            l_Screen.OnApplyButtonClicked();
            Assert.True(EngineLoop.RunUntil(() => l_Recorder.Has(CDDispatchType.REPORT, CDDispatchId.CULTURE_CHANGE), 100));

            Assert.Equal("fr", LocalizationDriver.Instance.LanguageAndCulture.Language);
            // Exactly one font change: a second event would mean the switch applied the font
            // twice.
            Assert.Single(l_Fonts);
            Assert.Equal(0.4f, Manager.Audio.SfxVolumePercent, 3);
            Assert.Equal(0.6f, Manager.Audio.MusicVolumePercent, 3);

            // Restart on the same data path; from here every assert checks what the first run
            // persisted, not in-memory state.
            GameBoot.Reset(l_DataPath);
            Assert.True(GameBoot.Boot(out _));
        }
        // Checked after the using block, so exceptions raised while the server shut down count
        // too.
        Assert.Empty(EngineLoop.Exceptions);
        // The extension's enum and the driver's culture code are read separately after reload and
        // must agree.
        Assert.Equal(ELanguage.French, LocalizationDriverExtension.Language);
        Assert.Equal("fr", LocalizationDriver.Instance.LanguageAndCulture.Language);
        Assert.Equal(0.4f, Manager.Audio.SfxVolumePercent, 3);
        Assert.Equal(0.6f, Manager.Audio.MusicVolumePercent, 3);
        Assert.False(Manager.Profile.UseCharactersAnimated);
    }

    [Fact]
    public void TheCutsceneButtonPlaysTheDownloadedVideoAndWithoutTheVideoServerIsAnError()
    {
        // The same flow runs twice: with the ping server started, whose URL the video address is
        // built on, and with no server at all.
        foreach (bool l_Served in new[] { true, false })
        {
            GameBoot.Reset();
            GameBoot.Recorder l_Recorder;
            // The download address is a setting: served, it points at a server on this machine;
            // otherwise nothing answers it and the loading goes on without the video.
            Action<AbstractManager> l_Point = aModule => { if (aModule is VideoManager) { World.Link(aModule, "m_DownloadVideosUrl", new Uri(new Uri(Manager.PingServerManager.PingServerUrl), "videos/").ToString()); } };
            // A using over null is legal C#: when not served, no server starts and nothing is
            // disposed.
            using (l_Served ? GameBoot.StartPingServer() : null)
            {
                // The hook is attached before Boot so it rewrites the VideoManager's download
                // address as managers are initialised, and detached after so the next iteration
                // does not add it a second time.
                Starter.OnManagerInited += l_Point;
                Assert.True(GameBoot.Boot(out l_Recorder));
                Starter.OnManagerInited -= l_Point;
            }
            // The tutorial start shows the boot completed in both cases, even without the video.
            Assert.True(l_Recorder.Has(CDDispatchType.REPORT, CDDispatchId.TUTORIAL_STARTED));
            // Snapshot of the movie counter, so only the play triggered below is counted.
            int l_Played = Handheld.MoviesPlayed;

            // The cutscene handler is called on a screen from Ui.Build rather than through a
            // button click.
            Ui.Build<SettingScreen>().OnCutsceneButtonClicked();
            Assert.True(EngineLoop.RunUntil(() => l_Recorder.Has(CDDispatchType.REPORT, l_Served ? CDDispatchId.PLAYVIDEO_OVER : CDDispatchId.PLAYVIDEO_ERROR), 10));
            // With 3 movies played before, 4 are expected when served and still 3 when not, where
            // the error report stands in for the over report.
            Assert.Equal(l_Played + (l_Served ? 1 : 0), Handheld.MoviesPlayed);
        }
    }

    /// <summary>
    /// The private game state as written; where a district's node array starts is left out, it is
    /// layout rebuilt on load.
    /// </summary>
    private static JObject Saved()
    {
        // The file is reread on every call, so each call sees the latest save on disk.
        JObject l_Save = JObject.Parse(File.ReadAllText(GameBoot.SavePath));
        // The grids[*].nodes path visits the nodes object of every grid; dropping min_x and min_y
        // lets two saves be compared as plain strings.
        foreach (JObject l_Nodes in l_Save.SelectTokens("grids[*].nodes"))
        {
            l_Nodes.Remove("min_x");
            l_Nodes.Remove("min_y");
        }
        return l_Save;
    }

    private static void RunCheat(string aTitle, params object[] aArguments)
    {
        // Cheats are collected by reflection from the game's assembly on each call; Single fails
        // the test if no Save cheat or more than one has that title.
        List<CheatManager.MethodCheat> l_Cheats = CheatManager.CollectCheats(new[] { typeof(Manager).Assembly });
        // RunCheat reports whether the cheat ran, and a false result fails the test.
        Assert.True(CheatManager.RunCheat(l_Cheats.Single(c => c.m_Cheat.Category == "Save" && c.m_Cheat.Title == aTitle), aArguments));
    }

    [Fact]
    public void SavesWaitForTheServerRunEvery15SecondsAndReloadIntoEveryModule()
    {
        string l_DataPath = GameBoot.Reset();
        using (GameBoot.StartPingServer())
        {
            Assert.True(GameBoot.Boot(out _));
            // As in the settings test, auto-save is enabled so SAVE_GAME is not ignored.
            Manager.CDCore.BroadcastCommand(CDDispatchId.ENABLE_AUTO_SAVE, true);
            // Offline, nothing is saved.
            Manager.PingServerManager.StopPingServer();
            // Deleting first means the absence of the file proves the offline SAVE_GAME wrote
            // nothing, rather than an older file being present.
            File.Delete(GameBoot.SavePath);
            Manager.CDCore.BroadcastCommand(CDDispatchId.SAVE_GAME);
            Assert.False(File.Exists(GameBoot.SavePath));

            Manager.PingServerManager.StartPingServer();
            // The reconnect must complete before the next save, or it would be skipped like the
            // offline one.
            Assert.True(EngineLoop.RunUntil(() => Manager.PingServerManager.IsConnectedToServer, 600));
            // Giving 7 soft currency changes the quantity, and the JSONPath filter picks the item
            // whose templateId id is CURRENCY_Soft.
            World.Give(World.SOFT, 7);
            Manager.CDCore.BroadcastCommand(CDDispatchId.SAVE_GAME);
            Assert.Equal(World.Qty(World.SOFT), (int)Saved().SelectToken("items[?(@.data.templateId.id == 'CURRENCY_Soft')].qty"));

            // The autosave, after 15 s of play.
            Manager.Profile.UseCharactersAnimated = false;
            // After 10 s the file still holds the earlier save, where the setting was true and
            // therefore written; the change to false is not saved yet.
            World.Pass(10f);
            Assert.NotNull(Saved()["UseCharactersAnimated"]);
            // 10 + 6 = 16 s passes the 15-second mark, so the autosave has rewritten the file.
            World.Pass(6f);
            // false, the default, is left out.
            Assert.Null(Saved()["UseCharactersAnimated"]);

            // A second run: each module takes its part of the save back and saves it the same.
            JObject l_Saved = Saved();
            // A fresh run over the same data path loads the file just captured.
            GameBoot.Reset(l_DataPath);
            Assert.True(GameBoot.Boot(out _));
            Assert.True(EngineLoop.RunUntil(() => Manager.PingServerManager.IsConnectedToServer, 600));
            // The forced save of the reloaded state must match the earlier one text for text, so
            // any module that loses or rewrites a field breaks the comparison.
            Manager.CDCore.BroadcastCommand(CDDispatchId.TUTORIAL_SAVE_GAME);
            Assert.Equal(l_Saved.ToString(), Saved().ToString());
        }
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void AnExportedSaveImportedAsEachOldVersionIsConvertedAndLoaded()
    {
        string l_DataPath = GameBoot.Reset();
        List<string> l_SaveErrors = new List<string>();
        // Only error logs mentioning Save are kept, so any conversion or load failure fails the
        // test at the end.
        Application.LogCallback l_Log = (aText, aStack, aType) => { if (aType == LogType.Error && aText.Contains("Save")) { l_SaveErrors.Add(aText); } };
        Application.logMessageReceived += l_Log;
        // The handler is removed in finally because logMessageReceived is a static event that
        // would otherwise outlive this test.
        try
        {
            Assert.True(GameBoot.Boot(out _));
            // A human habitat is built at 0,1 before the export, and the soft quantity after
            // building is the base for the V7 refund check.
            World.BuildHabitat(World.HUMAN, 0, 1);
            int l_Soft = World.Qty(World.SOFT);
            RunCheat("Export Save");
            // The export file name carries version 12; Single fails if none or several exist.
            string l_Export = File.ReadAllText(Directory.GetFiles(Application.persistentDataPath, "Save_v12_*").Single());

            // Each pass rewrites the same export with an older ver, so loading must bring every
            // one of them up to the current SavegameVersion.
            for (int l_Version = 1; l_Version <= 11; l_Version++)
            {
                JObject l_Old = JObject.Parse(l_Export);
                l_Old["ver"] = l_Version;
                // A player past the first tutorial: V5 and V6 start the others anew.
                l_Old["tutorialcompleted"] = new JArray("TUTORIAL_SET_01");
                File.WriteAllText(Path.Combine(Application.persistentDataPath, "OldSave.json"), l_Old.ToString());
                // The import cheat takes a file name under persistentDataPath.
                RunCheat("Import Save", "OldSave.json");

                // The restart loads the imported save, which is where conversion runs.
                GameBoot.Reset(l_DataPath);
                Assert.True(GameBoot.Boot(out _));
                Assert.Equal(TemplateConfig.VersionsConfig().SavegameVersion, Manager.Save.GameState.m_SaveVersion);
                // V7 takes back the habitat under construction and refunds it.
                Assert.Equal(l_Version <= 7 ? l_Soft + TemplateConfig.GetRace(World.HUMAN).Price.GetValueFloor(1) : l_Soft, World.Qty(World.SOFT));
            }
        }
        finally
        {
            Application.logMessageReceived -= l_Log;
        }
        Assert.Empty(l_SaveErrors);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void AchievementsFollowTheGameReportsWhileThePlayerIsNeverSignedIn()
    {
        string l_DataPath = GameBoot.Reset();
        List<string> l_Warnings = new List<string>();
        // Every warning is kept, so the signed-out achievement warning can be looked for later.
        Application.LogCallback l_Log = (aText, aStack, aType) => { if (aType == LogType.Warning) { l_Warnings.Add(aText); } };
        Application.logMessageReceived += l_Log;
        try
        {
            using (GameBoot.StartPingServer())
            {
                // A new player is asked to sign in at the start; the sign-in fails.
                Assert.True(GameBoot.Boot(out GameBoot.Recorder l_Recorder));
                // The connect COMMAND is recorded during Boot; the answering REPORT comes later,
                // hence the loop below.
                Assert.True(l_Recorder.Has(CDDispatchType.COMMAND, CDDispatchId.ACHIEVEMENT_CONNECT));
                Assert.True(EngineLoop.RunUntil(() => l_Recorder.Has(CDDispatchType.REPORT, CDDispatchId.ACHIEVEMENT_CONNECT), 10));
                // The first report parameter is the sign-in result, false here.
                Assert.False((bool)l_Recorder.Last(CDDispatchType.REPORT, CDDispatchId.ACHIEVEMENT_CONNECT).m_Params[0]);
                // The already-asked flag is what stops the next run from asking again.
                Assert.True(Manager.Save.GameCenterAlreadyAsked);
                Assert.False(Manager.Achievement.IsConnected);

                // A district bought is an achievement; signed out, its progress is dropped.
                Manager.Grid[1].Buy();
                // Buying grid 1 issues a progress command naming this achievement.
                Assert.Equal("ACHIEVEMENT_ID_VENUSVIEWS", l_Recorder.Last(CDDispatchType.COMMAND, CDDispatchId.ACHIEVEMENT_PROGRESS).m_Params[0]);
                // One step lets the achievement module handle the command; it answers with a
                // warning and no REPORT.
                EngineLoop.Step();
                Assert.False(l_Recorder.Has(CDDispatchType.REPORT, CDDispatchId.ACHIEVEMENT_PROGRESS));
                Assert.Contains(l_Warnings, w => w.StartsWith("Trying to Update achievement while user is not authenticated"));

                // Asked once and not signed in: the next run does not ask again.
                Assert.True(EngineLoop.RunUntil(() => Manager.PingServerManager.IsConnectedToServer, 600));
                // The save needs the connection, so the wait above comes first; it stores the
                // already-asked flag for the next run.
                Manager.CDCore.BroadcastCommand(CDDispatchId.TUTORIAL_SAVE_GAME);
                GameBoot.Reset(l_DataPath);
                Assert.True(GameBoot.Boot(out l_Recorder));
                // No connect command this time, yet a false connect report is still recorded.
                Assert.False(l_Recorder.Has(CDDispatchType.COMMAND, CDDispatchId.ACHIEVEMENT_CONNECT));
                Assert.False((bool)l_Recorder.Last(CDDispatchType.REPORT, CDDispatchId.ACHIEVEMENT_CONNECT).m_Params[0]);
            }
        }
        finally
        {
            Application.logMessageReceived -= l_Log;
        }
    }

    /// <summary>
    /// An old save as SaveManager reads it (single quotes for double, "#" for the game's assembly
    /// in type names).
    /// </summary>
    private static GameState Old(string aJson)
    {
        // Auto type handling reads the $type names, IgnoreAndPopulate fills members missing from
        // the snippet with their defaults, and nulls are skipped.
        JsonSerializerSettings l_Settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto, DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, NullValueHandling = NullValueHandling.Ignore };
        // Every apostrophe and every # is replaced, so snippet data cannot itself contain either
        // character.
        return JsonConvert.DeserializeObject<GameState>(aJson.Replace('\'', '"').Replace("#", ", Assembly-CSharp"), l_Settings);
    }

    /// <summary>
    /// A stack of 1000 soft currency with uid soft, the base for the V5, V6 and V7 checks.
    /// </summary>
    private const string SOFT_1000 = "{'$type':'BaseStackableItem#','qty':1000,'data':{'$type':'DCurrency#','templateId':{'type':'Currency','id':'CURRENCY_Soft'}},'uid':'soft'}";
    /// <summary>
    /// A travelling shuttle with energy 10 of 40 and an energy-regenerate bonus, values the V3 and
    /// V10 converters are expected to reset.
    /// </summary>
    private const string SHUTTLE_AWAY = "{'$type':'Shuttle#','data':{'$type':'DShuttle#','energy':10.0,'maxenergy':40.0,'travelling':true,'subZoneId':'SPACEMAP_Zone000_SubZone01',"
        + "'baseStatList':[{'type':'Energy','value':40.0}],'bonusStatList':[{'type':'EnergyRegenerate','value':9.0}],'templateId':{'type':'Shuttle','id':'SHUTTLE_000'}},'uid':'shuttle'}";
    /// <summary>
    /// A starter agent with a level-9 skill, a base stat with no type, and Scan stats, the inputs
    /// for V3, V4 and V9.
    /// </summary>
    private const string AGENT = "{'$type':'Agent#','data':{'$type':'DAgent#','race':'RACE_Human','rarity':'Common','skills':[{'level':9,'templateId':{'type':'Skill','id':'SKILL_Piloting'}}],"
        + "'baseStatList':[{'value':99.0},{'type':'Scan','value':5.0}],'bonusStatList':[{'type':'Scan','value':1.0},{'type':'Speed','value':2.0}],'templateId':{'type':'Agent','id':'AGENT_Human_Starter'}},'uid':'agent'}";

    [Fact]
    public void ConvertersV1V2_OldRaceItemsBecomeRacesAndTensionActionsGo()
    {
        // Only World.Boot is needed here: the converters read templates but no save file is
        // loaded.
        World.Boot();
        GameState l_State = Old("{'ver':1,'races':{},'items':[{'$type':'RaceInfoSave#','reputation':150.0,'yearOfDiscovery':2701,'level':2,'qtyNextReward':1,'data':{'$type':'DItem#','templateId':{'type':'Race','id':'RACE_Aspan'}},'uid':'r'}],"
            + "'timedactions':[{'$type':'GridRaceTensionAction#','uid':'t'},{'$type':'ResetSpaceMapAction#','uid':'m'}]}");

        // V1 then V2, the order a load would run them.
        new SaveConverterV1().Convert(ref l_State);
        new SaveConverterV2().Convert(ref l_State);

        // The RaceInfoSave item leaves the item list and its values move into the race dictionary.
        Assert.Empty(l_State.m_ItemList);
        DRace l_Aspan = l_State.m_RaceDict["RACE_Aspan"].Data;
        Assert.True(l_Aspan.IsDiscovered);
        Assert.Equal((2, 150, 2701, 1), (l_Aspan.Level, l_Aspan.Reputation, l_Aspan.YearOfDiscovery, l_Aspan.QtyNextReward));
        // The tension action is dropped and the map reset is kept.
        Assert.IsType<ResetSpaceMapAction>(Assert.Single(l_State.m_TimedActionList));
    }

    [Fact]
    public void ConvertersV3V4_ShuttleEnergyAgentSkillsAndPowerAreResetAndDuplicateActionsGo()
    {
        World.Boot();
        // The two map resets share a start time, making them duplicates for V4.
        GameState l_State = Old("{'ver':3,'items':[" + SHUTTLE_AWAY + "," + AGENT + "],'timedactions':[{'$type':'ShuttleCooldownAction#','uid':'c'},"
            + "{'$type':'ResetSpaceMapAction#','uid':'m1','start':'2020-01-01T00:00:00+00:00'},{'$type':'ResetSpaceMapAction#','uid':'m2','start':'2020-01-01T00:00:00+00:00'}]}");

        new SaveConverterV3().Convert(ref l_State);
        DShuttle l_Shuttle = l_State.m_ItemList.OfType<Shuttle>().Single().Data;
        // V3 sets both maximum and current energy to 100, not just the cap.
        Assert.Equal((100f, 100f), (l_Shuttle.MaxEnergy, l_Shuttle.Energy));
        Assert.Equal(100f, Assert.Single(l_Shuttle.BaseStatList, c => c.Type == ECharacteristic.Energy).Value);
        Assert.DoesNotContain(l_Shuttle.BonusStatList, c => c.Type == ECharacteristic.EnergyRegenerate);
        DAgent l_Agent = l_State.m_ItemList.OfType<Agent>().Single().GetData<DAgent>();
        Assert.Equal(TemplateConfig.AgencyConfig.SkillMaxLevel, l_Agent.Skills[0].Level);
        // Two of the three actions remain after V3; the duplicate reset is still present until V4.
        Assert.Equal(2, l_State.m_TimedActionList.Count);

        new SaveConverterV4().Convert(ref l_State);
        // V4 gives the agent a Power value between 10 and 20.
        Assert.InRange(l_Agent.GetBaseStatValue(ECharacteristic.Power), 10f, 20f);
        // Of the two identical resets only m2 remains.
        Assert.Equal("m2", Assert.Single(l_State.m_TimedActionList).UniqueId);
    }

    [Fact]
    public void ConvertersV5V6_ASaveWithNoTutorialDoneStartsAnewAndItemsWithoutTemplateGo()
    {
        World.Boot();
        // The private game state is seeded so the reset by V5 can be observed.
        SpilGames.Unity.Spil.Instance.SetPrivateGameState("{'ver':5}");
        // An empty tutorial list marks a player who has not finished the first tutorial.
        GameState l_Old = Old("{'ver':5,'gameCenterSigned':true,'tutorialcompleted':[],'items':[" + SOFT_1000 + "]}");
        GameState l_State = l_Old;

        new SaveConverterV5().Convert(ref l_State);
        // V5 replaces the state through the ref parameter rather than editing the old object.
        Assert.NotSame(l_Old, l_State);
        Assert.Equal((true, true, true), (l_State.m_FirstTimePlayed, l_State.m_GameCenterDismissed, l_State.m_GameCenterSigned));
        Assert.Empty(SpilGames.Unity.Spil.Instance.GetPrivateGameState());

        // CURRENCY_Removed stands for a template the game no longer has.
        l_State = Old("{'ver':6,'tutorialcompleted':['TUTORIAL_SET_01'],'items':[" + SOFT_1000
            + ",{'$type':'BaseStackableItem#','qty':3,'data':{'$type':'DCurrency#','templateId':{'type':'Currency','id':'CURRENCY_Removed'}},'uid':'gone'}]}");
        new SaveConverterV6().Convert(ref l_State);
        // Only the soft stack survives V6; the item with no template is removed.
        Assert.Equal("soft", Assert.Single(l_State.m_ItemList).UniqueId);
    }

    [Fact]
    public void ConverterV7_HabitatsUnderConstructionAreRefundedAndCleaningsAndOrphanTrainingsStop()
    {
        World.Boot();
        // Position ids come from Grid.GetPositionId, so the snippet holds no hand-encoded
        // positions.
        GameState l_State = Old(("{'ver':7,'items':[" + SOFT_1000 + "],'races':{'RACE_Human':{'data':{'templateId':{'type':'Race','id':'RACE_Human'},'lvl':1}}},"
            + "'grids':[{'id':'GRID_001','state':2,'nodes':{'all_nodes':[{'y':1,'data':{'$type':'ConstructionNodeData#','type':'Construction','race_to_be':'RACE_Human'}},{'x':1,'y':2,'data':{'$type':'CleaningNodeData#','type':'Cleaning'}}]}}],"
            + "'timedactions':[{'$type':'ConstructionAction#','pos':P01,'uid':'c'},{'$type':'CleaningAction#','pos':P12,'uid':'k'},{'$type':'TrainingAction#','agent':'gone','uid':'t'}]}")
            .Replace("P01", Grid.GetPositionId(0, 1).ToString()).Replace("P12", Grid.GetPositionId(1, 2).ToString()));

        new SaveConverterV7().Convert(ref l_State);

        // 1000 plus the level-1 price floor of the human race, refunded for the habitat under
        // construction.
        Assert.Equal(1000 + TemplateConfig.GetRace(World.HUMAN).Price.GetValueFloor(1), ((BaseStackableItem)l_State.m_ItemList[0]).Quantity);
        // The node use count of the race is reset to 0.
        Assert.Equal(0, l_State.m_RaceDict[World.HUMAN].Data.NodeUseCount);
        // Both the construction node and the cleaning node revert to plain BaseNodeData.
        Assert.All(l_State.m_GridList[0].GetNodes(), n => Assert.Equal(typeof(BaseNodeData), n.Data.GetType()));
        // Construction, cleaning and the training whose agent 'gone' is not among the items are
        // all removed.
        Assert.Empty(l_State.m_TimedActionList);
    }

    [Fact]
    public void ConverterV8_LanguageAndVolumesLeaveTheSaveAndScheduledNotificationsAreCleared()
    {
        World.Boot();
        // Language, volumes and both notification maps sit in the save here, with the keys spelled
        // as the game reads them.
        GameState l_State = Old("{'ver':8,'language':'french','VolumeSfx':-10.0,'VolumeMusic':-30.0,'ScheduldedLocalNotifications':{'1':['a']},'ScheduldedLocalNotifs':{'2':'b'}}");

        new SaveConverterV8().Convert(ref l_State);

        Assert.Equal(ELanguage.French, LocalizationDriverExtension.Language);
        // VolumeMusic lands in VolumeSound and VolumeSfx in VolumeSfx.
        Assert.Equal((-30f, -10f), (Manager.ConfigModule.VolumeSound, Manager.ConfigModule.VolumeSfx));
        Assert.Empty(l_State.m_ScheduldedLocalNotifs);
        Assert.Empty(l_State.m_ObsoleteScheduldedLocalNotifs);
    }

    [Fact]
    public void ConverterV9_SkillsAreCappedScanGoesAndBatteriesAndTheStarterKitAreOffered()
    {
        World.Boot();
        // Two zones: Alpha, unlocked, and Zone001, locked.
        GameState l_State = Old("{'ver':9,'items':[" + AGENT + "],'zones':{'SPACEMAP_Zone000_Alpha':{'templateId':{'type':'Zone','id':'SPACEMAP_Zone000_Alpha'}},"
            + "'SPACEMAP_Zone001':{'isLocked':true,'templateId':{'type':'Zone','id':'SPACEMAP_Zone001'}}},'timedactions':[{'$type':'ExplorationAction#','uid':'e'},{'$type':'MerchantDiscountAction#','uid':'m'}]}");

        new SaveConverterV9().Convert(ref l_State);

        DAgent l_Agent = l_State.m_ItemList[0].GetData<DAgent>();
        Assert.Equal(TemplateConfig.AgencyConfig.SkillMaxLevel, l_Agent.Skills[0].Level);
        Assert.DoesNotContain(l_Agent.BaseStatList.Concat(l_Agent.BonusStatList), c => c.Type == ECharacteristic.Scan);
        // Exactly two actions, in order: a battery spawn for Alpha only, then the starter kit;
        // exploration and merchant discount actions are gone.
        Assert.Collection(l_State.m_TimedActionList,
            a => Assert.Equal("SPACEMAP_Zone000_Alpha", Assert.IsType<BatterySpawnAction>(a).ZoneId),
            a => Assert.IsType<StarterKitAction>(a));
    }

    [Fact]
    public void ConvertersV10V11_MapShuttlesAndMilestoneAreResetAndFeaturesUnlocked()
    {
        World.Boot();
        // A player past tutorial 9 at objective index 1, with a travelling shuttle and a map reset
        // pending.
        GameState l_State = Old("{'ver':10,'tutorialcompleted':['TUTORIAL_SET_09'],'objectivedata':{'index':1},'unlockedFeatures':[],'items':[" + SHUTTLE_AWAY + "],'timedactions':[{'$type':'ResetSpaceMapAction#','uid':'m'}]}");

        new SaveConverterV10().Convert(ref l_State);

        DShuttle l_Shuttle = ((Shuttle)l_State.m_ItemList[0]).Data;
        // The shuttle is stopped, moved to Alpha and refilled to its 40 maximum.
        Assert.Equal((false, SpaceMapManager.ALPHA_ID, 40f), (l_Shuttle.IsTravelling, l_Shuttle.SubZoneId, l_Shuttle.Energy));
        Assert.Empty(l_State.m_TimedActionList);
        // The zones are rebuilt from every template zone.
        Assert.Equal(TemplateConfig.TemplateZones.Keys, l_State.m_Zones.Keys);
        Assert.Equal((1, "MILESTONE_002"), (l_State.m_ObjectiveData.m_Index, l_State.m_ObjectiveData.m_Current.Data.Id));
        Assert.Contains(EGameFeature.Shop, l_State.m_UnlockedGameFeatures);

        // V11: a player past the last milestone is brought back to the last one to convert to.
        l_State = Old("{'ver':11,'objectivedata':{'index':2},'unlockedFeatures':[],'timedactions':[],'items':[" + SHUTTLE_AWAY + "]}");
        // Index 2 is past the last milestone to convert to, so it is brought back to 1.
        new SaveConverterV11().Convert(ref l_State);
        Assert.Equal((1, "MILESTONE_002"), (l_State.m_ObjectiveData.m_Index, l_State.m_ObjectiveData.m_Current.Data.Id));
        Assert.Equal(SpaceMapManager.ALPHA_ID, ((Shuttle)l_State.m_ItemList[0]).Data.SubZoneId);
        Assert.Contains(EGameFeature.SpaceMapReset, l_State.m_UnlockedGameFeatures);
        // The reset feature is unlocked and one battery spawn is scheduled.
        Assert.IsType<BatterySpawnAction>(Assert.Single(l_State.m_TimedActionList));
    }

    [Fact]
    public void ConverterV4_TwoAgentsTrainingTheSameSkillAtOnceKeepBothTrainings()
    {
        World.Boot();
        // t2 and t3 share agent, skill and start; t1 differs only in its agent.
        GameState l_State = Old("{'ver':4,'items':[],'timedactions':["
            + "{'$type':'TrainingAction#','agent':'Agent|AGENT_Human_Starter|a1','skill':'SKILL_Piloting','uid':'t1','start':'2020-01-01T00:00:00+00:00'},"
            + "{'$type':'TrainingAction#','agent':'Agent|AGENT_Human_Starter|a2','skill':'SKILL_Piloting','uid':'t2','start':'2020-01-01T00:00:00+00:00'},"
            + "{'$type':'TrainingAction#','agent':'Agent|AGENT_Human_Starter|a2','skill':'SKILL_Piloting','uid':'t3','start':'2020-01-01T00:00:00+00:00'}]}");

        // The result order t3, t1 shows the kept entries do not keep their input order.
        new SaveConverterV4().Convert(ref l_State);

        // Only the true copy (same agent, same skill, same time) goes; the last copy is kept.
        Assert.Equal(new[] { "t3", "t1" }, l_State.m_TimedActionList.ConvertAll(a => a.UniqueId));
    }

    [Fact]
    public void ConverterV4_AnAgentWhosePowerLiesInOneOfItsTierRangesKeepsIt()
    {
        World.Boot();
        // A single Power stat of 12.5 and no other stats.
        GameState l_State = Old("{'ver':4,'items':[{'$type':'Agent#','data':{'$type':'DAgent#','race':'RACE_Human','rarity':'Common',"
            + "'baseStatList':[{'type':'Power','value':12.5}],'templateId':{'type':'Agent','id':'AGENT_Human_Starter'}},'uid':'agent'}],'timedactions':[]}");

        new SaveConverterV4().Convert(ref l_State);

        // 12.5 lies in the Common tier's 10-15 range (a reroll gives a whole number).
        Assert.Equal(12.5f, l_State.m_ItemList[0].GetData<DAgent>().GetBaseStatValue(ECharacteristic.Power));
    }
}
