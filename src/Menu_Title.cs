/*
 * Drives the title screen. It places the top anchors around an optional ad banner and shows
 * sign-in and sign-out controls for Facebook and the game service. It turns button presses into
 * scene requests, menus, sign-in calls and yes/no questions. UpdateStatus rebuilds the labels and
 * visibilities from the singletons and runs again after each state change, including the sign-in
 * events that BringIn subscribes to and Terminate removes. Three question flags tell
 * OnDialogFinish which answer arrived, and mIsPressedInFrame, cleared in LateUpdate, lets at most
 * one press be acted on per frame.
 */
using UnityEngine;

public class Menu_Title : STEZ_Menu {
        public Transform[] AnchorTops;
        public GameObject GameGroup;
        public GameObject GameService;
        public GameObject GameCenter;
        public GameObject GameCenter_iOS7;
        public GameObject Facebook;
        public GameObject FacebookSignIn;
        public GameObject FacebookSignOut;
        public SpriteText FacebookMessage;
        public GameObject Google;
        public GameObject GoogleSignIn;
        public GameObject GoogleSignOut;
        public SpriteText GoogleMessage;
        public GameObject Credit;
        public GameObject Option;
        public STEZ_Switch ShapeChange;
        public SpriteText ShapeChangeLabel;
        public SpriteText ShapeChangeMessage;
        public Transform StartButton;
        public Transform Logo;
        public SpriteText Copyright;
        /// <summary>
        /// Set by each handled press and by OnBack, and cleared in LateUpdate. While it is set,
        /// OnButtonPressed rejects any further press in the same frame.
        /// </summary>
        private bool mIsPressedInFrame;
        /// <summary>
        /// Each question flag is true while a yes/no dialog opened by this menu waits for its
        /// answer. OnDialogFinish checks them in the order restore, quit, tutorial.
        /// </summary>
        private bool mIsRestoreQuestion = false;
        /// <summary>
        /// Takes the return value of BootCommonDialogYesNo in OnBack, so it stays false when the
        /// dialog could not be opened.
        /// </summary>
        private bool mIsQuitQuestion = false;
        /// <summary>
        /// True while the tutorial question is open. While it is set, a Start press does not
        /// request the stage.
        /// </summary>
        private bool mIsTutorialQuestion = false;

        /// <summary>
        /// Each Set method below passes its flag to TutorialManager.SetButtons together with one of
        /// this menu's button objects.
        /// </summary>
        public void SetFacebook( bool iIs )
        {
                TutorialManager.SetButtons( Facebook, iIs );
        }
        public void SetGoogle( bool iIs )
        {
                TutorialManager.SetButtons( Google, iIs );
        }
        public void SetGame( bool iIs )
        {
                TutorialManager.SetButtons( GameGroup, iIs );
        }
        public void SetCredit( bool iIs )
        {
                TutorialManager.SetButtons( Credit, iIs );
        }
        public void SetOption( bool iIs )
        {
                TutorialManager.SetButtons( Option, iIs );
        }
        public void SetShape( bool iIs )
        {
                TutorialManager.SetButtons( ShapeChange, iIs );
        }
        /// <summary>
        /// Returns the Start button's world position (Transform.position), not its local position.
        /// </summary>
        public Vector3 GetStartPosition()
        {
                return StartButton.position;
        }

