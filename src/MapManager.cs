using UnityEngine;
using System.Collections;

/// <summary>
/// Loads a scene's map view ("Maps/Map_" plus the ID in three digits) and releases it. The map is
/// created under the scene root, so it belongs to the scene, takes the scene's broadcasts and
/// goes with it; its scene singletons (camera rig, stage select, meteor stream) are reachable as
/// soon as Load has finished. Both run as coroutines on this singleton and return them, so a scene
/// can yield on them.
/// </summary>
public class MapManager : ST_Singleton<MapManager> {
    private const string PATH_FORMAT = "Maps/Map_{0:000}";
    private Transform mMap;

    /// <summary>
    /// Maps used: 1 planet field, 2 meteor stream field, 101 stage select, 102 title and credits.
    /// </summary>
    public static Coroutine Load(int iID) {
        MapManager aInstance = GetInstance();
        if (aInstance == null) {
            return null;
        }
        return aInstance.StartCoroutine(aInstance.LoadProcess(iID));
    }

    public static Coroutine Release() {
        MapManager aInstance = GetInstance();
        if (aInstance == null) {
            return null;
        }
        return aInstance.StartCoroutine(aInstance.ReleaseProcess());
    }

    protected override void Initialize() {
        mMap = null;
    }

    private IEnumerator LoadProcess(int iID) {
        // A map still loaded is released first, so only one map exists at a time.
        if (mMap != null) {
            yield return StartCoroutine(ReleaseProcess());
        }
        string aPath = string.Format(PATH_FORMAT, iID);
        Transform aResource = ST_Singleton<ST_Resources>.GetInstance().Get<Transform>(aPath);
        if (aResource == null) {
            Debug.LogError("MapManager: no map at " + aPath + ".");
            yield break;
        }
        mMap = ST_Singleton<ST_SceneManager>.GetInstance().Instantiate<Transform>(aResource);
        mMap.name = aResource.name;
        aResource = null;
        // One frame lets the map's objects run Start before the scene goes on with them.
        yield return null;
    }

    private IEnumerator ReleaseProcess() {
        // A map that went with its scene root already compares equal to null.
        if (mMap == null) {
            yield break;
        }
        Destroy(mMap.gameObject);
        mMap = null;
        // The destroy takes effect at the end of the frame. Waiting for it lets the singletons of
        // the next map register in place of this map's.
        yield return null;
    }
}
