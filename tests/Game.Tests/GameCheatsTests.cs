/*
 * Checks the cheat list that CheatManager builds from the game's assembly. The first test asserts
 * that the expected categories are present, then finds one cheat per category by category and
 * title and runs it against a game booted through World.Boot. Each effect is asserted on the
 * managers or on the Recorder's dispatches. The second test parses text the way the cheat keyboard
 * does and hands the parsed value to a cheat. Find and Run are shared by both tests, and Run turns
 * a false RunCheat result into a failed assertion.
 */
using System.Collections.Generic;
using System.Linq;
using Allalor.Igloo.CheatManager;
using Allalor.Igloo.StatsConsole;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's [Cheat] entries collected by the CheatManager, one of each
/// category run against the booted game, and a cheat taking a typed argument.
/// </summary>
public class GameCheatsTests
{
    /// <summary>
    /// Single throws when no cheat, or more than one, has this category and title, so a renamed or
    /// duplicated cheat fails the test here instead of running the wrong method.
    /// </summary>
    private static CheatManager.MethodCheat Find(List<CheatManager.MethodCheat> aCheats, string aCategory, string aTitle)
    {
        return aCheats.Single(c => c.m_Cheat.Category == aCategory && c.m_Cheat.Title == aTitle);
    }

    private static void Run(List<CheatManager.MethodCheat> aCheats, string aCategory, string aTitle, params object[] aArguments)
    {
        // The category/title text is the assertion's message, so a false return from RunCheat
        // names the cheat that did not run.
        Assert.True(CheatManager.RunCheat(Find(aCheats, aCategory, aTitle), aArguments), aCategory + "/" + aTitle);
    }

    [Fact]
    public void TheGamesCheatsAreCollectedAndEachCategoryRuns()
    {
        GameBoot.Recorder l_Recorder = World.Boot();
        // Collected from the assembly that holds Manager, so the list holds the [Cheat] methods
        // defined alongside the managers.
        List<CheatManager.MethodCheat> l_Cheats = CheatManager.CollectCheats(new[] { typeof(Manager).Assembly });
        List<string> l_Categories = CheatManager.GroupByCategory(l_Cheats).ConvertAll(c => c.m_Name);
        // Subset rather than equality: the collected categories must include these twelve and may
        // hold more.
        Assert.Subset(new HashSet<string>(l_Categories), new HashSet<string> { "Space Map", "Save", "Config", "Tutorial", "Achievement", "Alpha", "Agency", "Time", "Production", "Inventory", "DebugRotate", "Igloo" });

        Run(l_Cheats, "Tutorial", "Auto Play On");
        Assert.True(Manager.Tutorial.IsAutoPlaying);
        Run(l_Cheats, "Tutorial", "Auto Play Off");
        Assert.False(Manager.Tutorial.IsAutoPlaying);
        // Switching auto play off is also expected to leave the time scale at 1.
        Assert.Equal(1f, Time.timeScale);

        Run(l_Cheats, "Save", "Auto Save", true);
        Assert.True(SaveManager.SetAutoSave);

        Run(l_Cheats, "Config", "GetConfigAll");

        Run(l_Cheats, "Achievement", "Authenticate User");
        Assert.True(l_Recorder.Has(CDDispatchType.COMMAND, CDDispatchId.ACHIEVEMENT_CONNECT));

        Run(l_Cheats, "Alpha", "Set Alpha Level", 2);
        Assert.Equal(AlphaManager.EAlphaLevel.Alpha02, Manager.AlphaManager.CurrentAlphaLevel);

        int l_Agents = Manager.Inventory.TryGetItems(EItemCategory.Agent).Count;
        Run(l_Cheats, "Agency", "Add one random agent");
        Assert.Equal(l_Agents + 1, Manager.Inventory.TryGetItems(EItemCategory.Agent).Count);

        DBlueprint l_Blueprint = Manager.Inventory.TryGetItem("BLUEPRINT_Gear006").GetData<DBlueprint>();
        // A factory production for the starting blueprint is queued by command, so the Time cheat
        // has one to complete; the short Pass then lets the finished item reach the inventory as
        // one EQUIPMENT_Gear006.
        Manager.CDCore.BroadcastCommand(CDDispatchId.TIMED_ACTION_ADD, new FactoryProductionAction(l_Blueprint.GetProduction()));
        Run(l_Cheats, "Time", "Complete Factory productions");
        World.Pass(0.1f);
        Assert.Equal(1, World.Qty("EQUIPMENT_Gear006"));

        Run(l_Cheats, "Production", "Show All Recipes", true);
        Assert.True(HabitatRaceScreen.ShowAllRecipes);

        Run(l_Cheats, "Space Map", "Unlock All Zones");
        Assert.False(Manager.SpaceMap.GetSubZone("SPACEMAP_Zone001_SubZone01").IsLocked);

        // The last two cheats act on components in the scene, so a DebugRotate and then an
        // IglooStatsConsole are created just before each one runs.
        new GameObject("DebugRotate").AddComponent<DebugRotate>();
        Run(l_Cheats, "DebugRotate", "Has Rotation Delay", true);
        Assert.True(DebugRotate.HasNoRotationDelay);

        IglooStatsConsole l_Console = new GameObject("IglooStatsConsole").AddComponent<IglooStatsConsole>();
        // The visibility is read before the toggle, so the check holds whichever state the console
        // starts in.
        bool l_Visible = l_Console.Visible;
        Run(l_Cheats, "Igloo", "Show / Hide console");
        Assert.NotEqual(l_Visible, l_Console.Visible);

        // Fails if EngineLoop collected any exception during the boot or any of the cheats.
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ACheatTakesItsTypedArgument()
    {
        World.Boot();
        List<CheatManager.MethodCheat> l_Cheats = CheatManager.CollectCheats(new[] { typeof(Manager).Assembly });
        int l_Soft = World.Qty(World.SOFT);

        // As typed on the cheat keyboard: a number for the int parameter, refused when not one.
        Assert.False(CheatManager.TryParseArgument("lots", typeof(int), out _));
        // The text "250" parses to the int 250, which Run passes as the cheat's only argument; the
        // soft currency read beforehand must grow by exactly that.
        Assert.True(CheatManager.TryParseArgument("250", typeof(int), out object l_Amount));
        Run(l_Cheats, "Inventory", "Add Soft Currency", l_Amount);
        Assert.Equal(l_Soft + 250, World.Qty(World.SOFT));

        // A cheat that throws is reported as failed.
        Assert.False(CheatManager.RunCheat(Find(l_Cheats, "Space Map", "Spawn Specific Mission"), new object[] { 7 }));
    }
}
