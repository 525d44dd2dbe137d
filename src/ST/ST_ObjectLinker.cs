using UnityEngine;

/// <summary>
/// Puts a copy of Object under itself: on Create, or on its first frame when nothing was created
/// by then. Callers may change Object between creates, or clear it so nothing more is made.
/// </summary>
public class ST_ObjectLinker : MonoBehaviour {
    public Transform Object;
    private bool mIsCreated;

    /// <summary>
    /// A copy of Object under this object, at Object's local pose and named like it; null when
    /// Object is not set.
    /// </summary>
    public Transform Create() {
        if (Object == null) {
            return null;
        }
        Transform aObject = ST_Unity.Instantiate(Object, transform);
        aObject.name = Object.name;
        mIsCreated = true;
        return aObject;
    }

    private void Start() {
        if (!mIsCreated) {
            Create();
        }
    }
}
