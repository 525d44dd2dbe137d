using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Copies of one prefab made ahead of time. Idle copies wait inactive under the pool's holder;
/// Take hands one out active (making a new one when none waits) and Return takes it back.
/// </summary>
public class ST_ResourcePool {
    private GameObject mResource;
    private Transform mHolder;
    private Stack<GameObject> mIdle;
    private HashSet<GameObject> mTaken;

    internal ST_ResourcePool(GameObject iResource, Transform iHolder) {
        mResource = iResource;
        mHolder = iHolder;
        mIdle = new Stack<GameObject>();
        mTaken = new HashSet<GameObject>();
    }

    /// <summary>
    /// Makes copies until at least iCount wait idle.
    /// </summary>
    public void Reserve(int iCount) {
        DropDestroyed();
        while (mResource != null && mIdle.Count < iCount) {
            GameObject aObject = Create();
            aObject.SetActive(false);
            mIdle.Push(aObject);
        }
    }

    /// <summary>
    /// An active copy under iParent, or null when the prefab could not be loaded.
    /// </summary>
    internal Transform Take(Transform iParent) {
        if (mResource == null) {
            return null;
        }
        GameObject aObject = null;
        while (mIdle.Count > 0 && aObject == null) {
            aObject = mIdle.Pop();
        }
        if (aObject == null) {
            aObject = Create();
        }
        mTaken.Add(aObject);
        Transform aTransform = aObject.transform;
        aTransform.parent = iParent;
        aTransform.localPosition = mResource.transform.localPosition;
        aTransform.localRotation = mResource.transform.localRotation;
        aTransform.localScale = mResource.transform.localScale;
        aObject.SetActive(true);
        return aTransform;
    }

    /// <summary>
    /// Takes back a copy that this pool handed out; false for any other object.
    /// </summary>
    internal bool Return(Transform iObject) {
        GameObject aObject = iObject.gameObject;
        if (!mTaken.Remove(aObject)) {
            return false;
        }
        aObject.SetActive(false);
        iObject.parent = mHolder;
        mIdle.Push(aObject);
        return true;
    }

    private GameObject Create() {
        GameObject aObject = (GameObject)Object.Instantiate(mResource);
        aObject.name = mResource.name;
        aObject.transform.parent = mHolder;
        return aObject;
    }

    /// <summary>
    /// Copies that their users destroyed are forgotten.
    /// </summary>
    private void DropDestroyed() {
        mTaken.RemoveWhere(iObject => iObject == null);
        if (mIdle.Count == 0) {
            return;
        }
        List<GameObject> aIdle = new List<GameObject>(mIdle);
        aIdle.RemoveAll(iObject => iObject == null);
        aIdle.Reverse();
        mIdle = new Stack<GameObject>(aIdle);
    }
}
