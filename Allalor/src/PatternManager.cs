using System.Collections;

/// <summary>
/// Module slot of Manager.Pattern. No code of the game asks it for anything: it only takes part in
/// the boot.
/// </summary>
public class PatternManager : AbstractManager
{
    public override void Register()
    {
        Manager.Pattern = this;
        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, gameObject.name);
    }

    public override IEnumerator Init()
    {
        yield return base.Init();

        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, "PatternManager");
    }
}
