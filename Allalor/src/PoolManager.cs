using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps reusable objects by PoolObjectId: GetFromPool hands out an inactive instance (or makes one
/// from the prefab of that pool) and ReturnToPool takes it back, deactivated, for the next caller.
/// The IPoolable components of the object are told on each move.
/// </summary>
public class PoolManager : AbstractManager
{
    [Serializable]
    public class PoolSettings
    {
        public PoolObjectId m_Id;
        public PoolObject m_Prefab;
    }

    /// <summary>
    /// Builds the pooled UI parts that are not handed out by id.
    /// </summary>
    public class PoolFactory
    {
        private readonly PoolManager m_Owner;

        public PoolFactory(PoolManager aOwner)
        {
            m_Owner = aOwner;
        }

        public ShuttleHpPanel CreateShuttleHpPanel()
        {
            if (m_Owner.m_ShuttleHpPanelPrefab == null)
            {
                Debug.LogError("PoolManager :: CreateShuttleHpPanel :: no ShuttleHpPanel prefab in the pool settings");
                return null;
            }
            return Instantiate(m_Owner.m_ShuttleHpPanelPrefab);
        }
    }

    [SerializeField]
    private List<PoolSettings> m_Pools = new List<PoolSettings>();

    [SerializeField]
    private ShuttleHpPanel m_ShuttleHpPanelPrefab;

    private readonly Dictionary<PoolObjectId, Stack<PoolObject>> m_Available = new Dictionary<PoolObjectId, Stack<PoolObject>>();
    private PoolFactory m_Factory;

    public PoolFactory Factory
    {
        get
        {
            if (m_Factory == null)
            {
                m_Factory = new PoolFactory(this);
            }
            return m_Factory;
        }
    }

    public override void Register()
    {
        Manager.Pool = this;
        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, gameObject.name);
    }

    public override IEnumerator Init()
    {
        yield return base.Init();

        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, "PoolManager");
    }

    /// <summary>
    /// A world-space object leaves the pool's container for the scene root; any other stays under
    /// it until the caller parents it. It comes out active unless asked otherwise. Null when the
    /// pool has no prefab.
    /// </summary>
    public PoolObject GetFromPool(PoolObjectId aId, bool worldSpaceObject = false, bool activate = true)
    {
        PoolObject l_Object = null;
        Stack<PoolObject> l_Available;
        if (m_Available.TryGetValue(aId, out l_Available))
        {
            while (l_Object == null && l_Available.Count > 0)
            {
                l_Object = l_Available.Pop();
            }
        }

        if (l_Object == null)
        {
            PoolSettings l_Settings = m_Pools.Find(aPool => aPool.m_Id == aId);
            if (l_Settings == null || l_Settings.m_Prefab == null)
            {
                Debug.LogError("PoolManager :: GetFromPool :: no prefab for the pool " + aId);
                return null;
            }
            l_Object = Instantiate(l_Settings.m_Prefab, transform, false);
            l_Object.gameObject.SetActive(false);
            l_Object.Id = aId;
        }

        if (worldSpaceObject)
        {
            l_Object.transform.SetParent(null, true);
        }
        foreach (IPoolable l_Poolable in l_Object.GetComponentsInChildren<IPoolable>(true))
        {
            l_Poolable.OnExitPool();
        }
        if (activate)
        {
            l_Object.gameObject.SetActive(true);
        }
        return l_Object;
    }

    public void ReturnToPool(PoolObject aObject)
    {
        if (aObject == null)
        {
            return;
        }

        foreach (IPoolable l_Poolable in aObject.GetComponentsInChildren<IPoolable>(true))
        {
            l_Poolable.OnEnterPool();
        }
        aObject.gameObject.SetActive(false);
        aObject.transform.SetParent(transform, false);

        Stack<PoolObject> l_Available;
        if (!m_Available.TryGetValue(aObject.Id, out l_Available))
        {
            l_Available = new Stack<PoolObject>();
            m_Available.Add(aObject.Id, l_Available);
        }
        if (!l_Available.Contains(aObject))
        {
            l_Available.Push(aObject);
        }
        aObject.NotifyReturnedToPool();
    }
}
