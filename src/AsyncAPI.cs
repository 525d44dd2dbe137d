using UnityEngine;
using System.Collections;

/// <summary>
/// Base of the requests that an APIManager runs one after another. Process is the work, run as a
/// coroutine on the manager. When it ends, whether it ran to the end, was cancelled or threw, the
/// API counts as done, Finish runs, and then the callback is called with the API.
/// </summary>
[System.Serializable]
public abstract class AsyncAPI<T_MANAGER> where T_MANAGER : APIManager<T_MANAGER> {
    private string mName;
    private ST_Event<AsyncAPI<T_MANAGER>> mCallback;
    private T_MANAGER mManager;
    private bool mIsDone;
    private bool mIsError;
    private bool mIsCancel;

    public AsyncAPI(string iName, ST_Event<AsyncAPI<T_MANAGER>> iCallback) {
        mName = iName;
        mCallback = iCallback;
        mManager = null;
        mIsDone = false;
        mIsError = false;
        mIsCancel = false;
    }

    public bool IsDone() {
        return mIsDone;
    }

    public bool IsError() {
        return mIsError;
    }

    /// <summary>
    /// Cancelled without failing. The processes stop on a failure with SetError(true) and Cancel(),
    /// and such an API counts as failed, not cancelled, so that a caller telling the two apart
    /// (Dialog_Facebook: a cancel closes quietly, a failure is reported) sees the failure.
    /// </summary>
    public bool IsCancel() {
        return mIsCancel && !mIsError;
    }

    /// <summary>
    /// A queued API is skipped; a running one is only marked, and its process goes on as it
    /// decides (SocialAPIs.Update still saves after a failed friend sync). Either way it becomes
    /// done and its callback is called, so callers check IsCancel there.
    /// </summary>
    public void Cancel() {
        mIsCancel = true;
    }

    /// <summary>
    /// Wraps a callback typed for a subclass into the callback this base stores; null stays null.
    /// </summary>
    protected static ST_Event<AsyncAPI<T_MANAGER>> Connect<T_API>(ST_Event<T_API> iCallback) where T_API : AsyncAPI<T_MANAGER> {
        if (iCallback == null) {
            return null;
        }
        return delegate(AsyncAPI<T_MANAGER> iAPI) {
            iCallback((T_API)iAPI);
        };
    }

    protected virtual IEnumerator Process() {
        yield break;
    }

    /// <summary>
    /// Runs once the process has ended and the API is done, just before the callback is called.
    /// Overrides need not call the base.
    /// </summary>
    protected virtual void Finish() {}

    protected void SetError(bool iIs) {
        mIsError = iIs;
    }

    /// <summary>
    /// The manager running this API; before it runs, the live manager singleton.
    /// </summary>
    protected T_MANAGER GetManager() {
        return (mManager != null) ? mManager : ST_Singleton<T_MANAGER>.GetInstance();
    }

    protected T GetManager<T>() where T : class {
        return GetManager() as T;
    }

    protected void Log(string iMessage) {
        ST_Debug.Log(mName + ": " + iMessage);
    }

    protected void Error(string iMessage) {
        Debug.LogError(mName + ": " + iMessage);
    }

    /// <summary>
    /// Called by the manager as one coroutine per API. The process is stepped here rather than
    /// yielded whole, so an exception ends it as an error instead of leaving the API undone and
    /// the manager's queue stuck.
    /// </summary>
    internal IEnumerator Run(T_MANAGER iManager) {
        mManager = iManager;
        if (!mIsCancel) {
            IEnumerator aProcess = Process();
            while (true) {
                bool aIsNext = false;
                try {
                    aIsNext = aProcess.MoveNext();
                } catch (System.Exception aException) {
                    Error("Process():" + aException);
                    SetError(true);
                }
                if (!aIsNext) {
                    break;
                }
                yield return aProcess.Current;
            }
        }
        mIsDone = true;
        try {
            Finish();
            if (mCallback != null) {
                mCallback(this);
            }
        } catch (System.Exception aException) {
            Error("Finish():" + aException);
        }
    }
}
