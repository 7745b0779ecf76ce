/// <summary>
/// Makes sure the configured race is discovered (RACE_DISCOVER) and, when asked, that its
/// reputation has reached level 1 (the reputation it needs, then the level-up claim). Then it
/// finishes. A race already in that state is left alone.
/// </summary>
public class TutorialEnsureRaceDiscovery : TutorialStep<DTutorialEnsureRaceDiscovery>
{
    #region CONSTRUCTORS
    public TutorialEnsureRaceDiscovery(DTutorialEnsureRaceDiscovery aData) : base(aData)
    {
    }
    #endregion

    #region METHODS
    public override void Execute()
    {
        base.Execute();

        string raceId = Data.Race.Id;

        if (!Manager.Race.IsRaceDiscovered(raceId))
        {
            Manager.CDCore.BroadcastCommand(CDDispatchId.RACE_DISCOVER, raceId);
        }

        Race race = Manager.Race.GetRace(raceId);
        if (Data.MinLevel1Reputation && race != null && race.Data.Level < 1)
        {
            Manager.CDCore.BroadcastCommand(CDDispatchId.RACE_REPUTATION_CHANGE, raceId, race.ExperienceNeededToNextLevel);
            Manager.CDCore.BroadcastCommand(CDDispatchId.RACE_REPUTATION_LEVEL_UP, raceId);
        }

        NotifyCurrentStepFinished();
    }
    #endregion
}
