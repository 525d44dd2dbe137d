using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Singleton that runs the APIs requested of it one after another, in request order, each as a
/// coroutine on this object. An API must not wait on another API of the same manager, since that
/// one only starts after it.
/// </summary>
public abstract class APIManager<T> : ST_Singleton<T> where T : APIManager<T> {
    private Queue<AsyncAPI<T>> mQueue = new Queue<AsyncAPI<T>>();
    private AsyncAPI<T> mCurrent;
    private bool mIsRunning;

    /// <summary>
    /// Queues the API. The queue is worked from the next frame on, so a callback never runs
    /// inside the Request call itself.
    /// </summary>
    public void Request(AsyncAPI<T> iAPI) {
        if (iAPI == null) {
            return;
        }
        mQueue.Enqueue(iAPI);
        if (!mIsRunning) {
            mIsRunning = true;
            StartCoroutine(RunProcess());
        }
    }

    /// <summary>
    /// True while any API is queued or running.
    /// </summary>
    public bool IsRunning() {
        return mIsRunning;
    }

    /// <summary>
    /// The running API as T_API, or null when none runs or it is of another type.
    /// </summary>
    public T_API GetCurrent<T_API>() where T_API : class {
        return mCurrent as T_API;
    }

    protected override void Initialize() {
        mCurrent = null;
        mIsRunning = false;
    }

    private IEnumerator RunProcess() {
        yield return null;
        while (mQueue.Count > 0) {
            mCurrent = mQueue.Dequeue();
            yield return StartCoroutine(mCurrent.Run((T)this));
            mCurrent = null;
        }
        mIsRunning = false;
    }
}
