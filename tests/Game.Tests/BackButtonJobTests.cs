using UnityEngine;
using Xunit;

/// <summary>
/// Job G27 (issue 10): the back button reaches the highest-priority handle's screen; once it is
/// gone, the next handle's screen asks whether to quit the game.
/// </summary>
public class BackButtonJobTests
{
    [Fact]
    public void G27_BackClosesTheTopScreenThenAsksToQuit()
    {
        GameBoot.Recorder l_Recorder = World.Boot();

        // The tutorial screen under a loot box preview, each with its back handle as on its prefab.
        TutorialScreen l_Tutorial = Ui.Screen<TutorialScreen>(EScreen.TutorialScreen);
        BackButtonHandle l_TutorialHandle = l_Tutorial.gameObject.AddComponent<BackButtonHandle>();
        l_TutorialHandle.Id = EBackButtonHandle.TutorialScreen;
        l_TutorialHandle.Priority = BackButtonHandle.EBackButtonPriority.Low;
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.TutorialScreen);
        PopupLootBoxPreview l_Preview = Ui.Screen<PopupLootBoxPreview>(EScreen.PopupLootBoxPreview);
        l_Preview.gameObject.AddComponent<BackButtonHandle>().Id = EBackButtonHandle.PopupLootBoxPreview;
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.PopupLootBoxPreview, new PopupLootBoxPreview.SScreenConfig { Lootbox = TemplateConfig.GetLootBox("LOOTBOX_Basic") });
        EngineLoop.Run(2);

        Manager.CDCore.BroadcastReport(CDDispatchId.ON_BACK_BUTTON_PRESSED);
        Assert.Equal(EBackButtonHandle.PopupLootBoxPreview, l_Recorder.Last(CDDispatchType.COMMAND, CDDispatchId.EXECUTE_BACK_BUTTON_CODE).m_Params[0]);
        EngineLoop.Run(2);
        Assert.False(Manager.Screen.IsScreenOpen(EScreen.PopupLootBoxPreview));
        Assert.True(Manager.Screen.IsScreenOpen(EScreen.TutorialScreen));

        // The preview gone, the tutorial screen's handle is next: the quit confirmation opens,
        // and staying leaves the game running.
        Object.Destroy(l_Preview.gameObject);
        EngineLoop.Step();
        Manager.CDCore.BroadcastReport(CDDispatchId.ON_BACK_BUTTON_PRESSED);
        Assert.Equal(EBackButtonHandle.TutorialScreen, l_Recorder.Last(CDDispatchType.COMMAND, CDDispatchId.EXECUTE_BACK_BUTTON_CODE).m_Params[0]);
        CDDispatch l_Open = l_Recorder.Last(CDDispatchType.COMMAND, CDDispatchId.SCREEN_OPEN);
        Assert.Equal(EScreen.PopupExit, l_Open.m_Params[0]);
        ((PopupConfig)l_Open.m_Params[1]).OnClose(EScreenResponse.Close);
        Assert.False(Application.IsQuitRequested);
    }
}
