using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools of prefab copies by Resources path, registered in groups. The copies live under this
/// manager, one holder object per group, so they last the whole run. The UI manager takes
/// pooled copies by path with Take and gives them back with Return.
/// </summary>
public class ST_ResourcePoolManager : ST_Singleton<ST_ResourcePoolManager> {
    private Dictionary<string, ST_ResourcePool> mPools;
    private Dictionary<string, Transform> mGroups;

    /// <summary>
    /// The pool of the prefab at iPath, made on first registration; a path registered again
    /// keeps its pool.
    /// </summary>
    public ST_ResourcePool RegisterResource(string iGroup, string iPath) {
        ST_ResourcePool aPool;
        if (mPools.TryGetValue(iPath, out aPool)) {
            return aPool;
        }
        GameObject aResource = ST_Singleton<ST_Resources>.GetInstance().Get<GameObject>(iPath);
        aPool = new ST_ResourcePool(aResource, GetGroup(iGroup));
        mPools.Add(iPath, aPool);
        return aPool;
    }

    /// <summary>
    /// An active copy from the pool of iPath under iParent; null when the path has no pool.
    /// </summary>
    public Transform Take(string iPath, Transform iParent) {
        ST_ResourcePool aPool;
        return mPools.TryGetValue(iPath, out aPool) ? aPool.Take(iParent) : null;
    }

    /// <summary>
    /// Puts a pooled copy back; false when it did not come from a pool (the caller destroys it).
    /// </summary>
    public bool Return(Transform iObject) {
        if (iObject == null) {
            return false;
        }
        foreach (ST_ResourcePool aPool in mPools.Values) {
            if (aPool.Return(iObject)) {
                return true;
            }
        }
        return false;
    }

    protected override void Initialize() {
        mPools = new Dictionary<string, ST_ResourcePool>();
        mGroups = new Dictionary<string, Transform>();
    }

    private Transform GetGroup(string iGroup) {
        Transform aHolder;
        if (!mGroups.TryGetValue(iGroup, out aHolder) || aHolder == null) {
            aHolder = new GameObject(iGroup).transform;
            aHolder.parent = transform;
            mGroups[iGroup] = aHolder;
        }
        return aHolder;
    }
}
