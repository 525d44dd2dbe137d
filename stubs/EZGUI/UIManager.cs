// Stand-in for EZ GUI's UIManager, the plug-in's input dispatcher. It keeps blockInput only; whoever delivers taps to
// buttons (the framework's ST_UIManager) is to drop them while it is set, as EZ GUI does.
using UnityEngine;

public class UIManager : MonoBehaviour {
    private static UIManager mInstance;
    public bool blockInput;

    /// <summary>
    /// The live manager. EZ GUI finds the one placed in the scene; here, if none is placed, one is made on first use.
    /// </summary>
    public static UIManager instance {
        get {
            if (mInstance == null) {
                mInstance = new GameObject("UIManager").AddComponent<UIManager>();
            }
            return mInstance;
        }
    }

    private void Awake() {
        if (mInstance == null) {
            mInstance = this;
        }
    }

    private void OnDestroy() {
        if (mInstance == this) {
            mInstance = null;
        }
    }
}
