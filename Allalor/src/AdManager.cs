using System.Collections;

/// <summary>
/// Module slot of Manager.Ad. The game shows no ads: nothing asks this module for one, and no ad
/// network is linked, so it only takes part in the boot.
/// </summary>
public class AdManager : AbstractManager
{
    public override void Register()
    {
        Manager.Ad = this;
        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, gameObject.name);
    }

    public override IEnumerator Init()
    {
        yield return base.Init();

        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, "AdManager");
    }
}
