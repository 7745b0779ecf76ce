/*
 * Tests that boot the game world and act as its screens would, broadcasting the same commands and
 * reports, then check quantities, recorded dispatches and manager state. World.Boot starts a fresh
 * game and returns a recorder of every dispatch, and World.Pass advances game time so timed
 * actions and tasks can finish. The last test instead boots twice against one data path, with a
 * ping server running, to check what survives a save and reload.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>
/// The world parts of factory production, the daily login and milestones.
/// </summary>
public class ProgressJobsTests
{
    [Fact]
    public void CraftInTheFactory()
    {
        GameBoot.Recorder l_Recorder = World.Boot();
        // The blueprint item is read from the inventory, so the boot must have granted it.
        DBlueprint l_Blueprint = Manager.Inventory.TryGetItem("BLUEPRINT_Gear006").GetData<DBlueprint>();
        TRecipe l_Recipe = l_Blueprint.GetRecipe();
        int l_Alloy = World.Qty("RESOURCE_Alloy");

        // The factory's craft button: the recipe's ingredients, then the production.
        World.PayAndDo(l_Recipe.In, () => Manager.CDCore.BroadcastCommand(CDDispatchId.TIMED_ACTION_ADD, new FactoryProductionAction(l_Blueprint.GetProduction())));

        // This recipe is expected to cost 2 alloy, taken when the production is queued.
        Assert.Equal(l_Alloy - 2, World.Qty("RESOURCE_Alloy"));
        Assert.NotNull(World.Find<FactoryProductionAction>());

        // One second past the production time lets the timed action complete and be removed.
        World.Pass((float)l_Blueprint.GetProduction().TimeSpanCompletion.TotalSeconds + 1);

        Assert.Equal(1, World.Qty("EQUIPMENT_Gear006"));
        Assert.Null(World.Find<FactoryProductionAction>());
        // The last ITEM_ADD report must mark the gear as crafted, not merely given.
        Assert.True(((DispatchAddItemContent)l_Recorder.Last(CDDispatchType.REPORT, CDDispatchId.ITEM_ADD).m_Params[0]).m_IsCrafted);
    }

    [Fact]
    public void ClaimTodaysDailyReward()
    {
        GameBoot.Recorder l_Recorder = World.Boot();
        int l_Soft = World.Qty(World.SOFT);
        Assert.False(Manager.DailyLogin.IsTodaysRewardClaimed);
        // A new day's boot must open the daily login screen.
        Assert.True(l_Recorder.Dispatches.Exists(aX => aX.m_DispatchID == CDDispatchId.SCREEN_OPEN && (EScreen)aX.m_Params[0] == EScreen.DailyLogin));

        // The daily login screen's claim.
        TemplateItemLot l_Reward = Manager.DailyLogin.CurrentReward;
        Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_ADD, new DispatchAddItemContent(Manager.Inventory.Create(l_Reward.TemplateId.Id), (int)l_Reward.Quantity, EventReasons.DailyBonus, "Daily Screen", "Item claimed"));
        // Marks today as claimed and returns true.
        Assert.True(Manager.DailyLogin.UpdateDaily());

        Assert.Equal(l_Soft + (int)l_Reward.Quantity, World.Qty(World.SOFT));
        Assert.True(Manager.DailyLogin.IsTodaysRewardClaimed);
        Assert.Equal(1, Manager.DailyLogin.DaysClaimed);
        // A second update on the same day returns false and leaves the count at 1.
        Assert.False(Manager.DailyLogin.UpdateDaily());
        Assert.Equal(1, Manager.DailyLogin.DaysClaimed);
    }

    [Fact]
    public void CompleteAMilestone()
    {
        GameBoot.Recorder l_Recorder = World.Boot();
        Milestone l_First = Manager.Objective.CurrentMilestone;
        Assert.Equal("MILESTONE_001", l_First.Data.Id);
        int l_Year = Manager.Objective.GetCurrentYear();

        World.BuildHabitat(World.HUMAN, 0, 1);
        // Eleven seconds of game time lets the habitat finish and its task reach full completion.
        World.Pass(11f);
        Assert.Equal(1f, l_First.GetTaskById("TASK_BuildHabitat_01").Completion);
        Assert.True(Manager.Objective.GetCurrentYear() > l_Year);
        Assert.Contains(SpilGames.Unity.Spil.Instance.Events, e => e.Name == "milestoneAchieved" && (string)e.Data["name"] == "Task complete: TASK_BuildHabitat_01");

        // Paying the grid's waste clean price and cleaning node (1, 2), then the metal below,
        // complete the milestone's remaining tasks.
        World.PayAndDo(Manager.Grid[0].WasteCleanPrice, () => Manager.CDCore.BroadcastCommand(CDDispatchId.GRID_NODE_CLEANING_START, World.Node(1, 2)));
        World.Pass(31f);
        World.Give("RESOURCE_Metal", 10);

        // Single also checks that the milestone was completed only once.
        Assert.Same(l_First, l_Recorder.Dispatches.Single(aX => aX.m_DispatchID == CDDispatchId.MILESTONE_COMPLETE).m_Params[0]);
        Assert.Equal(EScreen.PopupNewMilestone, (EScreen)l_Recorder.Last(CDDispatchType.COMMAND, CDDispatchId.SCREEN_OPEN).m_Params[0]);

        // The milestone popup's confirm: its reward puts the next district up for sale.
        Assert.Equal(Grid.EState.Locked, Manager.Grid[1].State);
        // Confirming the popup applies the reward, which unlocks grid 1 and moves on to the next
        // milestone.
        Manager.Objective.OnMilestoneUnlockShow();

        Assert.Equal(Grid.EState.Unlocked, Manager.Grid[1].State);
        Assert.True(l_Recorder.Has(CDDispatchType.REPORT, CDDispatchId.ALPHA_UPGRADE));
        Assert.Equal("MILESTONE_002", Manager.Objective.CurrentMilestone.Data.Id);
        // The confirmation also advances the in-game year to the value asserted here.
        Assert.Equal(2705, Manager.Objective.GetCurrentYear());
    }

    [Fact]
    public void AMilestoneLeftUnconfirmedIsShownAgainAtTheNextStart()
    {
        // The returned data path is reused below so the second boot reads the first one's save.
        string l_DataPath = GameBoot.Reset();
        GameBoot.Recorder l_Recorder;
        // The ping server runs only inside this block and is stopped when it ends.
        using (GameBoot.StartPingServer())
        {
            Assert.True(GameBoot.Boot(out _));
            // Waits up to 600 steps for the connection before acting.
            Assert.True(UnityEngine.EngineLoop.RunUntil(() => Manager.PingServerManager.IsConnectedToServer, 600));
            World.DoFirstMilestoneTasks();
            // Saves with the first milestone complete but not yet confirmed.
            Manager.CDCore.BroadcastCommand(CDDispatchId.TUTORIAL_SAVE_GAME);

            // The game is left with the milestone popup open.
            GameBoot.Reset(l_DataPath);
            Assert.True(GameBoot.Boot(out l_Recorder));
        }

        // The unconfirmed milestone must reopen its popup on the new start.
        Assert.True(l_Recorder.Dispatches.Exists(aX => aX.m_DispatchType == CDDispatchType.COMMAND && aX.m_DispatchID == CDDispatchId.SCREEN_OPEN && (EScreen)aX.m_Params[0] == EScreen.PopupNewMilestone));
        Manager.Objective.OnMilestoneUnlockShow();
        Assert.Equal("MILESTONE_002", Manager.Objective.CurrentMilestone.Data.Id);
    }
}
