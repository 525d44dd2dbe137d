using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Changes scenes. Each scene is an ST_Scene class registered under an enum ID; RequestScene
/// leaves the current scene and builds the requested one on a fresh scene root, which owns what
/// the scene creates (CreateGameObject, Instantiate) and is destroyed with it. The order is:
/// old Interrupt(PAUSE_BEGIN), Interrupt(INTERRUPT_TERMINAL), SceneTerminate, root destroyed; new
/// root and scene, SceneInitialize, Interrupt(BEGIN), Interrupt(BEGIN_FINISH). The UI manager's
/// loading screen comes in before SceneTerminate and goes away between BEGIN and BEGIN_FINISH.
/// </summary>
public class ST_SceneManager : ST_Singleton<ST_SceneManager> {
    private Dictionary<Enum, Type> mScenes;
    private ST_Scene mScene;
    private GameObject mSceneRoot;
    private Enum mCurrentID;
    private Enum mPreviousID;
    private Enum mRequestID;
    private bool mIsChange;

    protected override void Initialize() {
        mScenes = new Dictionary<Enum, Type>();
    }

    public void RegisterScene<T_SCENE>(Enum iID) where T_SCENE : ST_Scene {
        mScenes[iID] = typeof(T_SCENE);
    }

    /// <summary>
    /// Starts the change to the scene registered under iID. Refused while a change runs, for an
    /// unregistered ID, and for the current scene unless iIsForce (which reloads it).
    /// </summary>
    public void RequestScene<T_ID>(T_ID iID, bool iIsForce = false) where T_ID : Enum {
        Type aType;
        if (!mScenes.TryGetValue(iID, out aType)) {
            Debug.LogError("ST_SceneManager: no scene registered for " + iID + ".");
            return;
        }
        if (mIsChange) {
            Debug.LogWarning("ST_SceneManager: " + iID + " requested while changing scenes; ignored.");
            return;
        }
        if (!iIsForce && mScene != null && iID.Equals(mCurrentID)) {
            return;
        }
        mIsChange = true;
        mRequestID = iID;
        StartCoroutine(ChangeScene(iID, aType));
    }

    /// <summary>
    /// True from RequestScene until the new scene gets Interrupt(BEGIN_FINISH).
    /// </summary>
    public bool IsChangeScene() {
        return mIsChange;
    }

    /// <summary>
    /// Whether iID is the scene that was current before the current (or incoming) one.
    /// </summary>
    public bool IsPreviousScene(Enum iID) {
        return mPreviousID != null && mPreviousID.Equals(iID);
    }

    /// <summary>
    /// Whether iID was requested last: the next scene while the old one terminates, then the
    /// current one.
    /// </summary>
    public bool IsRequestScene(Enum iID) {
        return mRequestID != null && mRequestID.Equals(iID);
    }

    public Transform GetSceneRoot() {
        return (mSceneRoot != null) ? mSceneRoot.transform : null;
    }

    /// <summary>
    /// An empty object under the scene root.
    /// </summary>
    public GameObject CreateGameObject(string iName) {
        GameObject aObject = new GameObject(iName);
        aObject.transform.parent = GetSceneRoot();
        return aObject;
    }

    /// <summary>
    /// A copy of iOriginal under the scene root, at the original's pose.
    /// </summary>
    public T Instantiate<T>(T iOriginal) where T : UnityEngine.Object {
        T aObject = (T)UnityEngine.Object.Instantiate(iOriginal);
        SetParent(aObject);
        return aObject;
    }

    /// <summary>
    /// A copy of iOriginal under the scene root, at the given world pose.
    /// </summary>
    public T Instantiate<T>(T iOriginal, Vector3 iPosition, Quaternion iRotation) where T : UnityEngine.Object {
        T aObject = (T)UnityEngine.Object.Instantiate(iOriginal, iPosition, iRotation);
        SetParent(aObject);
        return aObject;
    }

    /// <summary>
    /// Sends the message to every active object of the scene; objects without the method are
    /// skipped.
    /// </summary>
    public void Broadcast(string iMessage, object iArgument) {
        if (mSceneRoot != null) {
            mSceneRoot.BroadcastMessage(iMessage, iArgument, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void SetParent(UnityEngine.Object iObject) {
        GameObject aObject = iObject as GameObject;
        Transform aTransform = (aObject != null) ? aObject.transform : ((Component)iObject).transform;
        aTransform.parent = GetSceneRoot();
    }

    private IEnumerator ChangeScene(Enum iID, Type iType) {
        if (mScene != null) {
            mScene.Interrupt(ST_Scene.PAUSE_BEGIN);
            mScene.Interrupt(ST_Scene.INTERRUPT_TERMINAL);
        }
        yield return ShowLoading(true);
        if (mScene != null) {
            yield return mScene.RunTerminate();
        }
        if (mSceneRoot != null) {
            Destroy(mSceneRoot);
            // The destroy takes effect at the end of the frame.
            yield return null;
        }
        mScene = null;
        mSceneRoot = null;

        mPreviousID = mCurrentID;
        mCurrentID = iID;
        mSceneRoot = new GameObject(iType.Name);
        mScene = (ST_Scene)mSceneRoot.AddComponent(iType);
        mScene.SetID(iID);
        yield return mScene.RunInitialize();

        mScene.Interrupt(ST_Scene.BEGIN);
        yield return ShowLoading(false);
        mIsChange = false;
        mScene.Interrupt(ST_Scene.BEGIN_FINISH);
    }

    /// <summary>
    /// Brings in the UI manager's loading screen, when there is a UI manager, and waits until it
    /// covers the screen (iIsShow), or takes it away and waits until it has gone.
    /// </summary>
    private IEnumerator ShowLoading(bool iIsShow) {
        ST_UIManager aUIManager = ST_Singleton<ST_UIManager>.GetInstance();
        if (aUIManager != null) {
            yield return aUIManager.ShowLoading(iIsShow);
        }
    }
}
