/*
 * Shows one row per UFO slot plus the friend UFO. The player can turn each unlocked slot on or
 * off, open a color picker for it, or jump to the UFO menu from a locked slot. UpdateStatus
 * rebuilds every row from Player and runs after each change. Presses are ignored while the color
 * picker is open, and mIsPressedInFrame, cleared in LateUpdate, lets at most one press be handled
 * per frame.
 */
using UnityEngine;

public class Menu_UFOSettings : Menu_Shared {
        public Transform[] AnchorCenters;
        public GameObject[] UFOUIs;
        public GameObject[] UFOUnlockUIs;
        public SpriteText[] UFOLabels;
        public STEZ_Switch[] UFOActives;
        public Transform[] UFOColors;
        public UI_ColorSelect ColorSelect;
        public STEZ_Switch FriendUFO;
        private bool mIsPressedInFrame;

        /// <summary>
        /// Returns the world position of a slot's row; iIndex must be within UFOUIs.
        /// </summary>
        public Vector3 GetUFOPosition( int iIndex )
        {
                return UFOUIs[iIndex].transform.position;
        }
        public Vector3 GetFriendUFOPosition()
        {
                return FriendUFO.transform.position;
        }
        public override void UpdateStatus()
        {
                ST_UIManager.Parameters parameters	= ST_Singleton<ST_Core>.GetInstance().UIManagerParameters;
                bool isDisableAds					= ST_Singleton<Game>.GetInstance().IsDisableAds();
                // Centered anchors are lowered by half the ad view height, so an ad height of 100
                // gives -50. With ads disabled they sit at 0.
                float anchor							= ( isDisableAds ? 0 : parameters.AdViewSize.y ) * -0.5f;
                foreach( Transform anchorCenter in AnchorCenters ) {
                        Vector3 position	= anchorCenter.localPosition;
                        position.y			= anchor;
                        anchorCenter.localPosition	= position;
                }

                bool isShapeChange			= ST_Singleton<Game>.GetInstance().IsShapeChange();

                Player player				= Player.GetMyself();
                // UFOLabels, UFOUIs, UFOUnlockUIs, UFOActives and UFOColors are indexed up to
                // Game.UFO_MAX, so each needs at least that many entries. Labels read UFO-01,
                // UFO-02 and so on.
                for( int i = 0; i < Game.UFO_MAX; ++i ) {
                        UFOLabels[i].Text	= string.Format( "UFO-{0:00}", i + 1 );

                        Player.UFOSettings ufo	= player.GetUFO( i );
                        UFOUIs[i].SetActive( ufo.IsUnlocked );
                        UFOUnlockUIs[i].SetActive( ! ufo.IsUnlocked );
                        if( ufo.IsUnlocked ) {
                                var colorName		= ufo.Color.ToString();
                                UFOActives[i].SetValue( ufo.IsActive );
                                // Only the color child whose name equals the color's enum name is
                                // shown, and every child's switch reflects the shape-change
                                // setting.
                                foreach( Transform colorChild in UFOColors[i] ) {
                                        colorChild.gameObject.SetActive( colorChild.name == colorName );
                                        colorChild.GetComponent<STEZ_Switch>().SetValue( isShapeChange );
                                }
                        }
                }

                FriendUFO.SetValue( player.GetFriendUFO().IsActive );

                ColorSelect.UpdateStatus();
        }
        public override bool OnButtonPressed( STEZ_ButtonAction iButton )
        {
                ST_SceneManager sceneManager	= ST_Singleton<ST_SceneManager>.GetInstance();
                if( sceneManager.IsChangeScene() ) return false;
                if( IsTerminate() ) return false;
                if( !IsEnable() ) return false;
                if( mIsPressedInFrame ) return false;
                // While the color picker is open, every press here is rejected.
                if( ColorSelect.IsOpen() ) return false;

                ST_UIManager uiManager		= ST_Singleton<ST_UIManager>.GetInstance();
                Player player				= Player.GetMyself();
                var button				= iButton.gameObject;
                if( button == FriendUFO.gameObject ) {
                        Player.UFOSettings ufo	= player.GetFriendUFO();
                        ufo.IsActive			= ! ufo.IsActive;
                        UpdateStatus();
                        mIsPressedInFrame	= true;
                        return true;
                }
                for( int i = 0; i < Game.UFO_MAX; ++i ) {
                        Player.UFOSettings ufo	= player.GetUFO( i );
                        // Tapping a locked slot walks from Menu_Ready to its tab menu and then to
                        // that menu's parent, which is asked to boot Menu_UFO. Only if that
                        // succeeds is Menu_Universe told to jump to the UFO menu and the tab menu
                        // terminated.
                        if( button == UFOUnlockUIs[i].gameObject ) {
                                Menu_Ready readyMenu		= uiManager.GetMenu<Menu_Ready>( "Menu_Ready", false );
                                Menu_Shared tabMenu			= readyMenu != null ? readyMenu.GetParent() : null;
                                if( tabMenu != null && tabMenu.GetParent() != null && tabMenu.GetParent().BootSubMenu( "Menu_UFO", false ) ) {
                                        Menu_Universe sourceMenu	= uiManager.GetMenu<Menu_Universe>( "Menu_Universe", false );
                                        sourceMenu.SetJumpUFO( true );
                                        tabMenu.Terminate();
                                        UpdateStatus();
                                }
                                mIsPressedInFrame	= true;
                                return true;
                        }
                        if( button == UFOActives[i].gameObject ) {
				          ufo.IsActive	= ! ufo.IsActive;
                                UpdateStatus();
                                mIsPressedInFrame	= true;
                                return true;
                        }
                        if( button == UFOColors[i].gameObject ) {
                                // Opening the picker blocks presses on this menu until it closes,
                                // through the IsOpen check above.
                                ColorSelect.Open( i );
                                UpdateStatus();
                                mIsPressedInFrame	= true;
                                return true;
                        }
                }

                return base.OnButtonPressed( iButton );
        }
        protected override void OnBack()
        {
                base.OnBack();
                mIsPressedInFrame	= true;
        }
        protected override void BringIn( GameObject iResumeObject )
        {
                base.BringIn( iResumeObject );

                mIsPressedInFrame	= false;

		  UpdateStatus();
        }

        protected override void Awake()
        {
                base.Awake();

                mIsPressedInFrame	= false;
        }
        void LateUpdate()
        {
                // Runs after every Update, so a press is allowed again in the next frame.
                mIsPressedInFrame	= false;
	  }
}
