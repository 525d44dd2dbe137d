using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A scene of the game: the component that ST_SceneManager puts on a fresh scene root. The manager
/// runs SceneInitialize, then Interrupt(BEGIN) and Interrupt(BEGIN_FINISH) once the scene shows; on leaving,
/// Interrupt(PAUSE_BEGIN), Interrupt(INTERRUPT_TERMINAL) and SceneTerminate, then the root and all
/// it holds are destroyed.
/// </summary>
public abstract class ST_Scene : MonoBehaviour {
    /// <summary>
    /// Leaving begins: the next scene has been requested.
    /// </summary>
    public const int PAUSE_BEGIN = 1;
    /// <summary>
    /// Right before SceneTerminate; IsRequestScene tells the next scene.
    /// </summary>
    public const int INTERRUPT_TERMINAL = 2;
    /// <summary>
    /// SceneInitialize has finished and the scene starts.
    /// </summary>
    public const int BEGIN = 5;
    /// <summary>
    /// The scene has come in (the loading screen is gone).
    /// </summary>
    public const int BEGIN_FINISH = 6;
    private Enum mID;

    /// <summary>
    /// The name of the ID the scene was registered under, e.g. "TITLE".
    /// </summary>
    public string GetID() {
        return (mID != null) ? mID.ToString() : string.Empty;
    }

    /// <summary>
    /// Called with PAUSE_BEGIN, INTERRUPT_TERMINAL, BEGIN and BEGIN_FINISH; the result is not used.
    /// </summary>
    public virtual int Interrupt(int iParameter) {
        return 0;
    }

    /// <summary>
    /// Prepares the scene; the scene starts when this routine ends.
    /// </summary>
    protected virtual IEnumerator SceneInitialize() {
        yield break;
    }

    /// <summary>
    /// Cleans up before the scene root is destroyed.
    /// </summary>
    protected virtual IEnumerator SceneTerminate() {
        yield break;
    }

    internal void SetID(Enum iID) {
        mID = iID;
    }

    internal IEnumerator RunInitialize() {
        return SceneInitialize();
    }

    internal IEnumerator RunTerminate() {
        return SceneTerminate();
    }
}
