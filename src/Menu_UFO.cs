/*
 * Lets the player pick a UFO slot, browse UFO levels in a paging list and assign a level to that
 * slot, paid for with the stars not spent by the other slots. BringIn fills the list from
 * UFOLevels and selects slot 0. Update turns the list's current page into mSelectedLevel through
 * SelectLevel, which also swaps the preview model, and UpdateStatus then recomputes the remaining
 * stars, the laser and speed comparison and the Set button. A locked slot shows a purchase or
 * invite dialog instead, and an invite goes through a Facebook login first when not connected.
 * List scrolling is turned off while a sub-menu is open.
 */
using UnityEngine;

public class Menu_UFO : Menu_Shared {
        public Transform[] AnchorTops;
        public SpriteText StarCurrent;
        public SpriteText StarTotal;
        public Transform UFOLocator;
        public STEZ_Switch[] UFOSwitches;
        public GameObject Dialog;
        public GameObject UFOInfo;
        public SpriteText PurchaseMessage;
        public SpriteText InvitedCount;
        public SpriteText PurchaseLabel;
        public SpriteText InviteLabel;
        public STEZ_PagingList LevelList;
        public SpriteText LaserLabel;
        public SpriteText LaserNow;
        public SpriteText LaserNew;
        public SpriteText SpeedLabel;
        public SpriteText SpeedNow;
        public SpriteText SpeedNew;
        public SpriteText NeedValue;
        public Color OKColor;
        public Color NGColor;
        public Color DFColor;
        public STEZ_Switch SetButton;
        public SpriteText NeedMessage;
        /// <summary>
        /// Whether the level list may scroll. Awake sets it to true, and SetEnable, Update and the
        /// sub-menu hooks apply it.
        /// </summary>
        private bool mIsScroll			= false;
        private bool mIsPressedInFrame		= false;
        /// <summary>
        /// The slot being shown; it indexes both Player's UFOs and UFOSwitches.
        /// </summary>
        private int mSelectedIndex			= 0;
        /// <summary>
        /// The level being previewed, taken from the list's current page by SelectLevel; it is null
        /// until Update first picks one.
        /// </summary>
        private UFOLevel mSelectedLevel		= null;

