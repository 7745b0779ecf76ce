using System.Collections;

/// <summary>
/// Module slot of Manager.SocialNetwork. The game signs in through AchievementManager and keeps
/// only a Facebook id in its save; nothing asks this module for more, so it only takes part in the
/// boot.
/// </summary>
public class SocialNetworkManager : AbstractManager
{
    public override void Register()
    {
        Manager.SocialNetwork = this;
        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, gameObject.name);
    }

    public override IEnumerator Init()
    {
        yield return base.Init();

        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, "SocialNetworkManager");
    }
}
