/*
 * Drives whole boots of the game through GameBoot. A first run with the ping server up reports
 * GAME_STARTED and writes a save stamped with the configured savegame version. Later runs call
 * Reset with the same data path so the next boot loads that file. An old save is made by rewriting
 * its "ver" field, and a damaged one by writing truncated JSON before booting; the error popup's
 * OnClose callback is then invoked by hand. The last test triggers a reboot from a frame's Update
 * and waits for a new managers container.
 */
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// A new game boots and saves, a second run resumes that save, an old save is converted
/// and a damaged one takes the save error popup.
/// </summary>
public class GameStartTests
{
    /// <summary>
    /// Broadcasts REBOOT_GAME from within a frame's Update, then destroys itself so the reboot is
    /// asked for only once.
    /// </summary>
    private sealed class RebootButton : MonoBehaviour
    {
        private void Update()
        {
            Manager.CDCore.BroadcastCommand(CDDispatchId.REBOOT_GAME);
            Destroy(this);
        }
    }

    [Fact]
    public void FirstRunBootsToGameStartedAndWritesASave()
    {
        GameBoot.Reset();
        // Saves are written only while the ping server answers, so the server stays up until the
        // save file exists and is disposed before the file is read.
        using (GameBoot.StartPingServer())
        {
            Assert.True(GameBoot.Boot(out GameBoot.Recorder l_Recorder));
            Assert.True(l_Recorder.Has(CDDispatchType.REPORT, CDDispatchId.TUTORIAL_STARTED));
            Assert.True(EngineLoop.RunUntil(() => File.Exists(GameBoot.SavePath), 600));
        }
        Assert.Empty(EngineLoop.Exceptions);
        JObject l_Save = JObject.Parse(File.ReadAllText(GameBoot.SavePath));
        Assert.Equal(TemplateConfig.VersionsConfig().SavegameVersion, (int)l_Save["ver"]);
    }

    [Fact]
    public void SecondRunLoadsTheSave()
    {
        string l_DataPath = GameBoot.Reset();
        using (GameBoot.StartPingServer())
        {
            Assert.True(GameBoot.Boot(out _));
            // Waits for the connection so that TUTORIAL_SAVE_GAME writes the save; the flag is set
            // to false first, so the second boot can only read false from the save.
            Assert.True(EngineLoop.RunUntil(() => Manager.PingServerManager.IsConnectedToServer, 600));
            Manager.Profile.UseCharactersAnimated = false;
            Manager.CDCore.BroadcastCommand(CDDispatchId.TUTORIAL_SAVE_GAME);

            // Resetting with the same path gives a fresh engine but keeps the folder and the save
            // file in it.
            GameBoot.Reset(l_DataPath);
            Assert.True(GameBoot.Boot(out _));
        }
        Assert.False(Manager.Profile.UseCharactersAnimated);
    }

    [Fact]
    public void OldSaveGoesUpTheConverterChain()
    {
        string l_DataPath = GameBoot.Reset();
        using (GameBoot.StartPingServer())
        {
            Assert.True(GameBoot.Boot(out _));
            Assert.True(EngineLoop.RunUntil(() => File.Exists(GameBoot.SavePath), 600));
        }
        JObject l_Save = JObject.Parse(File.ReadAllText(GameBoot.SavePath));
        // The version field is lowered to 10 and written back; the loaded state must still report
        // the configured SavegameVersion, so loading has to raise the version.
        l_Save["ver"] = 10;
        File.WriteAllText(GameBoot.SavePath, l_Save.ToString());

        GameBoot.Reset(l_DataPath);
        Assert.True(GameBoot.Boot(out _));
        Assert.Equal(TemplateConfig.VersionsConfig().SavegameVersion, Manager.Save.GameState.m_SaveVersion);
    }

    [Fact]
    public void DamagedSaveOpensTheSaveErrorPopupWhoseRetryReadsAgainAndDeleteStartsANewGame()
    {
        GameBoot.Reset();
        File.WriteAllText(GameBoot.SavePath, "{ \"ver\": 12, \"items\": [ broken");

        // The boot is capped at 400 frames and must return false: with the damaged save,
        // GAME_STARTED never arrives.
        Assert.False(GameBoot.Boot(out GameBoot.Recorder l_Recorder, 400));
        // The popup's PopupConfig travels as the second parameter of the SCREEN_OPEN command,
        // which lets the test invoke its OnClose with each button's response.
        CDDispatch l_Open = l_Recorder.Last(CDDispatchType.COMMAND, CDDispatchId.SCREEN_OPEN);
        Assert.Equal(EScreen.PopupError, (EScreen)l_Open.m_Params[0]);
        Assert.False(l_Recorder.Has(CDDispatchType.REPORT, CDDispatchId.SAVE_INITIAL_LOADING_DONE));

        // The popup's retry button reads the save again: still damaged, the popup again.
        ((PopupConfig)l_Open.m_Params[1]).OnClose(EScreenResponse.Close);
        CDDispatch l_Again = l_Recorder.Last(CDDispatchType.COMMAND, CDDispatchId.SCREEN_OPEN);
        // NotSame shows that a second SCREEN_OPEN was broadcast, rather than the first one being
        // found again.
        Assert.NotSame(l_Open, l_Again);
        Assert.Equal(EScreen.PopupError, (EScreen)l_Again.m_Params[0]);

        // The delete button: a new game, its modules started as on a first run.
        ((PopupConfig)l_Again.m_Params[1]).OnClose(EScreenResponse.Okay);
        Assert.True(EngineLoop.RunUntil(() => l_Recorder.Has(CDDispatchType.REPORT, CDDispatchId.GAME_STARTED), 1000));
        // The new game is checked through its started modules: unlocked grids exist and a
        // milestone is current.
        Assert.NotEmpty(Manager.Grid.GetUnlockedGridList());
        Assert.NotNull(Manager.Objective.CurrentMilestone);
    }

    [Fact]
    public void RebootGameDestroysTheManagersAndBootsAgain()
    {
        GameBoot.Reset();
        Assert.True(GameBoot.Boot(out _));
        GameObject l_Container = Manager.ManagersContainer;

        new GameObject("Reboot").AddComponent<RebootButton>();
        // Both parts are needed: the old container must read as null (destroyed), and a new
        // container must exist whose LoadingModule reports the game started.
        Assert.True(EngineLoop.RunUntil(() => l_Container == null && Manager.ManagersContainer != null
            && Manager.ManagersContainer.GetComponentInChildren<LoadingModule>().IsGameStarted, 3000));
        Assert.Empty(EngineLoop.Exceptions);
    }
}
