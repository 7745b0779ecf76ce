using System.Collections;
using UnityEngine;

/// <summary>
/// Plays pooled effects: PlayFX takes the effect of that pool and starts it on a target.
/// </summary>
public class FxManager : AbstractManager
{
    public override void Register()
    {
        Manager.FXManager = this;
        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, gameObject.name);
    }

    public override IEnumerator Init()
    {
        yield return base.Init();

        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, "FxManager");
    }

    /// <summary>
    /// Null when the pool has no effect for aId.
    /// </summary>
    public FXObject PlayFX(PoolObjectId aId, Transform aTarget)
    {
        PoolObject l_PoolObject = Manager.Pool.GetFromPool(aId);
        FXObject l_FX = l_PoolObject != null ? l_PoolObject.GetComponent<FXObject>() : null;
        if (l_FX == null)
        {
            Debug.LogError("FxManager :: PlayFX :: the pool " + aId + " holds no FXObject");
            return null;
        }
        l_FX.Play(aTarget);
        return l_FX;
    }
}
