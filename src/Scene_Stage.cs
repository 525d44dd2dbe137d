/*
 * Runs the stage-select scene. SceneInitialize starts a social update and a friend fetch while map
 * 101 loads, then gives StageSelectController the friends, or null on cancel or error. It then
 * picks the opening flow: the completion production, the daily bonus menu, or the first stage
 * message. Three flags record which dialog is pending. Interrupt, CompleteProduction and
 * OnDismissFinish use them to boot the Universe menu only after that dialog has closed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FacebookAPIs;

public class Scene_Stage : ST_Scene {
    private const string MENU_NAME_UNIVERSE = "Menu_Universe";
    private const string MENU_NAME_STAGE = "Menu_Stage";
    private const string MENU_NAME_READY = "Menu_Ready";
    private bool mIsCompleteProduction;
    private bool mIsDailyBonus;
    private bool mIsFirstMessage;

    // ----- ST_Sceneの継承メソッド

    protected override IEnumerator SceneInitialize () {
        SocialManager aSocial = ST_Singleton<SocialManager>.GetInstance ();
        SocialAPIs.Update aUpdate = new SocialAPIs.Update ();
        aSocial.Request ( aUpdate );
        SocialAPIs.GetFriends aGetFriends = new SocialAPIs.GetFriends ();
        aSocial.Request ( aGetFriends );
        MessageManager aMessageManager = ST_Singleton<MessageManager>.GetInstance ();
        if ( aMessageManager != null ) {
            aMessageManager.UpdateMessages ();
        }
        yield return MapManager.Load ( 101 );
        StageSelectController aController = ST_Singleton<StageSelectController>.GetInstance ();
        while ( !aGetFriends.IsDone () ) {
            yield return null;
        }
        // A cancelled or failed fetch passes null, so stage select is set up without friends.
        aController.SetUp ( ( !aGetFriends.IsCancel () && !aGetFriends.IsError () ) ? aGetFriends.GetUsers () : null );
        yield return null;
        ST_UIManager aUIManager = ST_Singleton<ST_UIManager>.GetInstance ();
        aUIManager.GetMenu<STEZ_Menu> ( MENU_NAME_UNIVERSE , true );
        yield return null;
        yield return new WaitForSeconds ( 0.1f );
        yield return Resources.UnloadUnusedAssets ();
        System.GC.Collect ();
        yield return null;
        yield return new WaitForSeconds ( 0.1f );
        ST_SoundManager aSoundManager = ST_Singleton<ST_SoundManager>.GetInstance();
        aSoundManager.PlayBGM < BGM > ( BGM.STAGE );
        // Starts and stops the stage track here. At BEGIN it is played again unless the scene is
        // entered from Credit.
        aSoundManager.StopBGM ();
        yield return null;
        mIsCompleteProduction = false;
        mIsDailyBonus = false;
        mIsFirstMessage = false;
        // Until the tutorial is finished all three flags stay false, so BEGIN goes straight to the
        // first message or the menu.
        if ( ST_Singleton<TutorialManager>.GetInstance().IsFinish ( TutorialPhase.FINISH ) ) {
            Game aGame = ST_Singleton<Game>.GetInstance ();
            // The production is due when the game is cleared but its production has not yet been
            // shown.
            mIsCompleteProduction = ( aGame.IsClear () && !aGame.IsClearProduction () );
            // The daily bonus is offered here only when no production is due and IsFinishDirect
            // holds for STAGE_FIRST. Its result tells whether the bonus menu was opened.
            if ( !mIsCompleteProduction && ST_Singleton<TutorialManager>.GetInstance().IsFinishDirect ( TutorialPhase.STAGE_FIRST ) ) {
                mIsDailyBonus = ST_Singleton<DailyBonuses>.GetInstance().BootDailyBonusMenu ( gameObject );
                yield return null;
            }
        }

        while ( ST_Singleton<Native>.GetInstance().IsFullScreenAds() ) {
            yield return null;
        }

        // Initialisation also waits for the social update started at the top.
        while ( !aUpdate.IsDone () ) {
            yield return null;
        }
    }
    
    protected override IEnumerator SceneTerminate () {
        ST_UIManager aUIManager = ST_Singleton<ST_UIManager>.GetInstance ();
        // Each menu is closed in turn, waiting for each before the next.
        yield return aUIManager.TerminateAndWaitMenu ( MENU_NAME_READY );
        yield return aUIManager.TerminateAndWaitMenu ( MENU_NAME_STAGE );
        yield return aUIManager.TerminateAndWaitMenu ( MENU_NAME_UNIVERSE );
        StageSelectController aController = ST_Singleton<StageSelectController>.GetInstance ();
        aController.Terminate ();
        yield return null;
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
            if ( !aSceneManager.IsPreviousScene ( Scene.CREDIT ) ) {
                aSoundManager.PlayBGM < BGM > ( BGM.STAGE );
            }
            // With the production or the bonus pending, the menu is booted later by
            // CompleteProduction or OnDismissFinish instead.
            if ( !mIsCompleteProduction && !mIsDailyBonus ) {
                if ( !ST_Singleton<TutorialManager>.GetInstance().IsFinishDirect ( TutorialPhase.STAGE_FIRST ) ) {
                    // When the dialog opens, STAGE_FIRST is marked finished and the Universe menu
                    // waits for OnDismissFinish. When it does not open, the menu is booted at once
                    // below.
                    mIsFirstMessage = aUIManager.BootCommonDialogOK ( gameObject , ST_Singleton<ST_GameStrings>.GetInstance().GetString(
                        "Tutorial_StageFirst_Message000"
                    ) );
                    if ( mIsFirstMessage ) {
                        ST_Singleton<TutorialManager>.GetInstance().SetFinish ( TutorialPhase.STAGE_FIRST , true );
                    }
                }
                if ( !mIsFirstMessage ) {
                    aUIManager.BootMenu ( MENU_NAME_UNIVERSE );
                    ST_Singleton<TutorialManager>.GetInstance().BootTutorial ();
                }
            }
        } else if ( iParameter == ST_Scene.BEGIN_FINISH ) {
            // The production starts only after the scene has fully begun.
            if ( mIsCompleteProduction ) {
                StartCoroutine ( CompleteProduction () );
            }
        } else if ( iParameter == ST_Scene.PAUSE_BEGIN ) {
            ST_Singleton<Products>.GetInstance().SetOpenableDialog ( false );
        } else if ( iParameter == ST_Scene.INTERRUPT_TERMINAL ) {
            aSoundManager.StopBGM ( 1f );
        }
        return base.Interrupt ( iParameter );
    }
    
    // ----- 独自メソッド
    
    // 生産完了
    private IEnumerator CompleteProduction () {
        StageSelectController aController = ST_Singleton<StageSelectController>.GetInstance ();
        aController.SetCompleteCamera ( true , 3f );
        // Waits for the camera move into the completion view to end.
        while ( aController.IsCompleteAnimation () ) { yield return null; }
        Transform aComplete = ST_Singleton<ST_UIManager>.GetInstance ().Create < Transform > ( "UI_Production_Complete" );
        // Waits until the UI object is destroyed, which Unity reports as null.
        while ( aComplete != null ) { yield return null; }
        aController.SetCompleteCamera ( false , 1f );
        yield return new WaitForSeconds ( 1f );
        // The production is marked shown and saved, so mIsCompleteProduction is false on the next
        // entry.
        ST_Singleton<Game>.GetInstance().SetClearProduction ( true );
        ST_Singleton<ST_GameData>.GetInstance().Save ();
        mIsCompleteProduction = false;
        // After the production, the same chain runs as at BEGIN: bonus menu, else first message,
        // else Universe menu.
        mIsDailyBonus = ST_Singleton<DailyBonuses>.GetInstance().BootDailyBonusMenu ( gameObject );
        if ( !mIsDailyBonus ) {
            if ( !ST_Singleton<TutorialManager>.GetInstance().IsFinishDirect ( TutorialPhase.STAGE_FIRST ) ) {
                mIsFirstMessage = ST_Singleton<ST_UIManager>.GetInstance().BootCommonDialogOK ( gameObject , ST_Singleton<ST_GameStrings>.GetInstance().GetString (
                    "Tutorial_StageFirst_Message000"
                ) );
                if ( mIsFirstMessage ) {
                    ST_Singleton<TutorialManager>.GetInstance().SetFinish ( TutorialPhase.STAGE_FIRST , true );
                }
            }
            if ( !mIsFirstMessage ) {
                ST_Singleton<ST_UIManager>.GetInstance().BootMenu ( MENU_NAME_UNIVERSE );
                ST_Singleton<TutorialManager>.GetInstance().BootTutorial ();
            }
        }
    }
    
    // ----- イベント
    
    private void OnDismissFinish ( STEZ_Menu iMenu ) {
        // Called when a menu finishes closing. Once the bonus menu closes, the first message is
        // shown if due; otherwise the Universe menu opens.
        if ( mIsDailyBonus && iMenu.name == "Menu_DailyBonus" ) {
            if ( !ST_Singleton<TutorialManager>.GetInstance().IsFinishDirect ( TutorialPhase.STAGE_FIRST ) ) {
                mIsFirstMessage = ST_Singleton<ST_UIManager>.GetInstance ().BootCommonDialogOK ( gameObject , ST_Singleton<ST_GameStrings>.GetInstance().GetString (
                    "Tutorial_StageFirst_Message000"
                ) );
                if ( mIsFirstMessage ) {
                    ST_Singleton<TutorialManager>.GetInstance().SetFinish ( TutorialPhase.STAGE_FIRST , true );
                }
            }
            if ( !mIsFirstMessage ) {
                ST_Singleton<ST_UIManager>.GetInstance ().BootMenu ( MENU_NAME_UNIVERSE );
            }
            mIsDailyBonus = false;
        } else if ( mIsFirstMessage && iMenu.name == ST_Singleton<ST_Core>.GetInstance().UIManagerParameters.Name_CommonDialog ) {
            ST_Singleton<ST_UIManager>.GetInstance ().BootMenu ( MENU_NAME_UNIVERSE );
            ST_Singleton<TutorialManager>.GetInstance().BootTutorial ();
            mIsFirstMessage = false;
        }
    }
}
