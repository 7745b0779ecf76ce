using UnityEngine;

/// <summary>
/// The pooled 3D tile a grid node shows for its type (habitat, waste...). NodeView sets it up with
/// the node's data, refreshes it, tells it when a construction ends and returns it to its pool.
/// </summary>
public class BaseHexagoneTile : MonoBehaviour
{
    public BaseNodeData Data { get; private set; }

    public virtual void Setup(BaseNodeData aData)
    {
        Data = aData;
        Refresh();
    }

    public virtual void Refresh()
    {
    }

    /// <summary>
    /// The construction on the node has ended.
    /// </summary>
    public virtual void OnBuilt()
    {
    }

    public void ReturnToPool()
    {
        Data = null;
        PoolObject poolObject = GetComponent<PoolObject>();
        if (poolObject != null)
        {
            poolObject.ReturnToPool();
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
