/*
 * Boots the game. Initialize creates each manager singleton on its own child GameObject,
 * instantiates the configured prefabs under this object and registers the scene classes. The Start
 * coroutine then waits for FacebookManager to report the SDK ready. If SocialManager is connected,
 * it runs a FacebookLogin request to completion, and it finally requests StartScene.
 */
using UnityEngine;
using System.Collections;

public class GameInitializer : ST_GameInitializer {
    public Scene StartScene;
    public GameObject[] Objects;

    public override void Initialize() {
        // Native comes before Game because Game.UpdateAds does nothing while no Native instance is
        // found.
        InitializeSingleton<Native>();
        InitializeSingleton<Game>();
        InitializeSingleton<MapManager>();
        InitializeSingleton<EnergyManager>();
        InitializeSingleton<TutorialManager>();
        InitializeSingleton<RequestManager>();
        foreach (GameObject aPrefab in Objects) {
            ST_Unity.Instantiate(aPrefab, transform);
        }
        // Creates the player and registers it with the save data.
        Player.GetMyself();
        ST_SceneManager aSceneManager = ST_Singleton<ST_SceneManager>.GetInstance();
        aSceneManager.RegisterScene<Scene_Title>(Scene.TITLE);
        aSceneManager.RegisterScene<Scene_Credit>(Scene.CREDIT);
        aSceneManager.RegisterScene<Scene_Stage>(Scene.STAGE);
        aSceneManager.RegisterScene<Scene_Puzzle>(Scene.PUZZLE);
    }

    private IEnumerator Start() {
        FacebookManager aFacebook = ST_Singleton<FacebookManager>.GetInstance();
        while (!aFacebook.Is()) {
            yield return null;
        }
        SocialManager aSocial = ST_Singleton<SocialManager>.GetInstance();
        if (aSocial.IsConnected()) {
            SocialAPIs.FacebookLogin aFacebookLogin = new SocialAPIs.FacebookLogin();
            aSocial.Request(aFacebookLogin);
            while (!aFacebookLogin.IsDone()) {
                yield return null;
            }
        }
        ST_Singleton<ST_SceneManager>.GetInstance().RequestScene<Scene>(StartScene, false);
    }

    private void InitializeSingleton<T_TYPE>() where T_TYPE : ST_Singleton<T_TYPE> {
        // Names the object after the type and parents it here before adding the component.
        new GameObject(typeof(T_TYPE).ToString()){transform = {parent = transform}}.AddComponent<T_TYPE>();
    }
}
