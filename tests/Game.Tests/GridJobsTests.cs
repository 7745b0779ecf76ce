using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// A district bought, a habitat built, waste cleaned, a cluster's
/// production gathered, habitats swapped and sold, a race's reputation levelled up.
/// </summary>
public class GridJobsTests
{
    [Fact]
    public void BuyADistrictAfterItsMilestone()
    {
        GameBoot.Recorder l_Recorder = World.Boot();
        Grid l_District = Manager.Grid[1];
        BuyPopup l_Popup = Ui.Screen<BuyPopup>(EScreen.BuyPopup);
        Ui.Screen<DistrictScreen>(EScreen.DistrictScreen);
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.DistrictScreen);
        // The district's label in Alpha, in front of the camera, as AlphaController names it.
        new GameObject("Camera").AddComponent<Camera>();
        DistrictLabel3D l_Label = new GameObject("Label").AddComponent<DistrictLabel3D>();
        l_Label.gameObject.AddComponent<Collider>();
        l_Label.transform.position = new Vector3(0f, 0f, 10f);
        l_Label.GridId = 1;
        Action Tap = () =>
        {
            Manager.Input.BlockInput = false;
            UnityEngine.Input.BeginTouch(0, new Vector2(540f, 960f));
            EngineLoop.Step();
            UnityEngine.Input.EndTouch(0);
            EngineLoop.Run(2);
        };

        // Locked until the first milestone is done and confirmed.
        Tap();
        Assert.False(Manager.Screen.IsScreenOpen(EScreen.BuyPopup));
        World.DoFirstMilestoneTasks();
        Manager.Objective.OnMilestoneUnlockShow();
        Assert.Equal(Grid.EState.Unlocked, l_District.State);

        // Tapped, then paid in soft currency in the buy popup.
        Tap();
        Assert.True(Manager.Screen.IsScreenOpen(EScreen.BuyPopup));
        int l_Soft = World.Qty(World.SOFT);
        l_Popup.transform.Find("m_BtnBuySoftCurrency").GetComponent<TransactionButton>().Button.onClick.Invoke();

