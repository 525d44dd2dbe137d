// Stand-in for EZ GUI's UIManager, the plug-in's input dispatcher. It keeps blockInput only; whoever delivers taps to
// buttons (the framework's ST_UIManager) is to drop them while it is set, as EZ GUI does.
using UnityEngine;

public class UIManager : MonoBehaviour {
    private static UIManager sInstance;
    public bool blockInput;

    /// <summary>
    /// The live manager. EZ GUI finds the one placed in the scene; here, if none is placed, one is made on first use.
    /// </summary>
    public static UIManager instance {
        get {
            if (sInstance == null) {
                sInstance = new GameObject("UIManager").AddComponent<UIManager>();
            }
            return sInstance;
        }
    }

    private void Awake() {
        if (sInstance == null) {
            sInstance = this;
        }
    }

    private void OnDestroy() {
        if (sInstance == this) {
            sInstance = null;
        }
    }
}