        /// <summary>
        /// Undoes what BringIn and OnBootFinish set up. The logo instance is destroyed so that
        /// OnBootFinish creates it again on the next boot, and the Start animation is stopped. Ads
        /// hidden by the achievements view are shown again, and the sign-in handlers are removed so
        /// a terminated menu no longer refreshes.
        /// </summary>
        public override void Terminate()
        {
                base.Terminate();
                ST_Unity.DestroyChildren( Logo );
                StartButton.GetComponentInChildren<Animation>().Stop();
                ST_Singleton<Game>.GetInstance().SetHideAds( false );
                ST_GameCenter.SignInSucceededEvent -= OnSignInSucceeded;
                ST_GameCenter.SignInFailedEvent -= OnSignInFailed;
        }
        /// <summary>
        /// Reads everything from singletons and keeps no result of its own, so calling it again
        /// after any change brings the screen back in line.
        /// </summary>
        public override void UpdateStatus()
        {
                ST_UIManager.Parameters parameters	= ST_Singleton<ST_Core>.GetInstance().UIManagerParameters;
                bool isDisableAds					= ST_Singleton<Game>.GetInstance().IsDisableAds();
                // Top anchors sit at half the base height, lowered by the ad view height unless
                // ads are disabled. For example, a base height of 960 and an ad height of 100 give
                // 480 - 100 = 380.
                float anchor							= parameters.BasedResolution.y * 0.5f;
                anchor									-= isDisableAds ? 0 : parameters.AdViewSize.y;
                foreach( Transform anchorTop in AnchorTops ) {
                        Vector3 position	= anchorTop.localPosition;
                        position.y			= anchor;
                        anchorTop.localPosition	= position;
                }

                ST_GameStrings strings		= ST_Singleton<ST_GameStrings>.GetInstance();

                FacebookManager facebook	= ST_Singleton<FacebookManager>.GetInstance();
                SocialManager social		= ST_Singleton<SocialManager>.GetInstance();
                var isLoginFacebook			= social.IsConnected();
                // The Facebook row appears only when FacebookManager.Is() is true, while its
                // sign-in and sign-out buttons follow the SocialManager connection.
                Facebook.SetActive( facebook.Is() );
                FacebookSignIn.SetActive( !isLoginFacebook );
                FacebookSignOut.SetActive( isLoginFacebook );
                if( !isLoginFacebook )
                        FacebookMessage.Text	= strings.GetString( "Facebook_LogInMessage" );
                else
                        FacebookMessage.Text	= strings.GetString( "Facebook_LogOutMessage" );

                // The Google row and the game service group are always shown. The ST_GameCenter
                // login state picks which sign button is visible and is also passed to
                // TutorialManager.SetButtons for the game service group.
                var isLoginGooglePlus		= ST_Singleton<ST_GameCenter>.GetInstance().IsLogin();
                GoogleSignIn.SetActive( !isLoginGooglePlus );
                GoogleSignOut.SetActive( isLoginGooglePlus );
                Google.SetActive( true );
                GameService.SetActive( true );
                TutorialManager.SetButtons( GameService, isLoginGooglePlus );
                if( !isLoginGooglePlus )
                        GoogleMessage.Text	= strings.GetString( "Google+_SignInMessage" );
                else
                        GoogleMessage.Text	= strings.GetString( "Google+_SignOutMessage" );

                // The Game Center rows are always hidden here.
                GameCenter.SetActive( false );
                GameCenter_iOS7.SetActive( false );

                // The switch mirrors the stored shape-change setting; pressing it toggles the
                // setting and calls this method again.
                ShapeChange.SetValue( ST_Singleton<Game>.GetInstance().IsShapeChange() );
                ShapeChangeLabel.Text	= strings.GetString( "Title_ShapeChangeLabel" );
                ShapeChangeMessage.Text	= strings.GetString( "Title_ShapeChangeMessage" );

                Copyright.Text		= strings.GetString( "Copyright" );
        }
        /// <summary>
        /// Returns true when the press is handled here and false when a guard rejects it; any other
        /// button is left to the base class.
        /// </summary>
        public override bool OnButtonPressed( STEZ_ButtonAction iButton )
        {
                ST_SceneManager sceneManager	= ST_Singleton<ST_SceneManager>.GetInstance();
                SocialManager social		= ST_Singleton<SocialManager>.GetInstance();
                // Presses are ignored during a scene change, while terminating or disabled, after
                // a press already handled this frame, and while a social request is running.
                if(     sceneManager.IsChangeScene() ) return false;
                if(     IsTerminate()                ) return false;
                if( !   IsEnable()                   ) return false;
                if(     mIsPressedInFrame            ) return false;
                if(     social.IsRunning()           ) return false;
                if( iButton.name == "Start" ) {
                        TutorialManager tutorial = ST_Singleton<TutorialManager>.GetInstance();
                        // The tutorial question is asked only until the START_QUESTION phase is
                        // finished. If the dialog opens, the stage is requested by the next press,
                        // after the answer (a yes boots the title tutorial, which guides that press).
                        if( !mIsTutorialQuestion && !tutorial.IsFinish( TutorialPhase.START_QUESTION ) ) {
                                string message	= ST_Singleton<ST_GameStrings>.GetInstance().GetString( "Tutorial_001" );
                                // mIsTutorialQuestion takes the boot result, so if the dialog
                                // cannot open, the stage is requested on this same press.
                                mIsTutorialQuestion		= ST_Singleton<ST_UIManager>.GetInstance().BootCommonDialogYesNo( gameObject, message );
                        }
                        if( !mIsTutorialQuestion ) {
                                // Once the tutorial question is finished, the stage is requested
                                // at once and TutorialManager.Feedback is called.
                                sceneManager.RequestScene<Scene>( Scene.STAGE, false );
                                ST_Singleton<TutorialManager>.GetInstance().Feedback();
                        }
                        mIsPressedInFrame	= true;
                        return true;
                }
                // When signed in, the Game button shows achievements and hides ads until Terminate
                // shows them again. When signed out, it starts a login whose outcome comes back
                // through the sign-in events, which refresh the screen.
                if( iButton.name == "Game" ) {
                        ST_GameCenter gameCenter	= ST_Singleton<ST_GameCenter>.GetInstance();
                        if( gameCenter.IsLogin() ) {
                                gameCenter.ShowAchievements();
                                ST_Singleton<Game>.GetInstance().SetHideAds( true );
                        } else {
                                gameCenter.Login();
                        }
                        mIsPressedInFrame	= true;
                        return true;
                }
                if( iButton.name == "Credit" ) {
                        sceneManager.RequestScene<Scene>( Scene.CREDIT, false );
                        mIsPressedInFrame	= true;
                        return true;
                }
                if( iButton.name == "Option" ) {
                        // This menu terminates itself only when the option menu actually boots; if
                        // BootMenu fails, the title stays active.
                        if( ST_Singleton<ST_UIManager>.GetInstance().BootMenu( "Menu_Option" ) )
                                Terminate();
                        mIsPressedInFrame	= true;
                        return true;
                }
                if( iButton.name == "ShapeChange" ) {
                        Game game	= ST_Singleton<Game>.GetInstance();
                        game.SetShapeChange( !game.IsShapeChange() );
                        // Refreshes at once so the switch matches the new setting.
                        UpdateStatus();
                        mIsPressedInFrame	= true;
                        return true;
                }
                // A grouped button reports the group as iButton. GetCaller gives the child that
                // was pressed, and that child's name picks the action.
                STEZ_ButtonGroup group	= iButton as STEZ_ButtonGroup;
                if( group != null ) {
                        // A Google+ sign-in or sign-out is issued only when it would change the
                        // login state. UpdateStatus runs right away, and the sign-in events
                        // refresh the screen again when they fire.
                        if( group.name == "Google+" ) {
                                STEZ_ButtonAction caller	= group.GetCaller();
                                if( caller.name == "SignIn" ) {
                                        ST_GameCenter gameCenter	= ST_Singleton<ST_GameCenter>.GetInstance();
                                        if( !gameCenter.IsLogin() )
                                                gameCenter.Login();
                                } else if( caller.name == "SignOut" ) {
                                        ST_GameCenter gameCenter	= ST_Singleton<ST_GameCenter>.GetInstance();
                                        if( gameCenter.IsLogin() )
                                                gameCenter.Logout();
                                }
                                UpdateStatus();
                                mIsPressedInFrame	= true;
                                return true;
                        }
                        if( group.name == "Facebook" ) {
                                ST_UIManager uiManager			= ST_Singleton<ST_UIManager>.GetInstance();
                                // The Facebook dialog is fetched before the caller is known, but
                                // it is booted only on the login path. There it is set up with the
                                // same request object given to SocialManager and booted with this
                                // menu as its parent.
                                Dialog_Facebook dialog			= uiManager.GetMenu<Dialog_Facebook>( "Dialog_Facebook", true );
                                STEZ_ButtonAction caller		= group.GetCaller();
                                if( caller.name == "LogIn" ) {
                                        if( !social.IsConnected() ) {
                                                SocialAPIs.FacebookLogin api	= new SocialAPIs.FacebookLogin( OnSocialStateChanged );
                                                social.Request( api );
                                                dialog.SetUp( api );
                                                uiManager.BootMenu( dialog.name, this );
						  } else
						  {
                                                // Already connected, so there is nothing to request
                                                // and only the display is refreshed.
                                                UpdateStatus();
                                        }
                                } else if( caller.name == "LogOut" ) {
                                        if( social.IsConnected() ) {
                                                // The logout result comes back through
                                                // OnSocialStateChanged, which refreshes the screen.
                                                SocialAPIs.FacebookLogout api	= new SocialAPIs.FacebookLogout( OnSocialStateChanged );
                                                social.Request( api );
						  } else
						  {
                                                UpdateStatus();
                                        }
                                }
                                mIsPressedInFrame	= true;
                                return true;
                        }
                }

                return base.OnButtonPressed( iButton );
        }

