/*
 * Keeps spare instances of the Resource prefab inactive, parented under this object and tracked on
 * a stack. Get pops a spare, detaches and activates it, or instantiates a new copy when none are
 * left; Return deactivates the object, reparents it under the pool and pushes it back. Both paths
 * call the object's pool hooks. The stack is built lazily from existing children, so objects
 * already placed under the pool count as spares. Reserve and ReserveAsync pre-fill the pool by
 * taking objects out and then handing them back.
 */
using UnityEngine;

using System.Collections.Generic;

public class ObjectPool : MonoBehaviour
{
	public Transform Resource;
	private Stack<PooledObject> mStack;

	public void Reserve(int iCount)
	{
		PooledObject[] aObjects = new PooledObject[iCount];
		for (int i = 0; i < iCount; ++ i)
		{
			// All objects are taken before any are returned, so existing spares are reused and
			// only the shortfall is instantiated. For example, 3 spares and Reserve(5) gives 3
			// popped and 2 created, and the stack ends with 5.
			aObjects[i] = Get<PooledObject>();
		}

		for (int i = 0; i < iCount; ++ i)
		{
			Return(aObjects[i]);
			aObjects[i] = null;
		}
	}

	public YieldInstruction ReserveAsync(int iCount)
	{
		return StartCoroutine(ReserveProcess(iCount));
	}

	private System.Collections.IEnumerator ReserveProcess(int iCount)
	{
		PooledObject[] aObjects = new PooledObject[iCount];
		for (int aIndex = 0; aIndex < iCount; ++ aIndex)
		{
			aObjects[aIndex] = Get<PooledObject>();
			// One Get per frame spreads the instantiation cost across frames.
			yield return null;
		}

		for (int aIndex = 0; aIndex < iCount; ++ aIndex)
		{
			Return(aObjects[aIndex]);
			aObjects[aIndex] = null;
			yield return null;
		}
	}

	public T_OBJECT Get<T_OBJECT>() where T_OBJECT : PooledObject
	{
		Stack<PooledObject> aStack = GetStack();

		PooledObject aObject = null;
		if (aStack.Count > 0)
		{
			aObject = aStack.Pop();
			aObject.transform.parent = null;
			aObject.gameObject.SetActive(true);
		}
		else
		{
			// The Resource root must carry a PooledObject component for the new copy to be usable.
			aObject = ((GameObject)Instantiate(Resource.gameObject)).GetComponent<PooledObject>();
		}

		aObject.PopFromPool(this);
		return aObject as T_OBJECT;
	}

	public void Return(PooledObject iObject)
	{
		iObject.PushToPool(this);
		iObject.gameObject.SetActive(false);
		iObject.transform.parent = transform;
		GetStack().Push(iObject);
	}

	private void Awake()
	{
		mStack = null;
	}

	private Stack<PooledObject> GetStack()
	{
		if (mStack == null)
		{
			mStack = new Stack<PooledObject>();

			// Children without a PooledObject component are skipped.
			foreach (Transform aChild in transform)
			{
				PooledObject aObject = aChild.GetComponent<PooledObject>();
				if (aObject != null)
				{
					mStack.Push(aObject);
				}
			}
		}

		return mStack;
	}
}
