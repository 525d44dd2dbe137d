/*
 * SceneInitialize instantiates the PuzzleManager prefab from "Objects/PuzzleManager" and waits for
 * its Prepare. Interrupt starts the puzzle at BEGIN_FINISH and resumes it at INTERRUPT_TERMINAL.
 * SceneTerminate waits for the manager's Terminate. Then, when the next scene is not Puzzle again,
 * the tutorial is finished and stage 4 is unlocked, it shows a full-screen ad and waits for it to
 * close.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Scene_Puzzle : ST_Scene {
    protected override IEnumerator SceneInitialize () {
        ST_SceneManager aSceneManager = ST_Singleton<ST_SceneManager>.GetInstance ();
        ST_Resources aResources = ST_Singleton<ST_Resources>.GetInstance ();
        PuzzleManager aManagerResource = aResources.Get < PuzzleManager > ( "Objects/PuzzleManager" );
        yield return null;
        PuzzleManager aManager = aSceneManager.Instantiate ( aManagerResource );
        yield return null;
        // Only the instance is needed from here on; the prefab reference is dropped.
        aManagerResource = null;
        yield return aManager.Prepare ();
    }
    
    protected override IEnumerator SceneTerminate () {
        PuzzleManager aManager = ST_Singleton<PuzzleManager>.GetInstance ();
        // The singleton may be missing, so Terminate is awaited only when one exists.
        if ( aManager != null ) {
            yield return aManager.Terminate ();
        }
        yield return null;
        // No ad is shown when the puzzle scene is being requested again.
        if ( !ST_Singleton<ST_SceneManager>.GetInstance().IsRequestScene ( Scene.PUZZLE ) && ST_Singleton<TutorialManager>.GetInstance().IsFinish ( TutorialPhase.FINISH ) ) {
            Stage aStage = ST_Singleton<Stages>.GetInstance().GetStage ( 4 );
            if ( aStage != null && aStage.IsUnlocked () ) {
                ST_Singleton<Native>.GetInstance().ShowFullScreenAds ();
                while ( ST_Singleton<Native>.GetInstance().IsFullScreenAds () ) { yield return null; }
            }
        }
    }
    
    public override int Interrupt ( int iParameter ) {
        PuzzleManager aManager = ST_Singleton<PuzzleManager>.GetInstance ();
        if ( iParameter == ST_Scene.BEGIN ) {
            ST_Singleton<Native>.GetInstance().ScreenTracking ( GetID () );
            if ( ST_Singleton<Game>.GetInstance().IsRecording () ) {
                // Starts an Everyplay recording when the Game singleton reports recording is on.
                Everyplay.StartRecording ();
            }
        } else if ( iParameter == ST_Scene.BEGIN_FINISH ) {
            aManager.Begin ();
        } else if ( iParameter == ST_Scene.INTERRUPT_TERMINAL ) {
            ST_Singleton<ST_SoundManager>.GetInstance().StopBGM ( 1f );
            // aManager is fetched unchecked; a missing PuzzleManager throws here.
            aManager.Resume ();
        }
        return base.Interrupt ( iParameter );
    }
}