        Assert.Equal(Grid.EState.Bought, l_District.State);
        Assert.Equal(l_Soft - (int)l_District.SoftPrice.Quantity, World.Qty(World.SOFT));
        Assert.Same(l_District, l_Recorder.Last(CDDispatchType.REPORT, CDDispatchId.GRID_PURCHASE).m_Params[0]);
    }

    [Fact]
    public void PlaceARaceOnANode()
    {
        GameBoot.Recorder l_Recorder = World.Boot();
        int l_Soft = World.Qty(World.SOFT);

        World.BuildHabitat(World.HUMAN, 0, 1);

        Node l_Node = World.Node(0, 1);
        Assert.Equal(ENode.Construction, l_Node.Data.Type);
        Assert.Equal(l_Soft - TemplateConfig.GetRace(World.HUMAN).Price.GetValueFloor(0), World.Qty(World.SOFT));
        Assert.Same(l_Node, World.Find<ConstructionAction>().Node);

        World.Pass(11f);

        Assert.Equal(ENode.Habitat, l_Node.Data.Type);
        Assert.Equal(World.HUMAN, l_Node.Data.Race);
        Assert.Same(l_Node, l_Recorder.Last(CDDispatchType.REPORT, CDDispatchId.GRID_NODE_RACE_CONSTRUCTION_END).m_Params[0]);
        Assert.Equal(TemplateConfig.GetRace(World.HUMAN).PopulationBySector, Manager.Grid.GetTotalPopulation());
    }

    [Fact]
    public void CleanSpaceWaste()
    {
        GameBoot.Recorder l_Recorder = World.Boot();
        Node l_Waste = World.Node(1, 2);
        int l_Soft = World.Qty(World.SOFT);

        // The waste buy popup's confirm, after its price.
        World.PayAndDo(Manager.Grid[0].WasteCleanPrice, () => Manager.CDCore.BroadcastCommand(CDDispatchId.GRID_NODE_CLEANING_START, l_Waste));

        Assert.Equal(ENode.Cleaning, l_Waste.Data.Type);
        Assert.Equal(l_Soft - 100, World.Qty(World.SOFT));
        Assert.Equal("TIMEDACTION_Clean", World.Find<CleaningAction>().TimedActionTemplate.Id);
        Assert.Same(l_Waste, l_Recorder.Last(CDDispatchType.REPORT, CDDispatchId.GRID_NODE_CLEANING_START).m_Params[0]);

        World.Pass(31f);

        Assert.Equal(ENode.Empty, l_Waste.Data.Type);
        Assert.Same(l_Waste, l_Recorder.Last(CDDispatchType.REPORT, CDDispatchId.GRID_NODE_CLEANING_END).m_Params[0]);
    }

    [Fact]
    public void GatherSwapAndSellAHabitat()
    {
        GameBoot.Recorder l_Recorder = World.Boot();
        World.BuildHabitat(World.HUMAN, 0, 1);
        World.Pass(11f);
        Grid l_Grid = Manager.Grid[0];
        Cluster l_Cluster = Manager.Cluster.GetClusterAtPos(l_Grid, Grid.GetPositionId(0, 1));
        GridProductionAction l_Production = Manager.Cluster.GetGridProductionActions(l_Cluster).Single();
        l_Production.Resume();
        int l_Metal = World.Qty("RESOURCE_Metal");

        // Gather: the leader node's tap.
        World.Pass(61f);
        Manager.CDCore.BroadcastCommand(CDDispatchId.CLUSTER_GATHERED, l_Cluster);

        Assert.Equal(l_Metal + 10, World.Qty("RESOURCE_Metal"));
        Assert.Equal(0, l_Production.WaitingToBeGatheredQty);
        List<TemplateItemLot> l_Gathered = (List<TemplateItemLot>)l_Recorder.Last(CDDispatchType.REPORT, CDDispatchId.CLUSTER_GATHERED).m_Params[1];
        Assert.Equal(10, l_Gathered.Single().Quantity);

        // Swap: the drag handler exchanges the nodes' data, then asks for the selection update.
        Node l_From = World.Node(0, 1);
        Node l_To = World.Node(1, 1);
        BaseNodeData l_Data = l_From.Data;
        l_From.Data = l_To.Data;
        l_To.Data = l_Data;
        Manager.CDCore.BroadcastCommand(CDDispatchId.SELECTION_UPDATE, new HashSet<int> { l_From.PositionId, l_To.PositionId }, l_Grid);
        Assert.Null(Manager.Cluster.GetClusterAtPos(l_Grid, l_From.PositionId));
        Assert.Equal(World.HUMAN, Manager.Cluster.GetClusterAtPos(l_Grid, l_To.PositionId).RaceId);

        // Sell: the habitat screen's sell button.
        int l_Soft = World.Qty(World.SOFT);
        Manager.CDCore.BroadcastCommand(CDDispatchId.GRID_NODE_CLEANING_START, l_Grid, new HashSet<int> { l_To.PositionId });
        Assert.Equal(l_Soft + (int)TemplateConfig.GetRace(World.HUMAN).SellPrice.GetValueFloat(1), World.Qty(World.SOFT));
        Assert.Equal(ENode.Cleaning, l_To.Data.Type);
        Assert.Equal(0, Manager.Race.GetRace(World.HUMAN).Data.NodeUseCount);
        Assert.Null(Manager.Cluster.GetClusterAtPos(l_Grid, l_To.PositionId));
    }

    [Fact]
    public void ReputationLevelUpGivesTheRaceLore()
    {
        GameBoot.Recorder l_Recorder = World.Boot();
        Race l_Human = Manager.Race.GetRace(World.HUMAN);
        Assert.False(l_Human.IsLeveUpAvailable());

        Manager.CDCore.BroadcastCommand(CDDispatchId.RACE_REPUTATION_CHANGE, World.HUMAN, l_Human.ExperienceNeededToNextLevel);
        Assert.True(l_Human.IsLeveUpAvailable());
        Assert.Equal(World.HUMAN, l_Recorder.Last(CDDispatchType.REPORT, CDDispatchId.RACE_REPUTATION_CHANGE).m_Params[0]);

        // The reputation bar's reward button.
        Manager.CDCore.BroadcastCommand(CDDispatchId.RACE_REPUTATION_LEVEL_UP, World.HUMAN);

        Assert.Equal(2, l_Human.Data.Level);
        Assert.Equal(2, (int)l_Recorder.Last(CDDispatchType.REPORT, CDDispatchId.RACE_REPUTATION_LEVEL_UP).m_Params[1]);
        Assert.Equal(1, World.Qty("LORE_Human_01"));
        Assert.Equal(RaceManager.LORE_XP_BONUS_PERCENT, Manager.Race.GetRaceXpBonus(World.HUMAN));

        // The lore's bonus raises what the race gains: +100 at 5% is +105.
        int l_Reputation = l_Human.Data.Reputation;
        Manager.CDCore.BroadcastCommand(CDDispatchId.RACE_REPUTATION_CHANGE, World.HUMAN, 100);
        Assert.Equal(l_Reputation + 105, l_Human.Data.Reputation);
    }

    [Fact]
    public void AProductionWaitingForGridProductionStartsWhenItUnlocks()
    {
        World.Boot();
        World.BuildHabitat(World.HUMAN, 0, 1);
        World.Pass(11f);
        GridProductionAction l_Production = World.Find<GridProductionAction>();
        Assert.True(l_Production.IsPaused);

        // The end of the first tutorial, as TutorialManager reports it, unlocks grid production.
        Manager.CDCore.BroadcastReport(CDDispatchId.TUTORIAL_FINISHED, "TUTORIAL_SET_01");
        World.Pass(61f);

        Assert.Equal(10, l_Production.WaitingToBeGatheredQty);
    }

    [Fact]
    public void ACleaningStartedWhileARaceIsPickedHidesTheBuyButton()
    {
        World.Boot();
        HabitatRaceScreen l_Screen = Ui.Screen<HabitatRaceScreen>(EScreen.HabitatRaceScreen);
        World.Link(l_Screen, "m_TutorialId", new TextAsset(string.Empty) { name = "TUTORIAL_SET_01" });
        // The recipe panel's prefab lies in the scene here: given an icon, it lets go of it and of
        // the culture change when destroyed, as a panel in use does.
        World.Link(l_Screen.GetComponentInChildren<PanelClusterRecipe>(true), "m_PanelResourceContent", Ui.Build<PanelResourceContent>());
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.HabitatRaceScreen, new object[] { false, Manager.Grid[0], Grid.GetPositionId(0, 1) });
        GameObject l_BtnBuy = l_Screen.transform.Find("m_BtnBuy").gameObject;

        // The player picks the human race: the buy button shows.
        ButtonRace l_Human = l_Screen.GetComponentsInChildren<ButtonRace>(true).First(b => b.RaceId == World.HUMAN);
        l_Human.BtnRace_Click();
        Assert.True(l_BtnBuy.activeSelf);

        // The waste is bought clean meanwhile: the selection is dropped, and the buy button with it
        // (before the mend it stayed, and its click threw on the null selection).
        World.PayAndDo(Manager.Grid[0].WasteCleanPrice, () => Manager.CDCore.BroadcastCommand(CDDispatchId.GRID_NODE_CLEANING_START, World.Node(1, 2)));

        Assert.False(l_BtnBuy.activeSelf);
    }
}
