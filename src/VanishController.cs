/*
 * Removes a group of meteors over one or more frames and scores them. SetUp makes a new calculator
 * from a resource, while SetUpDirect uses the given one as it is. Either call fills a queue
 * according to the VanishType and may start effects or a rescue controller. Update then drains the
 * queue. NORMAL, UFO_REQUEST and REMOVE_ALL vanish one meteor per NORMAL_SPAN and may swap the
 * last one for a bomb or black hole. BLACK_HOLE and REMOVE_ALL_DB vanish every queued meteor in
 * one frame. The component destroys its own object once the queue is empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// MEMO: インスペクタ上で非有効にするフラグを操作する場合はコルーチンが使えない

public class VanishController : MonoBehaviour
{
	/// <summary>
	/// A normal chain of 5 to 7 meteors leaves a bomb, and 8 or more leaves a black hole instead,
	/// because Update_Normal checks the black hole flag first.
	/// </summary>
	const  int					CREATE_BOMB_COUNT         = 5;
	const  int					CREATE_BLACK_HOLE_COUNT   = 8;
	/// <summary>
	/// Update_Normal spaces vanishes 1/30 s apart; at 60 frames per second that is one meteor every
	/// other frame.
	/// </summary>
	const  float				NORMAL_SPAN               = 1.0f / 30.0f;
	
	private ScoreCalculator		mCalculator;
	private VanishType			mType;
	private Queue<MeteorController> mMeteors;
	/// <summary>
	/// Index into the meteor manager's VanishEffectPools for meteors that are not bombs; -1 from
	/// Awake means no pooled effect.
	/// </summary>
	private int					mEffectIndex; // 消滅のみ
	private bool				mIsCreateBomb; // 消滅のみ
	private bool				mIsCreateBlackHole; // 消滅のみ
	/// <summary>
	/// Countdown for Update_Normal; the next meteor vanishes when it is at or below zero.
	/// </summary>
	private float 				mSeconds;
	
	public void SetUp( ScoreCalculator iCalculatorResource, VanishType iType, IEnumerable< MeteorController > iMeteors )
	{
		// Works on a new instance made from the resource rather than on the resource itself.
		SetUpDirect( ST_Singleton< ST_SceneManager >.GetInstance().Instantiate< ScoreCalculator >( iCalculatorResource ), iType, iMeteors );
	}
	
	public void SetUpDirect( ScoreCalculator iCalculator, VanishType iType, IEnumerable< MeteorController > iMeteors )
	{
		mCalculator = iCalculator;
		mType = iType;
		if( mType == VanishType.NORMAL || mType == VanishType.UFO_REQUEST )
		{
			foreach( var aMeteor in iMeteors )
			{
				// Scores are assigned now, before any meteor vanishes; VanishBase skips meteors
				// whose score is nonzero.
				aMeteor.SetScore( mCalculator.AddChainScore( aMeteor.Type ) );
				mMeteors.Enqueue( aMeteor );
			}
			mIsCreateBomb = ( mMeteors.Count >= CREATE_BOMB_COUNT );
			mIsCreateBlackHole = ( mMeteors.Count >= CREATE_BLACK_HOLE_COUNT );
			// The effect size follows the chain length: 4 meteors give 0, 5 to 7 give 1, and 8 or
			// more give 2.
			mEffectIndex = ( mMeteors.Count >= CREATE_BLACK_HOLE_COUNT ) ? 2 : ( mMeteors.Count >= CREATE_BOMB_COUNT ) ? 1 : 0;
			if( mType == VanishType.UFO_REQUEST )
			{
				MeteorColor aColor = MeteorColor.NONE;
				// Keeps the first colour in iMeteors that is not NONE.
				foreach( var aMeteor in iMeteors )
				{
					if( aColor == MeteorColor.NONE )
					{
						aColor = aMeteor.Color;
					}
				}
				Transform aCameraTransform = ST_Singleton< CameraController >.GetInstance().GetCamera().transform;
				// Only the camera's yaw is kept, so the rescue controller spawns at the camera
				// position, upright about the world Y axis.
				Quaternion aRotation = Quaternion.AngleAxis( aCameraTransform.eulerAngles.y, Vector3.up );
				RescueController aRescueController = ST_Singleton< ST_Resources >.GetInstance().Get< RescueController >( "Objects/RescueController" );
				var aController = ST_Singleton< ST_SceneManager >.GetInstance().Instantiate< RescueController >( aRescueController, aCameraTransform.position, aRotation );
				aController.SetUp( aColor );
				aRescueController = null;
			}
		}
		else if( mType == VanishType.BLACK_HOLE )
		{
			// aType stays NORMAL, so a single black hole with no colour clears only NORMAL meteors.
			MeteorType aType = MeteorType.NORMAL;
			MeteorColor aColor = MeteorColor.NONE;
			int aCount = 0;
			Vector3 aCenterAt = Vector3.zero;
			Quaternion aRotation = Quaternion.identity;
			// Scores and queues the given meteors, keeps the first colour found, and averages the
			// facing of the black holes among them.
			foreach( var aMeteor in iMeteors )
			{
				if( aColor == MeteorColor.NONE )
				{
					aColor = aMeteor.Color; // 中心にいるのは必ずブラックホールなので、任意の色を消してかまわない
				}
				aMeteor.SetScore( mCalculator.AddChainScore( aMeteor.Type ) );
				mMeteors.Enqueue( aMeteor );
				if( aMeteor.Type == MeteorType.BLACK_HOLE )
				{
					aCenterAt = aMeteor.transform.position;
					// This rotation turns Y-up toward the black hole's direction from the world
					// origin; a second black hole moves the rotation halfway toward its own
					// direction.
					Quaternion aNewRotation = Quaternion.FromToRotation( Vector3.up, aCenterAt.normalized );
					if( aCount > 0 )
					{
						aRotation = Quaternion.Lerp( aRotation, aNewRotation, 0.5f );
					}
					else
					{
						aRotation = aNewRotation;
					}
					++aCount;
				}
			}
			// Any count other than one, zero included, takes the double branch, which also adds to
			// the player's double black hole count.
			if( aCount == 1 )
			{
				// ブラックホールがひとつ
				var aBlackHoleResource = ST_Singleton< ST_Resources >.GetInstance().Get< Transform >( "Effects/Vanish_BlackHole_" + aColor );
				ST_Singleton< ST_SceneManager >.GetInstance().Instantiate< Transform >
				(
					aBlackHoleResource,
					Vector3.zero, // Warning: 片方が消えたポジションで作られてしまう
					aRotation
				);
			}
			else
			{
				// ブラックホールがふたつ
				var aBlackHoleResource = ST_Singleton< ST_Resources >.GetInstance().Get< Transform >( "Effects/Vanish_BlackHole_Double" );
				ST_Singleton< ST_SceneManager >.GetInstance().Instantiate< Transform >
				(
					aBlackHoleResource,
					Vector3.zero, // Warning: 片方が消えたポジションで作られてしまう
					aRotation
				);
				Player.GetMyself().AddDoubleBlackHoleCount( 1 );
			}
			// Then scans every meteor the manager holds for extra targets; these meteors are
			// queued without being scored here.
			foreach( var aMeteor in ST_Singleton< MeteorManager >.GetInstance().GetMeteors() )
			{
				// Warning: 予約のつけ方がルールベースなので気をつけること
				if( aColor != MeteorColor.NONE )
				{
					// ハードはだめ
					if( aMeteor.Type == MeteorType.HARD )
					{
						continue;
					}
					// 違う色は条件外
					if( aMeteor.Color != aColor )
					{
						continue;
					}
					// 消滅予約済みは条件外
					if( aMeteor.GetScore() > 0 )
					{
						continue;
					}
				}
				else
				{
					// With no colour, two black holes queue every meteor, and a single black hole
					// queues only meteors of type NORMAL.
					if( aCount < 2 ) // 滅びの光の場合、単体ブラックホールでは隕石を消すのは 1 個まで
					{
						if( aMeteor.Type != aType )
						{
							continue;
						}
					}
				}
				mMeteors.Enqueue( aMeteor );
			}
			mEffectIndex = 0; // 必ず粉々にする
			ST_Singleton< ST_SoundManager >.GetInstance().PlaySE<SE>( SE.VANISH_BLACK_HOLE );
		}
		else if( mType == VanishType.REMOVE_ALL )
		{
			foreach( var aMeteor in iMeteors )
			{
				// Uses AddVanishScore instead of AddChainScore.
				aMeteor.SetScore( mCalculator.AddVanishScore( aMeteor.Type ) );
				mMeteors.Enqueue( aMeteor );
			}
			mEffectIndex = 0; // 必ず粉々にする
		}
		else if( mType == VanishType.REMOVE_ALL_DB )
		{
			// aColor stays NONE in this branch, so the first effect's resource name ends in NONE
			// and the scan below queues every meteor the manager returns.
			MeteorColor aColor = MeteorColor.NONE;
			Quaternion aRotation = Quaternion.identity;
			// 見た目
			{
				{
					var aBlackHoleResource = ST_Singleton< ST_Resources >.GetInstance().Get< Transform >( "Effects/Vanish_BlackHole_" + aColor );
					ST_Singleton< ST_SceneManager >.GetInstance().Instantiate< Transform >( aBlackHoleResource, Vector3.zero, aRotation );
				}
				{
					var aBlackHoleResource = ST_Singleton< ST_Resources >.GetInstance().Get< Transform >( "Effects/Vanish_BlackHole_Double" );
					ST_Singleton< ST_SceneManager >.GetInstance().Instantiate< Transform >( aBlackHoleResource, Vector3.zero, aRotation );
				}
			}
			foreach( var aMeteor in ST_Singleton< MeteorManager >.GetInstance().GetMeteors() )
			{
				if( aColor != MeteorColor.NONE )
				{
					// ハードはだめ
					if( aMeteor.Type == MeteorType.HARD )
					{
						continue;
					}
					// 違う色は条件外
					if( aMeteor.Color != aColor )
					{
						continue;
					}
				}
				mMeteors.Enqueue( aMeteor );
			}
			mEffectIndex = 0; // 必ず粉々にする
			ST_Singleton< ST_SoundManager >.GetInstance().PlaySE<SE>( SE.VANISH_BLACK_HOLE );
		}
		// Shows the calculator's current chain on the puzzle menu, when one exists, for every
		// vanish type.
		Menu_Puzzle aPuzzleMenu = ST_Singleton< PuzzleManager >.GetInstance().GetPuzzleMenu();
		if( aPuzzleMenu != null )
		{
			aPuzzleMenu.SetChain( mCalculator.GetChain() );
		}
	}
	
	private void Awake()
	{
		mCalculator = null;
		mType = VanishType.NONE;
		// Created here so that SetUpDirect can run straight after AddComponent, which calls Awake
		// at once on an active object.
		mMeteors = new Queue< MeteorController >();
		mEffectIndex = -1;
		mIsCreateBomb = false;
		mIsCreateBlackHole = false;
		mSeconds = 0.0f;
	}
	
	private void Update()
	{
		// NONE, the value set in Awake, falls to default, so nothing happens until SetUpDirect
		// runs.
		switch( mType )
		{
		case VanishType.NORMAL:	            Update_Normal();	         break;
		case VanishType.BLACK_HOLE:	        Update_BlackHole();	         break;
		case VanishType.REMOVE_ALL:	        Update_Normal();	         break;
		case VanishType.REMOVE_ALL_DB:	    Update_BlackHole();	         break;
		case VanishType.UFO_REQUEST:	    Update_Normal();	         break;
		default:				                                         break;
		}
	}

	private void Update_Normal()
	{
		// Trace at 60 fps: 0 − 1/60 is at or below zero, so one meteor vanishes and 1/30 is added,
		// leaving 1/60. The next frame brings the countdown to 0, and another meteor vanishes.
		// Slower frames vanish several meteors in one pass.
		mSeconds -= ST_Singleton< ST_Time >.GetInstance().GetDeltaTime();
		while( mMeteors.Count > 0 && mSeconds <= 0.0f )
		{
			MeteorController aMeteor = mMeteors.Dequeue();
			// Skipped meteors add no delay and are never the meteor that gets swapped for a bomb
			// or black hole.
			if( aMeteor == null )
			{
				continue;
			}
			if( aMeteor.IsVanish() == true )
			{
				continue;
			}
			aMeteor.SetSelected( false );
			CreateVanishEffect( aMeteor );
			// Every meteor except the last vanishes normally; the last one decides what replaces
			// it.
			if( mMeteors.Count > 0 )
			{
				aMeteor.Vanish( mCalculator, true );
				mSeconds += NORMAL_SPAN;
			}
			else
			{
				MeteorManager aMeteorManager = ST_Singleton< MeteorManager >.GetInstance();
				if( mIsCreateBlackHole )
				{
					// The new black hole has no colour, while a bomb takes the last meteor's
					// colour.
					MeteorController aAfterMeteor = aMeteorManager.CreateMeteor( MeteorType.BLACK_HOLE, MeteorColor.NONE, false );
					aMeteor.VanishAndSwap( mCalculator, aAfterMeteor, true );
					ST_Singleton< ST_SoundManager >.GetInstance().PlaySE<SE>( SE.GENERATE_BLACK_HOLE );
					Transform aGenerateEffect = ST_Singleton< ST_Resources >.GetInstance().Get< Transform >( "Effects/Generate_BlackHole" );
					ST_Singleton< ST_SceneManager >.GetInstance().Instantiate< Transform >( aGenerateEffect, aMeteor.transform.position, Quaternion.identity );
					ST_UIManager aUIManager = ST_Singleton< ST_UIManager >.GetInstance();
					Vector3 aScreenPoint = Camera.main.WorldToScreenPoint( aMeteor.transform.position );
					var aPopUp = aUIManager.Create< Transform >( "UI_Production_PopUpBlackHole" );
					// The popup is placed at the vanished meteor's screen position, converted for
					// the UI's aspect.
					aPopUp.localPosition = aUIManager.ConvertPositionByAspect( aScreenPoint );
				}
				else if( mIsCreateBomb )
				{
					MeteorController aAfterMeteor = aMeteorManager.CreateMeteor( MeteorType.BOMB, aMeteor.Color, false );
					aMeteor.VanishAndSwap( mCalculator, aAfterMeteor, true );
					ST_Singleton< ST_SoundManager >.GetInstance().PlaySE<SE>( SE.GENERATE_BOMB );
					Transform aGenerateEffect = ST_Singleton< ST_Resources >.GetInstance().Get< Transform >( "Effects/Generate_Bomb" );
					ST_Singleton< ST_SceneManager >.GetInstance().Instantiate< Transform >( aGenerateEffect, aMeteor.transform.position, Quaternion.identity );
					ST_UIManager aUIManager = ST_Singleton< ST_UIManager >.GetInstance();
					Vector3 aScreenPoint = Camera.main.WorldToScreenPoint( aMeteor.transform.position );
					var aPopUp = aUIManager.Create< Transform >( "UI_Production_PopUpBombMeteor" );
					aPopUp.localPosition = aUIManager.ConvertPositionByAspect( aScreenPoint );
				}
				else
				{
					aMeteor.Vanish( mCalculator, true );
				}
				mIsCreateBomb = false;
				mIsCreateBlackHole = false;
				mSeconds = 0.0f;
				Destroy( gameObject );
			}
		}
		// So it does too when the last meteors were skipped, having vanished before their turn.
		if( mMeteors.Count == 0 )
		{
			Destroy( gameObject );
		}
	}

	private void Update_BlackHole()
	{
		// Vanishes the whole queue in a single frame, with no delay between meteors.
		while( mMeteors.Count > 0 )
		{
			MeteorController aMeteor = mMeteors.Dequeue();
			if( aMeteor == null )
			{
				continue;
			}
			aMeteor.SetSelected( false );
			// Black hole meteors vanish without a shatter effect.
			if( aMeteor.Type != MeteorType.BLACK_HOLE )
			{
				CreateVanishEffect( aMeteor );
			}
			aMeteor.Vanish( mCalculator, false );
		}
		Destroy( gameObject );
	}

	private void CreateVanishEffect( MeteorController iMeteor )
	{
		Transform aEffect = null;
		// Bombs always get a new explosion instance; other meteors use a pooled effect only when
		// mEffectIndex is 0 or more.
		if( iMeteor.Type == MeteorType.BOMB )
		{
			var aResource = ST_Singleton< ST_Resources >.GetInstance().Get< Transform >( "Effects/Explosion_001" );
			aEffect = ST_Singleton< ST_SceneManager >.GetInstance().Instantiate< Transform >( aResource );
		}
		else
		{
			if( mEffectIndex >= 0 )
			{
				var aMeteorManager = ST_Singleton< PuzzleManager >.GetInstance().GetMeteorManager();
				aEffect = aMeteorManager.VanishEffectPools[ mEffectIndex ].Get< PooledObject >().transform;
			}
		}
		if( aEffect == null )
		{
			return;
		}
		Vector3 aAt = iMeteor.transform.position;
		// Effects face world forward on meteor stream levels; otherwise they point away from the
		// world origin through the meteor.
		Vector3 aUp = ( ST_Singleton< PuzzleManager >.GetInstance().GetLevel().IsMeteorStream == true ) ? Vector3.forward : aAt.normalized;
		Quaternion aRotation = Quaternion.FromToRotation( Vector3.up, aUp );
		aEffect.parent = ST_Singleton< ST_SceneManager >.GetInstance().GetSceneRoot();
		aEffect.position = aAt;
		aEffect.rotation = aRotation;
	}
}
