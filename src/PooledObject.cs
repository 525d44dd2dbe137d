/*
 * Empty virtual hooks that ObjectPool calls on each Get (PopFromPool) and each Return
 * (PushToPool).
 */
using UnityEngine;

public class PooledObject : MonoBehaviour
{
	public virtual void PopFromPool(ObjectPool iPool)
	{
	}

	public virtual void PushToPool(ObjectPool iPool)
	{
	}
}
