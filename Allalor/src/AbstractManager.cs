using System.Collections;
using allalor.common.log;
using UnityEngine;

/// <summary>
/// Base of the modules held by Manager. The boot calls Register on every module first (each sets
/// its Manager accessor and reports MANAGER_REGISTER_ENDED), then runs every Init coroutine (each
/// registers its listeners, yields base.Init and reports MANAGER_READY_TO_RUN), then PostInit.
/// </summary>
public abstract class AbstractManager : MonoBehaviour
{
    private bool m_IsInit;

    /// <summary>
    /// Time at which the module's Init started, for modules that measure it.
    /// </summary>
    protected float m_TimeInitialze;

    /// <summary>
    /// True once base.Init has run, or once ForceInit was called.
    /// </summary>
    public bool IsInit
    {
        get { return m_IsInit; }
    }

    /// <summary>
    /// Sets the module's Manager accessor and reports MANAGER_REGISTER_ENDED.
    /// </summary>
    public abstract void Register();

    /// <summary>
    /// Marks the module initialised. Subclasses register their listeners, then yield this.
    /// </summary>
    public virtual IEnumerator Init()
    {
        m_IsInit = true;
        yield break;
    }

    /// <summary>
    /// Called by a Manager getter when the module is used before its Init has completed. It only
    /// marks the module initialised: running Init here would register its listeners twice.
    /// </summary>
    public void ForceInit()
    {
        if (!m_IsInit)
        {
            m_IsInit = true;
            Debug.Log(GetType().Name + " :: ForceInit :: used before its Init completed", LogLevel.Info);
        }
    }

    /// <summary>
    /// Called on every module once all of them are ready.
    /// </summary>
    public virtual void PostInit()
    {
    }
}
