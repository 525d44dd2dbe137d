using UnityEngine;

/// <summary>
/// One live instance per type. Awake registers the first instance and calls Initialize; a second
/// instance does not replace it. GetInstance returns null while none is alive.
/// </summary>
public abstract class ST_Singleton<T> : MonoBehaviour where T : ST_Singleton<T> {
    private static T sInstance;

    public static T Instance {
        get { return GetInstance(); }
    }

    public static T GetInstance() {
        // Unity's null check: a destroyed instance counts as absent.
        return (sInstance != null) ? sInstance : null;
    }

    private void Awake() {
        if (sInstance != null) {
            return;
        }
        sInstance = (T)this;
        LoadDefinition();
        Initialize();
    }

    /// <summary>
    /// Runs before Initialize, for singletons whose fields come from data.
    /// </summary>
    protected virtual void LoadDefinition() {}

    protected virtual void Initialize() {}
}
