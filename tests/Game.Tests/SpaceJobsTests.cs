/*
 * End-to-end xUnit tests for the space game's jobs: flying, recalling and refilling shuttles,
 * probes, missions, agents, shuttle building and crew. Each test boots a game world and drives it
 * the way the UI would, by broadcasting commands and reports through Manager.CDCore or by calling
 * screen button handlers directly. It moves simulated time forward with World.Pass or EngineLoop.
 * The GameBoot.Recorder returned by the boot keeps every dispatch, and assertions read the last
 * dispatch of a given type and id along with its m_Params. Serialized links that a scene would
 * normally set are filled in with World.Link. Two tests save, reset onto the same data path and
 * boot again to check what survives a reload.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A shuttle sent, recalled and refilled, a probe launched and expired and
/// a race discovered, a mission run, an agent hired, trained and equipped, a shuttle built.
/// </summary>
public class SpaceJobsTests
{
    [Fact]
    public void SendRecallAndRefillAShuttle()
    {
        GameBoot.Recorder l_Recorder = World.Boot();
        Shuttle l_Shuttle = World.FirstShuttle();

        World.Fly(l_Shuttle, World.SUBZONE);

        // The completion report's first parameter is the TravelShuttleAction, and its Shuttle must
        // be the very instance sent, so arrival does not swap the shuttle object.
        Assert.Same(l_Shuttle, ((TravelShuttleAction)l_Recorder.Last(CDDispatchType.REPORT, CDDispatchId.TRAVEL_SHUTTLE_COMPLETE).m_Params[0]).Shuttle);
        Assert.Equal(World.SUBZONE, l_Shuttle.Data.SubZoneId);
        Assert.False(l_Shuttle.Data.IsTravelling);
        Assert.Same(l_Shuttle, Manager.SpaceMap.GetSubZone(World.SUBZONE).Shuttle);
        // Arrival in the subzone registers a DiscoverMissionAction for it; the recall below must
        // remove it again.
        Assert.Equal(World.SUBZONE, World.Find<DiscoverMissionAction>().SubZoneId);

        // The space map's recall button.
        Manager.CDCore.BroadcastCommand(CDDispatchId.SPACEMAP_SHUTTLE_RECALL, l_Shuttle);
        Assert.True(l_Shuttle.Data.IsTravelling);
        // One second past the computed travel time makes sure the timed action has crossed its
        // deadline rather than landing exactly on it.
        World.Pass(Manager.SpaceMap.GetTravelTime(l_Shuttle, SpaceMapManager.ALPHA_ID) + 1);
        Assert.Equal(SpaceMapManager.ALPHA_ID, l_Shuttle.Data.SubZoneId);
        Assert.Null(World.Find<DiscoverMissionAction>());

        // A launch button costing more energy than is left opens the refill popup: its transaction
        // button pays, the shuttle is repaired, then the launch goes on.
        l_Shuttle.ChangeEnergy(-40);
        // The popup is fetched before the launch click so that its TransactionButton can be found
        // afterwards.
        PopupEnergyRefill l_Popup = Ui.Screen<PopupEnergyRefill>(EScreen.PopupEnergyRefill);
        EnergyTransactionButton l_Launch = Ui.Build<EnergyTransactionButton>();
        bool l_Launched = false;
        l_Launch.Setup(80, l_Shuttle, () => l_Launched = true, null);
        l_Launch.BtnConfirm_OnClicked();
        TransactionButton l_Pay = l_Popup.GetComponentInChildren<TransactionButton>();
        // The hard-currency balance and the price are read before paying. A null price counts as
        // zero, so the balance is then expected to stay unchanged.
        int l_Hard = World.Qty(World.HARD);
        int l_Cost = l_Pay.CurrentPrice != null ? (int)l_Pay.CurrentPrice.Quantity : 0;
        l_Pay.OnButtonClicked();

        Assert.True(l_Launched);
        // The refill brings energy back to MaxEnergy before the launch spends 80. With a MaxEnergy
        // of 100, for example, the shuttle ends at 20.
        Assert.Equal(l_Shuttle.MaxEnergy - 80, l_Shuttle.Energy);
        Assert.Equal(l_Hard - l_Cost, World.Qty(World.HARD));
        // The repair report names the shuttle as its first parameter.
        Assert.Same(l_Shuttle, l_Recorder.Last(CDDispatchType.REPORT, CDDispatchId.SHUTTLE_REPAIR).m_Params[0]);
    }

    [Fact]
    public void LaunchAProbeAndDiscoverARace()
    {
        GameBoot.Recorder l_Recorder = World.Boot();
        // Takes the first probe in the inventory, so the boot must hand out at least one.
        Probe l_Probe = (Probe)Manager.Inventory.TryGetItems(EItemCategory.Probe)[0];

        // The second milestone opens Zone001; the space map's probe button, which takes a probe
        // waiting in Alpha, sends it there.
        const string l_SubZone = "SPACEMAP_Zone001_SubZone01";
        Manager.CDCore.BroadcastCommand(CDDispatchId.SPACEMAP_UNLOCK_ZONE, "SPACEMAP_Zone001");
        Manager.CDCore.BroadcastCommand(CDDispatchId.SPACEMAP_UNLOCK_SUBZONE, l_SubZone);
        // The probe starts in Alpha, which is the point its travel time below is measured from.
        Assert.Equal(SpaceMapManager.ALPHA_ID, l_Probe.GetData<DProbe>().SubZoneId);
        // The timed action's duration is the probe's travel time to the subzone. Its
        // TimeSpanCompletion is what World.Pass then waits past.
        TTimedAction l_Travel = new TTimedAction(0, 0, 0, Manager.SpaceMap.GetTravelTime(l_Probe, l_SubZone), 0, false, true);
        Manager.CDCore.BroadcastCommand(CDDispatchId.TIMED_ACTION_ADD, new TravelProbeAction(l_Travel, l_Probe, l_SubZone));
        World.Pass((float)l_Travel.TimeSpanCompletion.TotalSeconds + 1);

        Assert.True(l_Recorder.Has(CDDispatchType.REPORT, CDDispatchId.TRAVEL_PROBE_COMPLETE));
        // Arrival sets up two things: an expiry action holding the probe, and a discovery action
        // that lists the probe among its owners.
        Assert.Same(l_Probe, World.Find<ProbeExpireAction>().Probe);
        Assert.True(World.Find<DiscoverMissionAction>().ContainsOwner(l_Probe));

        // The probe alone outlives the zone's spawn time: a mission spawns before it expires.
        World.Pass(Manager.SpaceMap.GetZoneBySubZone(l_SubZone).MissionSpawnTime);
        // The last MISSION_ADD report must carry a mission that lies in the probe's subzone.
        Assert.Equal(l_SubZone, ((Mission)l_Recorder.Last(CDDispatchType.REPORT, CDDispatchId.MISSION_ADD).m_Params[0]).MissionData.SubZoneId);
        Assert.False(l_Recorder.Has(CDDispatchType.REPORT, CDDispatchId.PROBE_EXPIRE_COMPLETE));

        // The spawn time has already passed since arrival, so waiting a full LifeSpan more goes
        // beyond the probe's remaining life.
        World.Pass(l_Probe.GetData<DProbe>().LifeSpan);
        Assert.True(l_Recorder.Has(CDDispatchType.REPORT, CDDispatchId.PROBE_EXPIRE_COMPLETE));
        // An empty probe list shows that the expired probe was the only one in the inventory.
        Assert.Empty(Manager.Inventory.TryGetItems(EItemCategory.Probe));

        // A mission of an undiscovered race starts with its discovery.
        Assert.False(Manager.Race.IsRaceDiscovered(World.ASPAN));
        Manager.CDCore.BroadcastCommand(CDDispatchId.RACE_DISCOVER, World.ASPAN);
        Assert.True(Manager.Race.IsRaceDiscovered(World.ASPAN));
        Assert.Equal(World.ASPAN, l_Recorder.Last(CDDispatchType.REPORT, CDDispatchId.RACE_DISCOVER).m_Params[0]);
    }

    [Fact]
    public void RunAMissionAndResolveAChoice()
    {
        GameBoot.Recorder l_Recorder = World.Boot();
        Shuttle l_Shuttle = World.FirstShuttle();
        // The shuttle gets the first inventory agent as its crew before it flies.
        World.Crew(l_Shuttle, (Agent)Manager.Inventory.TryGetItems(EItemCategory.Agent)[0]);
        World.Fly(l_Shuttle, World.SUBZONE);

        // Discovery spawns a mission after the zone's spawn time.
        World.Pass(Manager.SpaceMap.GetZoneBySubZone(World.SUBZONE).MissionSpawnTime + 1);
        Mission l_Mission = (Mission)l_Recorder.Last(CDDispatchType.REPORT, CDDispatchId.MISSION_ADD).m_Params[0];
        // Before it starts, the mission holds a timed action. Once MISSION_START is sent, that
        // action is null (checked below).
        Assert.NotNull(l_Mission.TimedAction);

        // The mission tapped on the space map, its race met: its panel shows the crew's level in
        // each of its skills.
        SpaceMapScreen l_Map = Ui.Screen<SpaceMapScreen>(EScreen.SpaceMapScreen);
        DialogueScreen l_Dialogue = Ui.Screen<DialogueScreen>(EScreen.DialogueScreen);
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.SpaceMapScreen);
        Manager.CDCore.BroadcastCommand(CDDispatchId.RACE_DISCOVER, World.ASPAN);
        Manager.CDCore.BroadcastReport(CDDispatchId.SPACEMAP_MISSION_TAP, l_Mission.MissionData);
        Assert.Same(l_Mission, l_Map.GetComponentInChildren<PanelMission>().CurrentMission);

        // The panel's start button plays the mission's start dialogue, one part a frame on its
        // button; the mission starts once it ends.
        l_Map.BtnStartMission_OnClick();
        // The briefing is looked up by the mission's StartDialogId, so the loop runs once for each
        // dialogue part.
        TDialogueConfig l_Briefing = TemplateConfig.GetDialogue(l_Mission.MissionData.StartDialogId);
        foreach (DialoguePart l_Part in l_Briefing.DialogueParts)
        {
            // This is checked before each part is stepped through, so MISSION_START must not
            // appear while any part is still unread.
            Assert.False(l_Recorder.Has(CDDispatchType.REPORT, CDDispatchId.MISSION_START));
            // One engine step lets the part show, then the next button moves past it.
            EngineLoop.Step();
            l_Dialogue.BtnNext_OnClick();
        }
        // DIALOGUE_END carries the id of the dialogue that ended.
        Assert.Equal(l_Briefing.Id, l_Recorder.Last(CDDispatchType.REPORT, CDDispatchId.DIALOGUE_END).m_Params[0]);
        CDDispatch l_Start = l_Recorder.Last(CDDispatchType.REPORT, CDDispatchId.MISSION_START);
        Assert.Same(l_Mission, l_Start.m_Params[0]);
        // MISSION_START's second parameter is the shuttle that was sent to the subzone.
        Assert.Same(l_Shuttle, l_Start.m_Params[1]);
        Assert.Null(l_Mission.TimedAction);

        DSituation l_Situation = l_Mission.CurrentSituation;
        // The auto-success choice is picked so that the outcome does not depend on a roll.
        int l_Flee = l_Situation.Choices.FindIndex(aX => aX.IsAutoSuccess);
        Manager.CDCore.BroadcastCommand(CDDispatchId.MISSION_SELECT_CHOICE, l_Flee);

        CDDispatch l_Choice = l_Recorder.Last(CDDispatchType.REPORT, CDDispatchId.MISSION_SELECT_CHOICE);
        // In the choice report, parameter 1 is the success flag and parameter 2 is the chosen
        // index.
        Assert.True((bool)l_Choice.m_Params[1]);
        Assert.Equal(l_Flee, (int)l_Choice.m_Params[2]);
        Assert.Same(l_Mission, l_Recorder.Last(CDDispatchType.REPORT, CDDispatchId.MISSION_END).m_Params[0]);
        Assert.True(l_Mission.MissionData.Completed);
        TemplateItemLot l_Loot = l_Situation.Choices[l_Flee].Loot;
        Assert.NotNull(l_Loot);
        // The loot is matched by template id across all ITEM_ADD dispatches, so it passes even
        // when other items were added after the loot.
        Assert.True(l_Recorder.Dispatches.Exists(aX => aX.m_DispatchID == CDDispatchId.ITEM_ADD && ((DispatchAddItemContent)aX.m_Params[0]).m_Item.Id == l_Loot.TemplateId.Id));
        // An ended mission is no longer listed among the active missions.
        Assert.Empty(Manager.Mission.ActiveMissions);
    }

    [Fact]
    public void HireTrainAndEquipAnAgent()
    {
        GameBoot.Recorder l_Recorder = World.Boot();

        // The hire screen's select button: a rolled agent of a known race.
        Race l_Race = Manager.Race.RollNewAgentRace();
        // The agent is built from a random template of a rolled race and given a tier, the way the
        // hire screen rolls a candidate.
        Agent l_Agent = (Agent)Manager.Inventory.Create(l_Race.Template.GetRandomAgentTemplate());
        l_Agent.RollAgentTier(ERollRarityMethod.Normal);
        Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_ADD, new DispatchAddItemContent(l_Agent, EventReasons.ItemBought, "SelectAgentHire Screen", "Buying new agent"));
        Assert.Same(l_Agent, Manager.Inventory.TryGetItemByUniqueId(l_Agent.UniqueId));

        // The skill screen's increase button, then the training time.
        string l_Skill = new[] { "SKILL_Combat", "SKILL_Diplomacy", "SKILL_Botany", "SKILL_Science" }.First(aX => !l_Agent.HasSkill(aX));
        // Picks the first of the four skills the agent lacks and gives it at level 1. First throws
        // if the agent already has all four.
        l_Agent.AddSkill(new DSkill(TemplateConfig.GetSkill(l_Skill)) { Level = 1 });
        // The training duration is the configured training time for reaching level 2.
        TTimedAction l_Time = new TTimedAction(0, 0, 0, TemplateConfig.AgencyConfig.TrainingSkillTime.GetValueInt(2), 0, false, true);
        Manager.CDCore.BroadcastCommand(CDDispatchId.TIMED_ACTION_ADD, new TrainingAction(l_Time, l_Agent, l_Skill));
        Assert.Same(l_Agent, l_Agent.TrainingAction.Agent);
        World.Pass((float)l_Time.TimeSpanCompletion.TotalSeconds + 1);
        // Finishing the training raises the skill from 1 to 2 and clears the agent's
        // TrainingAction.
        Assert.Equal(2, l_Agent.GetSkill(l_Skill).Level);
        Assert.Null(l_Agent.TrainingAction);

        // The skill screen's delete button.
        Manager.CDCore.BroadcastCommand(CDDispatchId.AGENT_REMOVE_SKILL, l_Agent, l_Skill);
        Assert.False(l_Agent.HasSkill(l_Skill));

        // The equip screen's slot.
        World.Give("EQUIPMENT_Gear006", 1);
        BaseContainerEquipable l_Gear = (BaseContainerEquipable)Manager.Inventory.TryGetItem("EQUIPMENT_Gear006");
        float l_Power = l_Agent.GetTotalStat(ECharacteristic.Power).Total;
        // Equips the gear into slot 0, the same slot the unequip below empties.
        Manager.CDCore.BroadcastCommand(CDDispatchId.EQUIP_ITEM, l_Agent, l_Gear, 0);
        Assert.Same(l_Agent, l_Gear.EquippedOnItem);
        // This gear adds exactly 5 to the agent's total Power.
        Assert.Equal(l_Power + 5, l_Agent.GetTotalStat(ECharacteristic.Power).Total);
        Manager.CDCore.BroadcastCommand(CDDispatchId.UNEQUIP_ITEM, l_Agent, 0);
        Assert.Null(l_Gear.EquippedOnItem);
        Assert.Null(l_Agent.EquippedItemArray[0].Item);
    }

    [Fact]
    public void BuildClaimAndCancelAShuttle()
    {
        GameBoot.Recorder l_Recorder = World.Boot();
        // The shuttle count before building is the baseline for the later counts.
        int l_Shuttles = Manager.Inventory.TryGetItems(EItemCategory.Shuttle).Count;
        TProduction l_Template = TemplateConfig.GetProduction("PRODUCTION_Hangar_Shuttle000");

        // The shuttle builder's build button.
        ShipBuildAction l_Build = new ShipBuildAction(new TProduction(l_Template, l_Template.GetRecipe(), EProductionType.Hangar));
        Manager.CDCore.BroadcastCommand(CDDispatchId.TIMED_ACTION_ADD, l_Build);
        // Waits one second past the production template's completion time.
        World.Pass((float)l_Template.TimeSpanCompletion.TotalSeconds + 1);

        Assert.True(l_Build.IsFinished);
        // The finished build stays registered as a timed action until it is claimed.
        Assert.Same(l_Build, l_Recorder.Last(CDDispatchType.REPORT, CDDispatchId.TIMED_ACTION_COMPLETE).m_Params[0]);
        Assert.Same(l_Build, World.Find<ShipBuildAction>());

        // The hangar's claim button.
        l_Build.Execute(1);
        // The claim step runs Execute and then removes the action, and only that pair produces
        // SHUTTLE_CLAIMED.
        Manager.CDCore.BroadcastCommand(CDDispatchId.TIMED_ACTION_REMOVE, l_Build);
        Shuttle l_New = (Shuttle)l_Recorder.Last(CDDispatchType.REPORT, CDDispatchId.SHUTTLE_CLAIMED).m_Params[0];
        Assert.Equal(l_Shuttles + 1, Manager.Inventory.TryGetItems(EItemCategory.Shuttle).Count);
        Assert.Null(World.Find<ShipBuildAction>());
        // The claimed shuttle starts regenerating energy through its own RegenEnergyAction.
        Assert.Same(l_New, World.Find<RegenEnergyAction>().Shuttle);

        // A build cancelled before its end gives nothing.
        ShipBuildAction l_Cancelled = new ShipBuildAction(new TProduction(l_Template, l_Template.GetRecipe(), EProductionType.Hangar));
        Manager.CDCore.BroadcastCommand(CDDispatchId.TIMED_ACTION_ADD, l_Cancelled);
        // The build is removed before any time passes, so it never reaches its end.
        Manager.CDCore.BroadcastCommand(CDDispatchId.TIMED_ACTION_REMOVE, l_Cancelled);
        World.Pass((float)l_Template.TimeSpanCompletion.TotalSeconds + 1);
        Assert.False(l_Cancelled.IsFinished);
        // The count is still baseline plus one, meaning the cancelled build added no shuttle.
        Assert.Equal(l_Shuttles + 1, Manager.Inventory.TryGetItems(EItemCategory.Shuttle).Count);
    }

    [Fact]
    public void AFailedEpicMissionWaitsInItsSubZoneToBeTriedAgainAfterAReload()
    {
        // Reset returns the data path that is reused further down, so the second boot reads the
        // same save.
        string l_DataPath = GameBoot.Reset();
        using (GameBoot.StartPingServer())
        {
            Assert.True(GameBoot.Boot(out _));
            // Waits up to the given bound for the ping server connection and fails the test if it
            // never comes.
            Assert.True(EngineLoop.RunUntil(() => Manager.PingServerManager.IsConnectedToServer, 600));
            Shuttle l_Shuttle = World.FirstShuttle();
            World.Crew(l_Shuttle, (Agent)Manager.Inventory.TryGetItems(EItemCategory.Agent)[0]);
            World.Fly(l_Shuttle, World.SUBZONE);
            DSubZone l_SubZone = Manager.SpaceMap.GetSubZone(World.SUBZONE);
            // The mission is created straight from a tutorial mission template for the subzone's
            // race, skipping the spawn timer.
            Mission l_Mission = Manager.Mission.CreateMission(l_SubZone, TemplateConfig.GetMission("MISSION_Tutorial_01").GenerateData(World.SUBZONE, l_SubZone.Race));
            Manager.CDCore.BroadcastCommand(CDDispatchId.MISSION_START, l_Mission.MissionData, l_Shuttle);

            // An option without any chance of success is lost.
            DChoice l_Choice = l_Mission.CurrentSituation.Choices.Find(aX => !aX.IsAutoSuccess);
            l_Choice.DangerLevel = EDangerLevel.None;
            Manager.CDCore.BroadcastCommand(CDDispatchId.MISSION_SELECT_CHOICE, l_Mission.CurrentSituation.Choices.IndexOf(l_Choice));
            Assert.False(l_Mission.MissionData.Completed);
            // The failed mission is neither completed nor started, yet it is still registered
            // under its data.
            Assert.False(l_Mission.IsStarted);
            Assert.Same(l_Mission, Manager.Mission.GetMission(l_Mission.MissionData));

            // After a reload, the mission panel's start button: the subzone's shuttle takes it again.
            Manager.CDCore.BroadcastCommand(CDDispatchId.TUTORIAL_SAVE_GAME);
            // Resetting onto the same data path discards the in-memory state but keeps the save
            // written just before.
            GameBoot.Reset(l_DataPath);
            Assert.True(GameBoot.Boot(out _));
            // Single checks that exactly one mission is active after the reload and returns it.
            DMission l_Data = Assert.Single(Manager.Mission.ActiveMissions).MissionData;
            // The shuttle is found through the reloaded subzone, so this also checks that the
            // shuttle stays assigned to the subzone across the save.
            Manager.CDCore.BroadcastCommand(CDDispatchId.MISSION_START, l_Data, Manager.SpaceMap.GetSubZone(l_Data.SubZoneId).Shuttle);
            Assert.True(Manager.Mission.GetMission(l_Data).IsStarted);
        }
    }

    /// <summary>
    /// A concrete row for the skill layout, as the scene's prefab has (LayoutGroup is abstract).
    /// </summary>
    private sealed class Row : LayoutGroup { }

    [Fact]
    public void AnAcquireRollEndsWithANewSkill()
    {
        World.Boot();
        Agent l_Agent = (Agent)Manager.Inventory.TryGetItems(EItemCategory.Agent)[0];
        int l_Skills = l_Agent.NumberOfSkill;
        AgentSkillsScreen l_Screen = Ui.Screen<AgentSkillsScreen>(EScreen.AgentSkills);
        // Sets a roll time of 1 second, which the five 0.3 second passes below outlast.
        World.Link(l_Screen, "m_RollTime", 1f);
        // The scene's skill row.
        World.Link(l_Screen.GetComponentInChildren<AgentSkillsLayoutGroup>(true), "m_SingleRowLayout", new GameObject("Row").AddComponent<Row>());
        // Opens the skill screen with the agent and 0 as its parameters.
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.AgentSkills, new object[] { l_Agent, 0 });

        // The acquire button: the race skills light up one a frame until the roll time is over.
        l_Screen.OnAquireButtonClicked();
        // Five passes of 0.3 seconds make 1.5 seconds, beyond the 1 second roll. They run on a
        // pool thread with a 10 second wait, so a hang fails the test instead of blocking it.
        Assert.True(Task.Run(() => { for (int i = 0; i < 5; i++) { World.Pass(0.3f); } }).Wait(10000));

        // The roll ends by adding exactly one skill to the agent.
        Assert.Equal(l_Skills + 1, l_Agent.NumberOfSkill);
    }

    [Fact]
    public void UnequippingTheFirstCrewAgentMovesTheSecondUp()
    {
        World.Boot();
        Shuttle l_Shuttle = World.FirstShuttle();
        Agent l_First = (Agent)Manager.Inventory.TryGetItems(EItemCategory.Agent)[0];
        Race l_Race = Manager.Race.RollNewAgentRace();
        Agent l_Second = (Agent)Manager.Inventory.Create(l_Race.Template.GetRandomAgentTemplate());
        l_Second.RollAgentTier(ERollRarityMethod.Normal);
        // The second agent joins the inventory through ITEM_ADD, just as a bought agent does.
        Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_ADD, new DispatchAddItemContent(l_Second, EventReasons.ItemBought, "Test", "Test"));
        World.Crew(l_Shuttle, l_First);
        World.Crew(l_Shuttle, l_Second);
        // Records the crew slot of the first agent, which the second agent must take over.
        int l_FirstSlot = System.Array.FindIndex(l_Shuttle.EquippedItemArray, aX => aX.Item == l_First);

        AssignCrewScreen l_Screen = Ui.Screen<AssignCrewScreen>(EScreen.AssignCrew);
        // The screen's links to its carousel and card, as the scene sets them.
        CarouselAgentCrew l_Carousel = l_Screen.GetComponentInChildren<CarouselAgentCrew>(true);
        World.Link(l_Screen.GetComponentInChildren<AgentCrewCarouselSorter>(true), "m_Carousel", l_Carousel);
        World.Link(l_Carousel, "m_ElementPrefab", l_Screen.GetComponentInChildren<PanelAgentCrew>(true));
        // Includes inactive buttons, so every button under the screen gets an Image as its target
        // graphic.
        foreach (Button l_Button in l_Screen.GetComponentsInChildren<Button>(true))
        {
            l_Button.targetGraphic = l_Button.gameObject.AddComponent<Image>();
        }
        // The space map's assign button on the sub-zone.
        SubZone l_SubZone = Ui.Build<SubZone>();
        // A SubZone view is filled with the test subzone's data and passed as the screen's
        // parameter.
        l_SubZone.SetData(Manager.SpaceMap.GetSubZone(World.SUBZONE));
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.AssignCrew, l_SubZone);

        // The first crew card, then the equipped card's unequip button.
        l_Screen.GetComponentInChildren<AssignCrewShuttleCrewDisplayer>(true).OnCrewAgentSelected.Invoke(new PanelAgentCrewData(l_First));
        // The equipped card is found under the child named m_EquippedAgentContainer. Its own Data
        // is what gets passed to its unequip event.
        PanelAgentCrew l_Equipped = l_Screen.transform.Find("m_EquippedAgentContainer").GetComponentInChildren<PanelAgentCrew>(true);
        l_Equipped.OnUnequipAgent.Invoke(l_Equipped.Data);

        Assert.Null(l_First.EquippedOnItem);
        // After the first agent is unequipped, the second agent sits in the slot the first one
        // had.
        Assert.Same(l_Second, l_Shuttle.EquippedItemArray[l_FirstSlot].Item);
    }
}
