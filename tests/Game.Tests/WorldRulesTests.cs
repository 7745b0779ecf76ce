using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the world jobs rest on: timers, prices, nodes, clusters, travels, missions' rolls
/// and the daily streak.
/// </summary>
public class WorldRulesTests
{
    [Fact]
    public void TimedActionsRunOnTheGameClockPauseRepeatAndSave()
    {
        GameBoot.Recorder l_Recorder = World.Boot();
        Shuttle l_Shuttle = World.FirstShuttle();
        ModifyEnergyAction l_Once = new ModifyEnergyAction(new TTimedAction(0, 0, 0, 10, 0, false, true), -10, l_Shuttle);
        ResetSpaceMapAction l_Repeat = new ResetSpaceMapAction(new TTimedAction(0, 0, 0, 10, 0, true, true));
        Manager.CDCore.BroadcastCommand(CDDispatchId.TIMED_ACTION_ADD, l_Once);
        Manager.CDCore.BroadcastCommand(CDDispatchId.TIMED_ACTION_ADD, l_Repeat);
        Assert.True(l_Recorder.Dispatches.Exists(aX => aX.m_DispatchType == CDDispatchType.REPORT && aX.m_DispatchID == CDDispatchId.TIMED_ACTION_ADD && aX.m_Params[0] == l_Once));

        l_Once.Pause();
        World.Pass(9f);
        Assert.False(l_Once.IsFinished);
        Assert.Equal(10.0, l_Once.GetTimeRemaining().TotalSeconds, 1);
        l_Once.Resume();
        World.Pass(11f);
        Assert.Equal(l_Shuttle.MaxEnergy - 10, l_Shuttle.Energy);
        Assert.Null(Manager.TimedAction.Find(aX => aX == l_Once));

        // The repeating action ran at 10 and 20 seconds and is still held, on its next run.
        Assert.Equal(2, l_Recorder.Dispatches.FindAll(aX => aX.m_DispatchType == CDDispatchType.REPORT && aX.m_DispatchID == CDDispatchId.TIMED_ACTION_COMPLETE && aX.m_Params[0] == l_Repeat).Count);
        Assert.False(l_Repeat.IsFinished);
        Assert.Same(l_Repeat, Manager.TimedAction.Find(aX => aX == l_Repeat));

        // Saved polymorphic, as GameState's "timedactions".
        JsonSerializerSettings l_Settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto, DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, NullValueHandling = NullValueHandling.Ignore };
        RegenEnergyAction l_Regen = new RegenEnergyAction(new TTimedAction(0, 0, 0, 60, 0, true, true), l_Shuttle);
        string l_Json = JsonConvert.SerializeObject(new List<BaseTimedAction> { l_Regen }, l_Settings);
        RegenEnergyAction l_Loaded = (RegenEnergyAction)JsonConvert.DeserializeObject<List<BaseTimedAction>>(l_Json, l_Settings)[0];
        Assert.Same(l_Shuttle, l_Loaded.Shuttle);
        Assert.Equal(l_Regen.EndDateTime, l_Loaded.EndDateTime);
        Assert.True(l_Loaded.IsRepeating);
    }

    [Fact]
    public void ConstructionIsRefusedOnAnOccupiedNodeOrPastTheRaceLimit()
    {
        World.Boot();
        Grid l_Grid = Manager.Grid[0];

        Assert.False(Manager.Grid.StartConstruction(World.HUMAN, l_Grid, Grid.GetPositionId(1, 2)));
        Assert.Equal(ENode.SpaceWaste, World.Node(1, 2).Data.Type);
        Assert.False(Manager.Grid.StartConstruction(World.ASPAN, l_Grid, Grid.GetPositionId(0, 1)));

        Assert.True(Manager.Grid.StartConstruction(World.HUMAN, l_Grid, Grid.GetPositionId(0, 1)));
        Assert.False(Manager.Grid.StartConstruction(World.HUMAN, l_Grid, Grid.GetPositionId(0, 1)));
        // Level 1 allows one habitat.
        Assert.False(Manager.Grid.StartConstruction(World.HUMAN, l_Grid, Grid.GetPositionId(0, 2)));
        Assert.Equal(1, Manager.Race.GetRace(World.HUMAN).Data.NodeUseCount);
    }

    [Fact]
    public void ClustersMergeSplitAndLinkWithTheirNeighbours()
    {
        World.Boot();
        Grid l_Grid = Manager.Grid[0];
        foreach (Node l_Node in new[] { World.Node(0, 2), World.Node(0, 1), World.Node(1, 0) })
        {
            l_Node.Data = NewHabitat(World.HUMAN);
        }
        World.Node(1, 1).Data = NewHabitat(World.ASPAN);
        Refresh(l_Grid, World.Node(0, 2), World.Node(0, 1), World.Node(1, 0), World.Node(1, 1));

        Cluster l_Humans = Manager.Cluster.GetClusterAtPos(l_Grid, World.Node(0, 1).PositionId);
        Assert.Equal(3, l_Humans.Count);
        Assert.Same(l_Humans, Manager.Cluster.GetClusterAtPos(l_Grid, World.Node(1, 0).PositionId));
        Assert.True(Manager.Cluster.LinkHandler.IsClusterHasNeighborRace(l_Humans, World.ASPAN));

        // (0,1) joins the other two: without it, (0,2) and (1,0) stand apart.
        World.Node(0, 1).Data = new BaseNodeData();
        Refresh(l_Grid, World.Node(0, 1));
        Cluster l_A = Manager.Cluster.GetClusterAtPos(l_Grid, World.Node(0, 2).PositionId);
        Cluster l_B = Manager.Cluster.GetClusterAtPos(l_Grid, World.Node(1, 0).PositionId);
        Assert.NotSame(l_A, l_B);
        Assert.Equal(1, l_A.Count);
        Assert.Equal(1, l_B.Count);
        Assert.Null(Manager.Cluster.GetClusterAtPos(l_Grid, World.Node(0, 1).PositionId));
    }

    [Fact]
    public void TravelsTakeDistanceOverSpeedAndTurnBackMidFlight()
    {
        World.Boot();
        Shuttle l_Shuttle = World.FirstShuttle();
        float l_Speed = l_Shuttle.GetTotalStat(ECharacteristic.Speed).Total;
        int l_Out = Manager.SpaceMap.GetTravelTime(l_Shuttle, World.SUBZONE);
        Assert.Equal((int)Math.Ceiling(TemplateConfig.GetZone("SPACEMAP_Zone000_Alpha").DistanceBtwSubzone / l_Speed), l_Out);

        Manager.CDCore.BroadcastCommand(CDDispatchId.SPACEMAP_LAUNCH_SHUTTLE, l_Shuttle, World.SUBZONE);
        EngineLoop.Step(l_Out / 2f);
        TravelShuttleAction l_First = World.Find<TravelShuttleAction>();

        // A shuttle already travelling turns back: one travel at a time, for the time flown.
        Manager.CDCore.BroadcastCommand(CDDispatchId.SPACEMAP_SHUTTLE_RECALL, l_Shuttle);
        TravelShuttleAction l_Back = World.Find<TravelShuttleAction>();
        Assert.NotSame(l_First, l_Back);
        Assert.Single(Manager.TimedAction.FindAll(aX => aX is TravelShuttleAction));
        Assert.True(l_Back.TimeSpanCompletion.TotalSeconds < Manager.SpaceMap.GetTravelTime(l_Shuttle, SpaceMapManager.ALPHA_ID));
        World.Pass((float)l_Back.TimeSpanCompletion.TotalSeconds + 1);
        Assert.Equal(SpaceMapManager.ALPHA_ID, l_Shuttle.Data.SubZoneId);
    }

    [Fact]
    public void MissionsExpireAndNeedACrewInTheirSubzone()
    {
        GameBoot.Recorder l_Recorder = World.Boot();
        Shuttle l_Shuttle = World.FirstShuttle();
        Mission l_Mission = Manager.Mission.CreateMission(Manager.SpaceMap.GetSubZone(World.SUBZONE), null);

        Assert.False(Manager.Mission.StartMission(l_Mission, l_Shuttle));
        World.Fly(l_Shuttle, World.SUBZONE);
        Assert.False(Manager.Mission.StartMission(l_Mission, l_Shuttle));
        Assert.False(l_Mission.IsStarted);

        World.Pass(l_Mission.MissionData.ExpirationTime + 1);
        Assert.Same(l_Mission, l_Recorder.Last(CDDispatchType.REPORT, CDDispatchId.MISSION_EXPIRED).m_Params[0]);
        Assert.DoesNotContain(l_Mission, Manager.Mission.ActiveMissions);
    }

    [Fact]
    public void AnAgentTierRewardInAMissionsLootHiresARandomAgent()
    {
        World.Boot();
        Shuttle l_Shuttle = World.FirstShuttle();
        World.Crew(l_Shuttle, (Agent)Manager.Inventory.TryGetItems(EItemCategory.Agent)[0]);
        World.Fly(l_Shuttle, World.SUBZONE);
        Mission l_Mission = Manager.Mission.CreateMission(Manager.SpaceMap.GetSubZone(World.SUBZONE), null);
        int l_Agents = Manager.Inventory.TryGetItems(EItemCategory.Agent).Count;

        Manager.CDCore.BroadcastCommand(CDDispatchId.MISSION_START, l_Mission.MissionData, l_Shuttle);
        DChoice l_Flee = l_Mission.CurrentSituation.Choices.Find(aX => aX.IsAutoSuccess);
        // The option's forced loot (the templates are read again at each boot).
        ((TChoice)l_Flee.Template).ForcedLoot = new TemplateItemLot(new TemplateId(ETemplateType.AgentTierReward, "AGENTTIERREWARD_Rare"), 1);
        Manager.CDCore.BroadcastCommand(CDDispatchId.MISSION_SELECT_CHOICE, l_Mission.CurrentSituation.Choices.IndexOf(l_Flee));

        Assert.Equal(l_Agents + 1, Manager.Inventory.TryGetItems(EItemCategory.Agent).Count);
    }

    [Fact]
    public void TheRollFollowsTheDangerOfItsOption()
    {
        World.Boot();
        Shuttle l_Shuttle = World.FirstShuttle();
        Mission l_Mission = Manager.Mission.CreateMission(Manager.SpaceMap.GetSubZone(World.SUBZONE), null);
        DChoice l_Fight = TemplateConfig.GetChoice("CHOICE_Fight").GenerateData();
        l_Fight.RiskReward = new RiskReward { DangerLevel = EDangerLevel.Risky };
        l_Fight.PowerLevelModifier = 0;

        // The crew's power below the mission's raises the danger one step.
        l_Mission.MissionData.PowerLevel = 1000;
        Assert.Equal(EDangerLevel.Dangerous, Manager.Mission.GetChoiceDangerLevel(l_Mission, l_Fight, l_Shuttle));
        // Each crew level in the option's skill lowers it one step.
        Agent l_Agent = (Agent)Manager.Inventory.TryGetItems(EItemCategory.Agent)[0];
        l_Agent.AddSkill(new DSkill(TemplateConfig.GetSkill("SKILL_Combat")) { Level = 2 });
        World.Crew(l_Shuttle, l_Agent);
        l_Mission.MissionData.PowerLevel = 0;
        Assert.Equal(EDangerLevel.Cakewalk, Manager.Mission.GetChoiceDangerLevel(l_Mission, l_Fight, l_Shuttle));

        // The chance is drawn in its danger's range, within [0, 1], and the bounds always hold.
        foreach (TemplateDangerLevel l_Danger in TemplateConfig.GlobalConfig().DangerLevels)
        {
            l_Fight.DangerLevel = l_Danger.DangerLevel;
            float l_Chance = Manager.Mission.GetSuccessChance(l_Fight);
            Assert.InRange(l_Chance, Math.Max(0f, l_Danger.SuccessChance.Min), Math.Min(1f, l_Danger.SuccessChance.Max));
        }
        for (int i = 0; i < 50; i++)
        {
            Assert.True(MissionManager.RollSuccess(l_Fight, 1f));
            Assert.False(MissionManager.RollSuccess(l_Fight, 0f));
        }
        Assert.True(MissionManager.RollSuccess(TemplateConfig.GetChoice("CHOICE_Flee").GenerateData(), 0f));
    }

    [Fact]
    public void DailyRewardsFollowTheCalendarDays()
    {
        World.Boot();
        Assert.True(Manager.DailyLogin.UpdateDaily());
        Assert.False(Manager.DailyLogin.UpdateDaily());
        Assert.Equal(Manager.Time.ServerTime.Date.AddDays(1), Manager.DailyLogin.NextRewardDate);

        // The next day, the next reward of the pack.
        Manager.Time.Sync(Manager.Time.ServerTime.AddDays(1));
        Assert.False(Manager.DailyLogin.IsTodaysRewardClaimed);
        Assert.Same(Manager.DailyLogin.CurrentRewardList[1], Manager.DailyLogin.CurrentReward);
        Assert.True(Manager.DailyLogin.UpdateDaily());
        Assert.Equal(2, Manager.DailyLogin.DaysClaimed);

        // Past the pack's end date, a new pack starts from its first reward.
        Manager.Time.Sync(Manager.DailyLogin.EndDateRewardPack.AddHours(1));
        Assert.Equal(0, Manager.DailyLogin.DaysClaimed);
        Assert.Same(Manager.DailyLogin.CurrentRewardList[0], Manager.DailyLogin.CurrentReward);
    }

    [Fact]
    public void AReputationLevelIsClaimedOnlyOnceReached()
    {
        World.Boot();
        Race l_Human = Manager.Race.GetRace(World.HUMAN);
        Manager.CDCore.BroadcastCommand(CDDispatchId.RACE_REPUTATION_CHANGE, World.HUMAN, l_Human.ExperienceNeededToNextLevel - 1);
        Manager.CDCore.BroadcastCommand(CDDispatchId.RACE_REPUTATION_LEVEL_UP, World.HUMAN);
        Assert.Equal(1, l_Human.Data.Level);
        Assert.True(l_Human.LevelProgression < 1f);
    }

    [Fact]
    public void TheWorldComesBackFromTheSave()
    {
        string l_DataPath = GameBoot.Reset();
        using (GameBoot.StartPingServer())
        {
            Assert.True(GameBoot.Boot(out _));
            Assert.True(EngineLoop.RunUntil(() => Manager.PingServerManager.IsConnectedToServer, 600));
            World.BuildHabitat(World.HUMAN, 0, 1);
            World.Pass(11f);
            Shuttle l_Shuttle = World.FirstShuttle();
            Manager.CDCore.BroadcastCommand(CDDispatchId.SPACEMAP_LAUNCH_SHUTTLE, l_Shuttle, World.SUBZONE);
            Manager.CDCore.BroadcastCommand(CDDispatchId.TUTORIAL_SAVE_GAME);

            GameBoot.Reset(l_DataPath);
            Assert.True(GameBoot.Boot(out _));
        }

        Grid l_Grid = Manager.Grid[0];
        Assert.Equal(World.HUMAN, World.Node(0, 1).Data.Race);
        Assert.Equal(1, Manager.Race.GetRace(World.HUMAN).Data.NodeUseCount);
        Cluster l_Cluster = Manager.Cluster.GetClusterAtPos(l_Grid, World.Node(0, 1).PositionId);
        Assert.Same(l_Cluster, World.Find<GridProductionAction>().GetCluster);
        TravelShuttleAction l_Travel = World.Find<TravelShuttleAction>();
        Assert.Same(World.FirstShuttle(), l_Travel.Shuttle);
        World.Pass((float)l_Travel.GetTimeRemaining().TotalSeconds + 1);
        Assert.Equal(World.SUBZONE, World.FirstShuttle().Data.SubZoneId);
        Assert.False(World.FirstShuttle().Data.IsTravelling);
    }

    private static HabitatNodeData NewHabitat(string aRaceId)
    {
        HabitatNodeData l_Data = new HabitatNodeData();
        l_Data.SetRace(aRaceId);
        return l_Data;
    }

    private static void Refresh(Grid aGrid, params Node[] aNodes)
    {
        HashSet<int> l_Positions = new HashSet<int>();
        foreach (Node l_Node in aNodes)
        {
            l_Positions.Add(l_Node.PositionId);
        }
        Manager.CDCore.BroadcastCommand(CDDispatchId.GRID_NODE_REFRESH, l_Positions, aGrid);
    }

    [Fact]
    public void NewNodesOfABatchJoinTheClusterTheirRegionTouches()
    {
        World.Boot();
        Grid l_Grid = Manager.Grid[0];
        World.Node(1, 0).Data = NewHabitat(World.HUMAN);
        Refresh(l_Grid, World.Node(1, 0));
        Cluster l_Humans = Manager.Cluster.GetClusterAtPos(l_Grid, World.Node(1, 0).PositionId);

        // (0,2) touches only (0,1), which touches the cluster at (1,0); (0,2) comes first.
        World.Node(0, 2).Data = NewHabitat(World.HUMAN);
        World.Node(0, 1).Data = NewHabitat(World.HUMAN);
        Refresh(l_Grid, World.Node(0, 2), World.Node(0, 1));

        Assert.Same(l_Humans, Manager.Cluster.GetClusterAtPos(l_Grid, World.Node(1, 0).PositionId));
        Assert.Same(l_Humans, Manager.Cluster.GetClusterAtPos(l_Grid, World.Node(0, 2).PositionId));
        Assert.Equal(3, l_Humans.Count);
    }
}
