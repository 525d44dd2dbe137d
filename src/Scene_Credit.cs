/*
 * Runs the credit scene. It loads map 102 and creates a "CameraBinder" object, binds the camera to
 * it, and turns the binder about CameraRotationAxis every frame. SceneInitialize readies the
 * credit menu, unloads unused assets and waits for any full-screen ad to close. Interrupt then
 * boots the menu and tutorial at BEGIN. SceneTerminate closes the menu, destroys the binder and
 * releases the map. Title music is left untouched when the scene is entered from, or left for, the
 * Title scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Scene_Credit : ST_Scene {
    private const string MENU_NAME_CREDIT = "Menu_Credit";
    public Vector3 CameraRotationAxis = Vector3.up;
    public float CameraRotationSpeed = 3f;
    private Transform mCameraBinder;
    private float mAngle;
    
    // ----- ST_Sceneの継承メソッド

    protected override IEnumerator SceneInitialize () {
        ST_SceneManager aSceneManager = ST_Singleton<ST_SceneManager>.GetInstance ();
        ST_UIManager aUIManager = ST_Singleton<ST_UIManager>.GetInstance ();
        yield return MapManager.Load ( 102 );
        mCameraBinder = aSceneManager.CreateGameObject ( "CameraBinder" ).transform;
        // The camera is bound with an offset of 10 units back, so turning the binder carries the
        // camera around it.
        ST_Singleton<CameraController>.GetInstance().Bind ( mCameraBinder , Vector3.back * 10f , Quaternion.identity );
        yield return null;
        aUIManager.GetMenu<STEZ_Menu> ( MENU_NAME_CREDIT , true );
        yield return null;
        yield return new WaitForSeconds ( 0.1f );
        yield return Resources.UnloadUnusedAssets ();
        System.GC.Collect ();
        yield return null;
        yield return new WaitForSeconds ( 0.1f );
        if ( !aSceneManager.IsPreviousScene ( Scene.TITLE ) ) {
            ST_SoundManager aSoundManager = ST_Singleton<ST_SoundManager>.GetInstance ();
            // Starts the title track and stops it at once. At BEGIN, Interrupt plays it again
            // under the same condition.
            aSoundManager.PlayBGM < BGM > ( BGM.TITLE );
            aSoundManager.StopBGM ();
            yield return null;
        }
        // Initialisation does not finish while a full-screen ad is showing.
        while ( ST_Singleton<Native>.GetInstance().IsFullScreenAds() ) {
            yield return null;
        }
    }
    
    protected override IEnumerator SceneTerminate () {
        ST_UIManager aUIManager = ST_Singleton<ST_UIManager>.GetInstance ();
        yield return aUIManager.TerminateAndWaitMenu ( MENU_NAME_CREDIT );
        ST_Unity.DestroyGameObject ( ref mCameraBinder );
        yield return MapManager.Release ();
        aUIManager.DestroyUnusedMenus ();
        yield return null;
    }
    
    public override int Interrupt ( int iParameter ) {
        ST_SceneManager aSceneManager = ST_Singleton<ST_SceneManager>.GetInstance ();
        ST_UIManager aUIManager = ST_Singleton<ST_UIManager>.GetInstance ();
        ST_SoundManager aSoundManager = ST_Singleton<ST_SoundManager>.GetInstance ();
        if ( iParameter == ST_Scene.BEGIN ) {
            ST_Singleton<Native>.GetInstance().ScreenTracking ( GetID () );
            ST_Singleton<Products>.GetInstance().SetOpenableDialog ( true );
            if ( !aSceneManager.IsPreviousScene ( Scene.TITLE ) ) {
                aSoundManager.PlayBGM < BGM > ( BGM.TITLE );
            }
            aUIManager.BootMenu ( MENU_NAME_CREDIT );
            ST_Singleton<TutorialManager>.GetInstance().BootTutorial ();
        } else if ( iParameter == ST_Scene.PAUSE_BEGIN ) {
            ST_Singleton<Products>.GetInstance().SetOpenableDialog ( false );
        } else if ( iParameter == ST_Scene.INTERRUPT_TERMINAL && !aSceneManager.IsRequestScene ( Scene.TITLE ) ) {
            aSoundManager.StopBGM ( 1f );
        }
        return base.Interrupt ( iParameter );
    }

    // ----- イベント

    private void Awake () {
        mCameraBinder = null;
        mAngle = 0f;
    }

    private void Update () {
        // Update does nothing until SceneInitialize has created the binder, or once the field is
        // null again.
        if ( mCameraBinder == null ) {
            return;
        }
        // At speed 3 and 60 frames per second, the angle grows by 0.05 degrees a frame, or 3
        // degrees a second.
        mAngle += CameraRotationSpeed * ST_Singleton<ST_Time>.GetInstance ().GetDeltaTime ();
        mCameraBinder.localRotation = Quaternion.AngleAxis ( mAngle , CameraRotationAxis );
    }
}