        /// <summary>
        /// Returns early when the index is unchanged, so when BringIn passes 0 and the index is
        /// already 0, nothing happens in that call. For an unlocked slot, the list scrolls to the
        /// slot's current level, and mSelectedLevel follows on the next Update.
        /// </summary>
        public void SetSelectedIndex( int iIndex )
        {
                if( mSelectedIndex == iIndex ) return;

                mSelectedIndex	= iIndex;
                var ufo							= Player.GetMyself().GetUFO( mSelectedIndex );
                if( ufo.IsUnlocked ) SetSelectedLevel( ufo.Level );

                UpdateStatus();
        }
        public void SetSelectedLevel( UFOLevel iLevel )
        {
                // Pages start at 0 and GetLevel() is one higher, so level 3 maps to page 2.
                // mSelectedLevel is not set here; SelectLevel sets it when Update sees the new
                // page.
                LevelList.SetCurrentPage( iLevel.GetLevel() - 1, false );
        }
	  public override void SetEnable( bool iEnable, bool iIsBlind )
	  {
                base.SetEnable( iEnable, iIsBlind );
                // The list is enabled only when the menu is enabled and scrolling is allowed.
                LevelList.SetEnabled( iEnable ? mIsScroll : false );
        }
        public override void UpdateStatus()
        {
		  Player player					= Player.GetMyself();
                Player.UFOSettings ufo			= null;

                ST_UIManager.Parameters parameters	= ST_Singleton<ST_Core>.GetInstance().UIManagerParameters;
                bool isDisableAds					= ST_Singleton<Game>.GetInstance().IsDisableAds();
                float anchor							= parameters.BasedResolution.y * 0.5f;
                anchor									-= isDisableAds ? 0 : parameters.AdViewSize.y;
                foreach( Transform anchorTop in AnchorTops ) {
                        Vector3 position	= anchorTop.localPosition;
                        position.y			= anchor;
                        anchorTop.localPosition	= position;
                }

                ST_GameStrings strings		= ST_Singleton<ST_GameStrings>.GetInstance();
                NeedMessage.Text			= strings.GetString( "UFO_NeedMessage" );
                LaserLabel.Text				= strings.GetString( "UFO_LaserLabel" );
                SpeedLabel.Text				= strings.GetString( "UFO_SpeedLabel" );

                Stages stages				= ST_Singleton<Stages>.GetInstance();
                stages.UpdateClearAndStarCount();

                // Remaining stars are the total minus the star cost of every unlocked slot's level
                // except the selected slot, so the selected slot's own cost counts as available.
                // For example, with 30 stars, slot 0 selected at cost 10 and slot 1 at cost 8, 30
                // - 8 = 22 remain, and any level costing 22 or less can be set on slot 0.
                int starTotal				= stages.GetStarCount();
                int starRemain				= starTotal;
                for( int i = 0; i < Game.UFO_MAX; ++i ) {
                        ufo					= player.GetUFO( i );
                        if( ufo.IsUnlocked &&
                                i != mSelectedIndex )
                                starRemain	-= ufo.Level.StarCount;
                }
                StarCurrent.Text			= starRemain.ToString();
                StarTotal.Text				= starTotal.ToString();

                // The switches act as radio buttons: only the selected slot's switch is on.
                for( int i = 0; i < UFOSwitches.Length; ++i )
                        UFOSwitches[i].SetValue( i == mSelectedIndex );

                ufo							= player.GetUFO( mSelectedIndex );
                // For a locked slot, the purchase or invite dialog replaces the info panel.
                Dialog.SetActive( !ufo.IsUnlocked );
                UFOInfo.SetActive( ufo.IsUnlocked );

                if( ufo.IsUnlocked ) {
                        UFOLevel level				= ufo.Level;
                        int laserNow				= level.ShotCount;
                        // Both values are cast to int before display and comparison, so an
                        // AttackSpan of 2.7 shows and compares as 2.
                        int speedNow				= (int)level.AttackSpan;
                        LaserNow.Text				= laserNow.ToString();
                        SpeedNow.Text				= speedNow.ToString();

                        UFOLevel selectedLevel	= mSelectedLevel;
                        if( selectedLevel != null ) {
                                int laserNew				= selectedLevel.ShotCount;
                                int speedNew				= (int)selectedLevel.AttackSpan;
                                LaserNew.Text				= laserNew.ToString();
                                SpeedNew.Text				= speedNew.ToString();
                                // A higher new ShotCount gets OKColor. Speed uses the reverse
                                // rule: a lower AttackSpan gets OKColor, and a higher one gets
                                // NGColor.
                                LaserNew.SetColor( laserNew > laserNow ? OKColor : laserNew < laserNow ? NGColor : DFColor );
                                SpeedNew.SetColor( speedNew < speedNow ? OKColor : speedNew > speedNow ? NGColor : DFColor );

                                int starNeed				= selectedLevel.StarCount;
                                NeedValue.Text				= starNeed.ToString();
                                // If the level is affordable, the Set button appears and is
                                // switched on when the previewed level is already the slot's
                                // level. Otherwise the cost turns NGColor and the need message
                                // replaces the button.
                                if( starNeed <= starRemain ) {
                                        NeedValue.SetColor( DFColor );
                                        NeedMessage.gameObject.SetActive( false );
                                        SetButton.gameObject.SetActive( true );
                                        SetButton.SetValue( level == selectedLevel );
                                } else {
                                        NeedValue.SetColor( NGColor );
                                        NeedMessage.gameObject.SetActive( true );
                                        SetButton.gameObject.SetActive( false );
                                }
                        } else {
                                // With no level previewed yet, the comparison texts are blank and
                                // the cost shows dashes.
                                LaserNew.Text				= string.Empty;
                                SpeedNew.Text				= string.Empty;
                                NeedValue.Text				= "---";
                        }
                        UFOLocator.gameObject.SetActive( true );
                } else {
                        // Re-enables each BoxCollider on the dialog's buttons, skipping buttons
                        // that have none.
                        foreach( var i in Dialog.GetComponentsInChildren<STEZ_Button>() ) {
                                var collider	= i.GetComponent<BoxCollider>();
                                if( collider == null ) continue;
                                collider.enabled	= true;
                        }

                        // The texts are formatted with the number of invites this slot still needs
                        // and the player's current invite count.
                        int needCount				= player.GetNeedInviteCount( mSelectedIndex );
                        PurchaseMessage.Text		= strings.GetString( "UFO_PurchaseMessage", needCount );
                        InvitedCount.Text			= strings.GetString( "UFO_InvitedCount", player.GetInviteCount(), needCount );
                        PurchaseLabel.Text			= strings.GetString( "UFO_PurchaseLabel" );
                        InviteLabel.Text			= strings.GetString( "UFO_InviteLabel" );

                        UFOLocator.gameObject.SetActive( false );
                }

                // The ufo used here is the selected slot, set above. Each item is marked selected
                // when it is that slot's current level and needed when its cost exceeds the
                // remaining stars, and it is highlighted when it is the previewed level.
                foreach( var i in LevelList.GetItems() ) {
                        UI_UFO component			= i.GetComponent<UI_UFO>();
                        var level					= component.GetParameter<UFOLevel>();
                        component.SetSelected( ufo.Level == level );
                        component.SetNeeded( level.StarCount > starRemain );
                        component.UpdateStatus( level == mSelectedLevel );
                }
        }
        public override bool OnButtonPressed( STEZ_ButtonAction iButton )
        {
                ST_SceneManager sceneManager	= ST_Singleton<ST_SceneManager>.GetInstance();
                if( sceneManager.IsChangeScene() ) return false;
                if( IsTerminate() ) return false;
                if( !IsEnable() ) return false;
                if( mIsPressedInFrame ) return false;

                // Sub-menus get the first chance to handle a press.
                if( DispachToSubMenu( iButton ) ) {
                        mIsPressedInFrame	= true;
                        return true;
                }

                ST_UIManager uiManager		= ST_Singleton<ST_UIManager>.GetInstance();
                var button				= iButton.gameObject;
                // Slot switches are matched by game object; the Set button below is matched by
                // name.
                for( int i = 0 ; i < UFOSwitches.Length ; ++i ) {
                        if( button != UFOSwitches[i].gameObject ) continue;
                        SetSelectedIndex( i );
                        mIsPressedInFrame	= true;
                        return true;
                }
                // There is no star check here, because UpdateStatus shows the Set button only when
                // the level is affordable.
                if( iButton.name == SetButton.name ) {
                        Player player				= Player.GetMyself();
                        Player.UFOSettings ufo		= player.GetUFO( mSelectedIndex );
                        ufo.Level					= mSelectedLevel;
                        UpdateStatus();
                        mIsPressedInFrame	= true;
                        return true;
                }
                if( iButton.name == "DisableAds" ) {
                        uiManager.BootMenu( "Menu_PurchaseDisableAds", this );
                        mIsPressedInFrame	= true;
                        return true;
                }
                if( iButton.name == "Message" ) {
                        uiManager.BootMenu( "Menu_Message", this );
                        mIsPressedInFrame	= true;
                        return true;
                }
                if( iButton.name == "Store" ) {
                        uiManager.BootMenu( "Menu_Store", this );
                        mIsPressedInFrame	= true;
                        return true;
                }

                // The UFO button is consumed without any action.
                if( iButton.name == "UFO" ) {
                        mIsPressedInFrame	= true;
                        return true;
                }
                if( iButton.name == "Purchase" ) {
                        uiManager.BootMenu( "Menu_PurchaseUFO", this );
                        mIsPressedInFrame	= true;
                        return true;
                }
                // When not connected, a Facebook login is requested and its dialog is shown, and
                // OnSocialStateChanged requests the invite once connected. When already connected,
                // the invite is requested directly.
                if( iButton.name == "Invite" ) {
                        SocialManager social		= ST_Singleton<SocialManager>.GetInstance();
                        if( !social.IsConnected() ) {
                                SocialAPIs.FacebookLogin api	= new SocialAPIs.FacebookLogin( OnSocialStateChanged );
                                social.Request( api );
                                Dialog_Facebook dialog	= uiManager.GetMenu<Dialog_Facebook>( "Dialog_Facebook", true );
                                dialog.SetUp( api );
                                uiManager.BootMenu( dialog.name, this );
                        } else {
                                social.Request( new SocialAPIs.InviteFriends() );
                        }
                        mIsPressedInFrame	= true;
                        return true;
                }

                // List items carry their UFOLevel as a parameter. Tapping one scrolls to its page,
                // and the preview follows in Update.
                if( iButton.IsParameter<UFOLevel>() ) {
                        var level			= iButton.GetParameter<UFOLevel>();
                        SetSelectedLevel( level );
                        mIsPressedInFrame	= true;
                        return true;
                }

                return base.OnButtonPressed( iButton );
        }
        protected override void OnBack()
        {
                // Back hands control to the parent's Menu_Stage sub-menu and does not call the
                // base back handling.
                Menu_Shared parent	= GetParent();
                if( parent != null )
                        parent.BootSubMenu( "Menu_Stage", true );
                mIsPressedInFrame	= true;
        }
        protected override void OnBootSubMenu( STEZ_Menu iSubMenu )
        {
                // While a sub-menu is open, the list neither scrolls nor draws arrows;
                // OnTerminateSubMenu restores both according to mIsScroll.
                LevelList.SetEnabled( false );
                LevelList.SetRenderArrows( false );
        }
        protected override void OnTerminateSubMenu( STEZ_Menu iSubMenu )
        {
                LevelList.SetEnabled( mIsScroll );
                LevelList.SetRenderArrows( mIsScroll );
        }
        protected override void BringIn( GameObject iResumeObject )
        {
                base.BringIn( iResumeObject );

                mIsPressedInFrame	= false;

                ST_UIManager uiManager		= ST_Singleton<ST_UIManager>.GetInstance();
                UFOLevels levels			= ST_Singleton<UFOLevels>.GetInstance();
                // Earlier items are cleared, then the list is rebuilt in GetLevels() order. That
                // order is what lets SelectLevel index GetLevels() with a page number.
                LevelList.ClearItems( true );
                foreach( var i in levels.GetLevels() ) {
                        UI_UFO item				= uiManager.Create<UI_UFO>( "UI_UFO" );
                        LevelList.AddItem( item.GetComponent<STEZ_ScrollListItem>() );
                        item.SetUp( i );
                }

                SetSelectedIndex( 0 );
        }
        protected override void Awake()
        {
                base.Awake();
                mIsScroll				= true;
                mIsPressedInFrame	= false;
                mSelectedIndex		= 0;
                mSelectedLevel		= null;
        }
        protected override void Update()
        {
                base.Update();

                ST_SceneManager sceneManager	= ST_Singleton<ST_SceneManager>.GetInstance();
                if( sceneManager.IsChangeScene() ) return;

                // With no sub-menu open, a page change picked up by SelectLevel triggers a
                // refresh. Otherwise the list is stopped and disabled every frame.
                if( !IsSubMenu() && SelectLevel( LevelList.GetCurrentPage() ) )
                        UpdateStatus();

                if( !IsSubMenu() ) {
                        LevelList.SetEnabled( mIsScroll );
                } else {
                        LevelList.Stop();
                        LevelList.SetEnabled( false );
                }
        }
        /// <summary>
        /// Clears the one-press-per-frame guard after all Updates.
        /// </summary>
        void LateUpdate()
        {
                mIsPressedInFrame	= false;
        }
        /// <summary>
        /// Login callback. Once connected, it goes on to the invite that started the login; if not
        /// connected, it requests nothing.
        /// </summary>
        private void OnSocialStateChanged( SocialAPI iSocialAPI )
        {
                SocialManager social	= ST_Singleton<SocialManager>.GetInstance();
                if( social.IsConnected() )
                        social.Request( new SocialAPIs.InviteFriends() );
        }
	  private void OnDialogFinish( STEZ_Dialog iDialog )
	  {
	  }
        /// <summary>
        /// Returns true only when the page maps to a level other than mSelectedLevel. It then
        /// replaces the preview under UFOLocator: the old children are destroyed, and the level's
        /// resource for MeteorColor.NONE is handed to the linker and created. The linker's
        /// reference is cleared afterwards.
        /// </summary>
        private bool SelectLevel( int iIndex )
        {
                var levels	= ST_Singleton<UFOLevels>.GetInstance();
                var level	= levels.GetLevels()[iIndex];
                if( level == mSelectedLevel ) return false;

                mSelectedLevel	= level;

                ST_Unity.DestroyChildren( UFOLocator );
                var linker				= UFOLocator.GetComponent<ST_ObjectLinker>();
                linker.Object			= mSelectedLevel.GetResource<Transform>( MeteorColor.NONE );
                linker.Create();
                linker.Object			= null;

                return true;
        }
}
