using System.Collections.Generic;
using System.IO;
using allalor.localization.driver;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The first tutorial of a new game runs from the boot to its end, step after
/// step, then the rules: a step that waits on a report, step order, resuming a saved tutorial.
/// </summary>
public class TutorialJobsTests
{
    private const string FIRST_TUTORIAL = "TUTORIAL_SET_01";

    private static string CurrentStepId()
    {
        Tutorial l_Tutorial = Manager.Tutorial.m_CurrentTutorial;
        return l_Tutorial != null && l_Tutorial.CurrentStep != null ? l_Tutorial.CurrentStep.BaseData.Id : null;
    }

    [Fact]
    public void TheFirstTutorialRunsFromTheBootToItsEnd()
    {
        GameBoot.Recorder l_Recorder = World.Boot();
        BaseScreen l_Grid = Ui.Screen<BaseScreen>(EScreen.GridScreen);
        DialogueScreen l_Dialogue = Ui.Screen<DialogueScreen>(EScreen.DialogueScreen);

        // TUTORIAL_CONTINUE_SAVED on a new game starts the first tutorial; the steps that need
        // nothing run at once and the welcome text waits for its button.
        Assert.Equal(FIRST_TUTORIAL, l_Recorder.Last(CDDispatchType.REPORT, CDDispatchId.TUTORIAL_STARTED).m_Params[0]);
        Assert.True(Manager.Tutorial.IsTutorialPlaying);
        Assert.Equal("TUTORIALSTEP_01_Welcome", CurrentStepId());
        Assert.False((bool)l_Recorder.Last(CDDispatchType.COMMAND, CDDispatchId.CHANGE_MAIN_MENU_BUTTON_ACTIVE).m_Params[0]);
        Assert.False(((QuickAccessMenuConfig)l_Recorder.Last(CDDispatchType.COMMAND, CDDispatchId.QUICK_ACCESS_MENU_CUSTOM_DISPLAY).m_Params[0]).BtnFactoryVisible);
        Assert.Equal("TUTO_01_Welcome", ((TutorialTextConfig)l_Recorder.Last(CDDispatchType.COMMAND, CDDispatchId.TUTORIAL_DISPLAY_TEXT).m_Params[0]).TextLoc);
        Assert.True(Manager.Input.BlockInput);

        // The text's button: the humans are met, their briefing is read to its end, one part a
        // tap, then the grid becomes the current screen.
        Manager.CDCore.BroadcastReport(CDDispatchId.TUTORIAL_TEXT_BUTTON_CLICKED);
        Assert.True(Manager.Race.IsRaceDiscovered(World.HUMAN));
        Assert.True(EngineLoop.RunUntil(() => l_Dialogue.IsIntroCompleted, 200));
        Assert.Equal("TUTORIALSTEP_01_Briefing", CurrentStepId());
        for (int i = 0; i < 2; i++)
        {
            UnityEngine.Input.BeginTouch(0, Vector2.zero);
            EngineLoop.Step();
            UnityEngine.Input.EndTouch(0);
            EngineLoop.Run(2);
        }
        Assert.True(EngineLoop.RunUntil(() => CurrentStepId() == "TUTORIALSTEP_01_OpenFactory", 200));
        Assert.Same(l_Grid, l_Recorder.Last(CDDispatchType.REPORT, CDDispatchId.SCREEN_CHANGE_CURRENT).m_Params[0]);

        // The factory button it clicks shows up after the step began waiting for it.
        int l_Clicks = 0;
        Button l_Factory = Ui.Build<Button>();
        l_Factory.onClick.AddListener(() => l_Clicks++);
        l_Factory.InjectTutorialElement("TUTO_QuickAccess_Factory");
        Shuttle l_Shuttle = World.FirstShuttle();
        float l_Energy = l_Shuttle.Energy;

        Assert.True(EngineLoop.RunUntil(() => l_Recorder.Has(CDDispatchType.REPORT, CDDispatchId.TUTORIAL_FINISHED), 200));
        Assert.Equal(1, l_Clicks);
        Assert.Equal(Mathf.Max(0f, l_Energy - 10f), l_Shuttle.Energy);
        Assert.True((bool)l_Recorder.Last(CDDispatchType.COMMAND, CDDispatchId.CHANGE_MAIN_MENU_BUTTON_ACTIVE).m_Params[0]);
        Assert.True(Manager.Tutorial.IsTutorialCompleted(TemplateConfig.GetTutorial(FIRST_TUTORIAL)));
        Assert.False(Manager.Tutorial.IsTutorialPlaying);
        Assert.False(Manager.Input.BlockInput);
        Assert.Equal(TemplateConfig.GetTutorial(FIRST_TUTORIAL).Steps.Count, l_Recorder.Dispatches.FindAll(d => d.m_DispatchID == CDDispatchId.TUTORIAL_STEP_FINISHED).Count);
    }

