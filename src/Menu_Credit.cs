using UnityEngine;

/// <summary>
/// Credits menu: back leaves the credit scene for the title.
/// </summary>
public class Menu_Credit : STEZ_Menu {
    protected override void OnBack() {
        ST_SceneManager aSceneManager = ST_Singleton<ST_SceneManager>.GetInstance();
        if (!aSceneManager.IsChangeScene()) {
            aSceneManager.RequestScene<Scene>(Scene.TITLE, false);
        }
    }
}
