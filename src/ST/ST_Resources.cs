using UnityEngine;

/// <summary>
/// Prefabs by Resources path. Get returns a template to instantiate, not a live object.
/// </summary>
public class ST_Resources : ST_Singleton<ST_Resources> {
    /// <summary>
    /// The prefab at iPath as T: the GameObject, its Transform or its component T; any other asset
    /// type as loaded. Null when the prefab has no such component or nothing can be loaded.
    /// </summary>
    public T Get<T>(string iPath) where T : UnityEngine.Object {
        if (!typeof(Component).IsAssignableFrom(typeof(T))) {
            return Resources.Load(iPath, typeof(T)) as T;
        }
        GameObject aObject = Resources.Load(iPath, typeof(GameObject)) as GameObject;
        if (aObject == null) {
            Debug.LogWarning("ST_Resources: nothing at " + iPath + ".");
            return null;
        }
        T aComponent = aObject.GetComponent(typeof(T)) as T;
        if (aComponent == null) {
            Debug.LogWarning("ST_Resources: " + iPath + " has no " + typeof(T).Name + ".");
        }
        return aComponent;
    }
}