    [Fact]
    public void AStepFinishesOnlyOnItsOwnReportAndOnlyTheCurrentStepMovesOn()
    {
        GameBoot.Recorder l_Recorder = World.Boot();
        Tutorial l_Tutorial = Manager.Tutorial.m_CurrentTutorial;
        ITutorialStep l_Welcome = l_Tutorial.CurrentStep;
        ITutorialStep l_Next = l_Tutorial.NextStep;

        // Other reports, and a finish reported by a step that is not current, leave it waiting.
        Manager.CDCore.BroadcastReport(CDDispatchId.TUTORIAL_DRAG_FAIL);
        Manager.CDCore.BroadcastReport(CDDispatchId.TUTORIAL_STEP_FINISHED, l_Next);
        EngineLoop.Run(5);
        Assert.Same(l_Welcome, l_Tutorial.CurrentStep);

        // The text button moves it on; steps finish in the template's order.
        Manager.CDCore.BroadcastReport(CDDispatchId.TUTORIAL_TARGET_CLICKED);
        List<string> l_Finished = l_Recorder.Dispatches.FindAll(d => d.m_DispatchID == CDDispatchId.TUTORIAL_STEP_FINISHED).ConvertAll(d => ((ITutorialStep)d.m_Params[0]).BaseData.Id);
        l_Finished.RemoveAt(3);
        Assert.Equal(new[] { "TUTORIALSTEP_01_CloseDailyLogin", "TUTORIALSTEP_01_HideMenus", "TUTORIALSTEP_01_EnsureItems", "TUTORIALSTEP_01_Welcome", "TUTORIALSTEP_01_DiscoverHumans" }, l_Finished);
    }

    [Fact]
    public void ACameraLimitStepFinishesOnceItSendsTheLimit()
    {
        GameBoot.Recorder l_Recorder = World.Boot();
        ITutorialStep l_Step = new TTutorialSetCameraLimit().CreateData();

        l_Step.Setup();
        l_Step.Execute();

        Assert.True(l_Recorder.Has(CDDispatchType.COMMAND, CDDispatchId.SPACEMAP_SET_CAMERA_LIMIT));
        Assert.Same(l_Step, l_Recorder.Last(CDDispatchType.REPORT, CDDispatchId.TUTORIAL_STEP_FINISHED).m_Params[0]);
    }

    [Fact]
    public void ASavedTutorialIsResumedFromItsFirstStepAfterAReload()
    {
        string l_DataPath = GameBoot.Reset();
        using (GameBoot.StartPingServer())
        {
            Assert.True(GameBoot.Boot(out _));
            Assert.True(EngineLoop.RunUntil(() => Manager.PingServerManager.IsConnectedToServer, 600));
            Assert.Equal("TUTORIALSTEP_01_Welcome", CurrentStepId());
            // Spent while the tutorial waits; the tutorial's item step brings it back next time.
            World.PayAndDo(new List<TemplateItemLot> { new TemplateItemLot(new TemplateId(ETemplateType.Stackable, "RESOURCE_Metal"), 15) }, null);
            Assert.Equal(5, World.Qty("RESOURCE_Metal"));
            Manager.CDCore.BroadcastCommand(CDDispatchId.TUTORIAL_SAVE_GAME);
            Assert.Contains(FIRST_TUTORIAL, File.ReadAllText(GameBoot.SavePath));

            GameBoot.Reset(l_DataPath);
            Assert.True(GameBoot.Boot(out GameBoot.Recorder l_Recorder));
            Assert.Equal(FIRST_TUTORIAL, l_Recorder.Last(CDDispatchType.REPORT, CDDispatchId.TUTORIAL_STARTED).m_Params[0]);
        }
        Assert.Equal("TUTORIALSTEP_01_Welcome", CurrentStepId());
        Assert.Equal(20, World.Qty("RESOURCE_Metal"));
        Assert.Equal(0, Manager.Tutorial.CompletedTutorialsCount);
    }

    [Fact]
    public void ARowShowingItsRaceAgainKeepsTheTutorialElementsOfThatRace()
    {
        World.Boot();
        // A reputation row shown while the tutorial plays: its bar gets elements whose ids are
        // formed from the race (ReputationPanel shows the rows again on each energy tab click).
        ReputationRaceDisplayer l_Row = Ui.Build<ReputationRaceDisplayer>(3);
        foreach (string l_Field in new[] { "m_ProgressBarTutorialElement", "m_ClaimRewardTutorialElement", "m_NextHabitatTutorialElement" })
        {
            TutorialElement l_Template = new GameObject(l_Field).AddComponent<TutorialElement>();
            l_Template.Id = l_Field + "_{0}";
            World.Link(l_Row, l_Field, l_Template);
        }
        Race l_Human = Manager.Race.GetRace(World.HUMAN);
        l_Row.DisplayRace(l_Human);
        l_Row.DisplayRace(l_Human);
        EngineLoop.Run(2);


        Assert.NotNull(Manager.Tutorial.GetTutorialElement("m_ClaimRewardTutorialElement_" + World.HUMAN));
    }
}
