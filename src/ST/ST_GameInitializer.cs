using UnityEngine;

/// <summary>
/// Boot object: creates the framework singletons under itself, so they live as long as it does,
/// then calls Initialize. It requests no scene; the game does.
/// </summary>
public abstract class ST_GameInitializer : MonoBehaviour {
    private void Awake() {
        CreateSingleton<ST_Core>();
        CreateSingleton<ST_Time>();
        CreateSingleton<ST_GameData>();
        CreateSingleton<ST_Localize>();
        CreateSingleton<ST_GameStrings>();
        CreateSingleton<ST_DebugManager>();
        CreateSingleton<ST_Resources>();
        CreateSingleton<ST_ResourcePoolManager>();
        CreateSingleton<ST_UIManager>();
        CreateSingleton<ST_InputManager>();
        CreateSingleton<ST_SoundManager>();
        CreateSingleton<ST_PurchaseManager>();
        CreateSingleton<ST_GameCenter>();
        CreateSingleton<ST_SceneManager>();
        Initialize();
    }

    public abstract void Initialize();

    private void CreateSingleton<T>() where T : ST_Singleton<T> {
        GameObject aObject = new GameObject(typeof(T).Name);
        aObject.transform.parent = transform;
        aObject.AddComponent<T>();
    }
}