        /// <summary>
        /// Back asks whether to quit, unless a common dialog is already open; the early return
        /// keeps a second question from stacking on top.
        /// </summary>
        protected override void OnBack()
        {
                ST_UIManager uiManager	= ST_Singleton<ST_UIManager>.GetInstance();
                if( uiManager.IsBootCommonDialog() ) return;
                var message		= ST_Singleton<ST_GameStrings>.GetInstance().GetString( "System_QuitMessage" );
                mIsQuitQuestion	= uiManager.BootCommonDialogYesNo( gameObject, message );
                mIsPressedInFrame	= true;
        }
        /// <summary>
        /// Runs each time the menu is shown. It subscribes to the sign-in events, paired with the
        /// removal in Terminate, and clears every question flag so that a dialog from an earlier
        /// showing cannot be matched in OnDialogFinish.
        /// </summary>
        protected override void BringIn( GameObject iResumeObject )
        {
                base.BringIn( iResumeObject );

                ST_GameCenter.SignInSucceededEvent += OnSignInSucceeded;
                ST_GameCenter.SignInFailedEvent += OnSignInFailed;

                mIsPressedInFrame	= false;
                mIsRestoreQuestion	= false;
                mIsQuitQuestion		= false;
                mIsTutorialQuestion	= false;
                UpdateStatus();
        }
        /// <summary>
        /// The logo is created only when Logo has no children. If boot finishes again without a
        /// Terminate in between, there is still one logo and the Start animation is not restarted.
        /// </summary>
        protected override void OnBootFinish()
        {
                base.OnBootFinish();

                if( Logo.childCount == 0 ) {
                        ST_Singleton<ST_UIManager>.GetInstance().Create<Transform>( "UI_Production_TitleLogo", Logo );
                        StartButton.GetComponentInChildren<Animation>().Play();
                }
        }
        protected override void Awake()
        {
                base.Awake();

                mIsPressedInFrame	= false;
                mIsRestoreQuestion	= false;
                mIsQuitQuestion		= false;
                mIsTutorialQuestion	= false;
        }
        protected override void Update()
        {
                base.Update();

                ST_SceneManager sceneManager	= ST_Singleton<ST_SceneManager>.GetInstance();
                if( sceneManager.IsChangeScene() ) return;

                if( !IsEnable() ) return;

                Game game	= ST_Singleton<Game>.GetInstance();
                if( !game.IsLanguageQuestion() ) return;
        }
        /// <summary>
        /// Runs after every Update in the frame, so a press is allowed again in the next frame.
        /// </summary>
        void LateUpdate()
        {
                mIsPressedInFrame	= false;
        }
        System.Collections.IEnumerator UpdateStatusWaitFrame()
        {
                yield return null;
                UpdateStatus();
        }
        /// <summary>
        /// Callback for Facebook login and logout requests. The API result is not inspected; the
        /// screen simply reads the connection state again.
        /// </summary>
        private void OnSocialStateChanged( SocialAPI iAPI )
        {
                UpdateStatus();
        }
        private void OnSignInSucceeded()
        {
                UpdateStatus();
        }
        private void OnSignInFailed()
        {
                UpdateStatus();
        }
        /// <summary>
        /// Handles a finished yes/no dialog. Only the first flag that is set is acted on, and it is
        /// then cleared.
        /// </summary>
        private void OnDialogFinish( STEZ_Dialog iDialog )
        {
                if( mIsRestoreQuestion ) {
                        if( iDialog.GetResult() == STEZ_Dialog.Button.YES ) {
                                ST_Singleton<ST_PurchaseManager>.GetInstance().RestoreTransactions();
                        }
                        mIsRestoreQuestion	= false;
                } else if( mIsQuitQuestion ) {
                        if( iDialog.GetResult() == STEZ_Dialog.Button.YES ) {
                                Application.Quit();
                        }
                        mIsQuitQuestion		= false;
                } else if( mIsTutorialQuestion ) {
                        // START_QUESTION is marked finished whatever the answer, so Start never
                        // asks again. A yes boots the tutorial and a no disables it.
                        TutorialManager tutorial	= ST_Singleton<TutorialManager>.GetInstance();
                        tutorial.SetFinish( TutorialPhase.START_QUESTION, true );
                        if( iDialog.GetResult() == STEZ_Dialog.Button.YES ) {
                                tutorial.BootTutorial();
                        } else {
                                tutorial.SetEnabled( false );
                        }
                        mIsTutorialQuestion		= false;
                }
        }
}
