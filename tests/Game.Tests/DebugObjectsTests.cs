/*
 * Drives the scenes' debug components inside the test world and checks what each one does. Place
 * builds a component on an inactive object, writes its serialized fields through World.Link and
 * then activates it, so Awake already sees the links, much as a scene would hold them. Child
 * supplies the UI targets that the testers write into, and CatchLogs collects Unity log lines as
 * "Type: text". Each test resets or boots the world first. It then calls handlers or clicks IMGUI
 * buttons and steps EngineLoop so that Start and queued work run before the asserts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Allalor.Igloo.StatsConsole;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The debug objects of the scenes do what their code says.
/// </summary>
public class DebugObjectsTests
{
    /// <summary>
    /// A T on a new object whose serialized fields are set (name, value pairs) before it wakes,
    /// as a scene would hold it.
    /// </summary>
    private static T Place<T>(params object[] aLinks) where T : Component
    {
        GameObject l_Object = new GameObject(typeof(T).Name);
        // The object is made inactive before AddComponent so that Awake is held back until the
        // fields are linked; without this, Awake would run with every serialized field still
        // unset.
        l_Object.SetActive(false);
        T l_Component = l_Object.AddComponent<T>();
        // The arguments come in name, value pairs, so the loop steps by two: ("m_Buttons",
        // buttons, "m_UnityEvent", event) gives i = 0 and i = 2. An odd count would index past the
        // end.
        for (int i = 0; i < aLinks.Length; i += 2)
        {
            World.Link(l_Component, (string)aLinks[i], aLinks[i + 1]);
        }
        // Activating the object runs Awake with the linked fields in place. Start waits for a
        // later EngineLoop step.
        l_Object.SetActive(true);
        return l_Component;
    }

    private static T Child<T>(string aName) where T : Component
    {
        // The object stays active and has no links. Tests only read back the text, sprite or
        // texture that a tester writes into it.
        return new GameObject(aName).AddComponent<T>();
    }

    private static List<string> CatchLogs()
    {
        List<string> l_Logs = new List<string>();
        // Each entry is the log type followed by the text, for example "Log: Version = 1.0.0".
        // Tests compare these entries with Assert.Equal or Assert.Contains.
        Application.logMessageReceived += (aText, aStack, aType) => l_Logs.Add(aType + ": " + aText);
        return l_Logs;
    }

    [Fact]
    public void DebugSceneCloseLoadsMainSceneWhereTheOpenerAndGridSpawnerGo()
    {
        // GameBoot.Reset comes before the scenes are registered, so loading starts from a fresh
        // boot.
        GameBoot.Reset();
        DebugSceneScreen l_Screen = null;
        CheatOpener l_Opener = null;
        DebugGridSpawner l_Spawner = null;
        // The scene callbacks assign the captured locals when each scene loads. This lets the test
        // check later whether those objects were destroyed.
        SceneManager.RegisterScene("DebugScene", () => l_Screen = Ui.Build<DebugSceneScreen>());
        SceneManager.RegisterScene("MainScene", () =>
        {
            new GameObject("Starter").AddComponent<Starter>();
            Place<IglooStatsConsole>();
            l_Opener = Place<CheatOpener>();
            l_Spawner = Place<DebugGridSpawner>();
        });
        SceneManager.LoadScene("DebugScene");
        // One step lets the DebugScene load and its screen be built before the close handler is
        // called.
        EngineLoop.Step();

        l_Screen.OnCloseButtonClicked();
        EngineLoop.Step();
        // Unity's overloaded == reports a destroyed object as null even though the reference is
        // still held, so Assert.Null would not work here.
        Assert.True(l_Screen == null);
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        // Both go in their Start: the opener always, the spawner once the Starter has registered
        // the GridManager (the Starter's Start ran first).
        Assert.True(l_Opener == null);
        Assert.True(l_Spawner == null);

        // The opener's console cheat lives on without it.
        bool l_Visible = IglooStatsConsole.Instance.Visible;
        // ShowIglooStatConsole is static, so it can still be called after its CheatOpener is
        // destroyed. The test compares visibility before and after the call.
        CheatOpener.ShowIglooStatConsole();
        Assert.NotEqual(l_Visible, IglooStatsConsole.Instance.Visible);

        // The boot goes on to the game's start.
        GameBoot.Recorder l_Recorder = new GameBoot.Recorder { IsRecording = true };
        Manager.CDCore.Register(l_Recorder);
        Assert.True(EngineLoop.RunUntil(() => l_Recorder.Has(CDDispatchType.REPORT, CDDispatchId.GAME_STARTED), 3000));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void DebugMenuContainerTogglesItsButtons()
    {
        EngineLoop.Reset();
        GameObject[] l_Buttons = { new GameObject("Cheats"), new GameObject("Stats") };
        List<DebugMenuGameObjectContainer> l_Opened = new List<DebugMenuGameObjectContainer>();
        DebugMenuGameObjectContainer.ContainerOpenEvent l_OnOpen = new DebugMenuGameObjectContainer.ContainerOpenEvent();
        l_OnOpen.AddListener(l_Opened.Add);
        // The field names are the serialized ones. The open event is a UnityEvent whose listener
        // appends the menu it receives.
        DebugMenuGameObjectContainer l_Menu = Place<DebugMenuGameObjectContainer>("m_Buttons", l_Buttons, "m_UnityEvent", l_OnOpen);
        // One step runs Start, which hides every linked button.
        EngineLoop.Step();
        // Start hides them; Toggle shows them and raises the open event.
        Assert.All(l_Buttons, b => Assert.False(b.activeSelf));
        l_Menu.Toggle();
        Assert.All(l_Buttons, b => Assert.True(b.activeSelf));
        // The list now holds exactly one entry, the menu itself.
        Assert.Equal(new[] { l_Menu }, l_Opened);

        l_Menu.Toggle();
        Assert.All(l_Buttons, b => Assert.False(b.activeSelf));
        // SetActive shows them without the open event.
        l_Menu.SetActive(true);
        Assert.All(l_Buttons, b => Assert.True(b.activeSelf));
        // SetActive(true) shows the buttons, but the list still holds only the entry from the
        // first Toggle.
        Assert.Single(l_Opened);
    }

    [Fact]
    public void ImguiTestersShowBuildInfoAndLoadGoodAndBadAssetKeys()
    {
        World.Boot();
        List<string> l_Logs = CatchLogs();

        Text l_Info = Child<Text>("TextInfo");
        Place<BuildInfoTester>("m_BuildInfoManager", Manager.BuildInfo, "m_TextInfo", l_Info);
        // The clicks are checked only after the Step that follows them.
        GUIRecorder.Click("Reload Config");
        GUIRecorder.Click("Log Version");
        EngineLoop.Step();
        // The transcript lists the labels of the buttons that were drawn, so this checks that the
        // button exists without pressing it.
        Assert.Contains("Button \"Log SvnRevision\"", GUIRecorder.Transcript);
        Assert.Contains("BuildNumber = 1\n", l_Info.text);
        Assert.Contains("ToString = 'Build #1-, 1.0.0-rev1 at ", l_Info.text);
        Assert.Contains("Log: Version = 1.0.0", l_Logs);
        GUIRecorder.Click("Empty Display");
        EngineLoop.Step();
        // Empty Display sets the info text back to an empty string.
        Assert.Equal(string.Empty, l_Info.text);

        // The generated dictionary entries of the tester's keys and the manager's fallbacks, as
        // the editor and the manager's prefab give them (the stand-in has no prefabs, so a
        // GameObject key always gives the fallback).
        string l_Root = Path.Combine(Application.persistentDataPath, "Resources");
        // The content entries are written under AssetDictionaryManager.ASSET_PATH. Each one names
        // an Art path and its type, Texture or Sprite, which Resources then resolves.
        string l_Content = Path.Combine(l_Root, AssetDictionaryManager.ASSET_PATH);
        Directory.CreateDirectory(l_Content);
        Directory.CreateDirectory(Path.Combine(l_Root, "Art"));
        foreach (string l_Art in new[] { "Big", "Card", "MissingTexture", "MissingSprite" })
        {
            File.WriteAllText(Path.Combine(l_Root, "Art", l_Art + ".json"), "{}");
        }
        File.WriteAllText(Path.Combine(l_Content, "Agent_ArysumKormn_F00_Big.json"), "{ \"m_Content\": { \"m_Texture\": \"Art/Big\", \"m_Type\": \"Texture\" } }");
        File.WriteAllText(Path.Combine(l_Content, "Agent_ArysumKormn_F00_Card.json"), "{ \"m_Content\": { \"m_Sprite\": \"Art/Card\", \"m_Type\": \"Sprite\" } }");
        // The root is added so that the JSON files written above can be found through
        // Resources.Load.
        Resources.AddRoot(l_Root);
        Texture l_MissingTexture = Resources.Load<Texture>("Art/MissingTexture");
        // The texture reference is kept so that the incorrect-key case can check it with
        // Assert.Same.
        World.Link(Manager.AssetDictionary, "m_DefaultMissingTexture", l_MissingTexture);
        World.Link(Manager.AssetDictionary, "m_DefaultMissingSprite", Resources.Load<Sprite>("Art/MissingSprite"));
        World.Link(Manager.AssetDictionary, "m_DefaultMissingGO", new GameObject("MissingModel"));

        Image l_Sprite = Child<Image>("Sprite");
        RawImage l_Texture = Child<RawImage>("Texture");
        GameObject l_Container = new GameObject("Container");
        Place<AssetDictionaryManagerTester>("m_AssetDictionaryManager", Manager.AssetDictionary, "m_Sprite", l_Sprite, "m_Texture", l_Texture, "m_Container", l_Container);
        GUIRecorder.Click("Correct Texture");
        GUIRecorder.Click("Correct Sprite");
        GUIRecorder.Click("Correct GameObject");
        EngineLoop.Step();
        Assert.Equal("Big", l_Texture.texture.name);
        Assert.Equal("Card", l_Sprite.sprite.name);
        // The first spawned model is held so the test can later prove that the next load destroyed
        // it.
        Transform l_Model = l_Container.transform.GetChild(0);

        GUIRecorder.Click("Incorrect Texture");
        GUIRecorder.Click("Incorrect Sprite");
        GUIRecorder.Click("Incorrect GameObject");
        EngineLoop.Step();
        Assert.Same(l_MissingTexture, l_Texture.texture);
        Assert.Equal("MissingSprite", l_Sprite.sprite.name);
        // One model at a time: the previous one is gone.
        Assert.True(l_Model == null);
        // Only the fallback model stays under the container.
        Assert.Equal(1, l_Container.transform.childCount);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ErrorManagerDebugButtonsReachTheErrorManager()
    {
        GameBoot.Recorder l_Recorder = World.Boot();
        List<string> l_Logs = CatchLogs();
        Text l_Output = Child<Text>("Output");
        // Only the output text is linked. The log and error buttons write through ErrorManager,
        // which CatchLogs sees.
        ErrorManagerDebug l_Debug = Place<ErrorManagerDebug>("m_OutputText", l_Output);

        l_Debug.OnLogButtonClicked();
        l_Debug.OnLogErrorButtonClicked();
        // The log and the error arrive in the order of the calls, each prefixed with its log type.
        Assert.Equal(new[] { "Log: Je suis un log", "Error: Je suis un log Error" }, l_Logs);
        // The warning button logs at Assert, a level ErrorManager.Log has no case for.
        Assert.Throws<ArgumentOutOfRangeException>(l_Debug.OnLogWarningButtonClicked);

        l_Debug.OnFullReportClicked();
        // The report holds the last save state after a "Save Game:" heading.
        Assert.Contains("Save Game: \n " + Manager.Save.GetLastSaveState(), l_Output.text);

        l_Debug.SaveFullReportOnDevice();
        // The saved report file sits directly under Application.persistentDataPath and starts with
        // the same heading.
        Assert.StartsWith("Save Game:", File.ReadAllText(Application.persistentDataPath + "/Valerian_Full_Report.txt"));

        // Fatal and reload-save errors open the error popup.
        l_Debug.OnLogFatalButtonClciked();
        // In a SCREEN_OPEN command, m_Params[0] is the screen and m_Params[1] is its PopupConfig.
        PopupConfig l_Fatal = (PopupConfig)l_Recorder.Last(CDDispatchType.COMMAND, CDDispatchId.SCREEN_OPEN).m_Params[1];
        Assert.Equal("Fatal", l_Fatal.TitleLocKey);
        l_Debug.OnReloadSave();
        // Last returns the most recent matching dispatch, which here is the one from OnReloadSave,
        // not the fatal popup's.
        CDDispatch l_Open = l_Recorder.Last(CDDispatchType.COMMAND, CDDispatchId.SCREEN_OPEN);
        Assert.Equal(EScreen.PopupGeneric, l_Open.m_Params[0]);
        PopupConfig l_Reload = (PopupConfig)l_Open.m_Params[1];
        Assert.Equal("Reload Save you fool", l_Reload.TextLocKey);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
