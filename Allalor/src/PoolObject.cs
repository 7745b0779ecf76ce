using System;
using UnityEngine;

/// <summary>
/// Marks an object PoolManager handed out: ReturnToPool gives it back for reuse instead of
/// destroying it, and OnReturnToPool tells whoever holds it.
/// </summary>
public class PoolObject : MonoBehaviour
{
    /// <summary>
    /// The pool the object belongs to, set by PoolManager when it creates it.
    /// </summary>
    public PoolObjectId Id { get; set; }

    public event Action<PoolObject> OnReturnToPool;

    public void ReturnToPool()
    {
        Manager.Pool.ReturnToPool(this);
    }

    /// <summary>
    /// Called by PoolManager once the object is back in its pool.
    /// </summary>
    public void NotifyReturnedToPool()
    {
        if (OnReturnToPool != null)
        {
            OnReturnToPool(this);
        }
    }
}
