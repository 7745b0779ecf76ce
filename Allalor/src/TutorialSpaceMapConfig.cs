/// <summary>
/// Broadcasts the mission marker visibility and discovery toggles from its data, in that order, and
/// finishes immediately without waiting for any report.
/// </summary>
public class TutorialSpaceMapConfig : TutorialStep<DTutorialSpaceMapConfig>
{
    #region CONSTRUCTORS

    public TutorialSpaceMapConfig(DTutorialSpaceMapConfig aTemplate) : base(aTemplate)
    {
    }

    #endregion

    #region METHODS

    public override void Execute()
    {
        base.Execute();
        Manager.CDCore.BroadcastCommand(CDDispatchId.SPACEMAP_MISSION_MARKERS_DISPLAY, Data.MissionMarkersDisplayed);
        Manager.CDCore.BroadcastCommand(CDDispatchId.SPACEMAP_ENABLE_DISCOVERY, Data.DiscoveryEnabled);
        NotifyCurrentStepFinished();
    }
    #endregion
}
