/*
 * Tracks one Mission during play. SetUp flattens its colour and hard quotas into three parallel
 * arrays of type, colour and remaining count and configures the puzzle menu; OnVanishMeteor lowers
 * the matching count. Update, while play runs unpaused and the mission is not clear, refreshes the
 * timer and quota display and calls UpdateClear, which ends the mission through
 * PuzzleManager.MissionFinish once the time limit is reached or the field is full. SetUp must run
 * before Update does any work.
 */
using UnityEngine;
using System;

// ミッションの管理者
public class MissionController : MonoBehaviour
{
	// ミッション
	private Mission mMission;

	// クリアしたか
	private bool mIsClear;
	// 経過時間かノルマか
	private bool mIsRemaining;
	// 時間アラート
	private bool mIsTimeAlert;

	// 隕石の種類
	private MeteorType[]  mMeteorTypes;
	// 隕石の色
	private MeteorColor[] mMeteorColors;
	// 隕石の数
	private int[]		  mMeteorCounts;

	// ミッションを受け取る.
	public Mission GetMission()
	{
		return this.mMission;
	}

	// クリアしたかどうかを受け取る.
	public bool IsClear()
	{
		return mIsClear;
	}

	// セットアップ.
	public void SetUp( Mission iMission )
	{
		this.mMission = iMission;

		this.mIsClear = false;

        // Counts the active categories first so the arrays are sized exactly; MeteorCounts needs
        // an entry for every colour below MAX.
        int aNumberOfCategory = 0;
		for (int i = 0; i < (int)MeteorColor.MAX; i++)
			if (mMission.MeteorCounts [i] > 0)
				aNumberOfCategory++;

		if( mMission.HardCount > 0 )
		{
			aNumberOfCategory++;
		}

        // IsKeepAlive returns the flag cached by Mission.SetUp, so that must have been called on
        // iMission first.
        mIsRemaining = !this.mMission.IsKeepAlive();

		mMeteorTypes	= new MeteorType[aNumberOfCategory];
		mMeteorColors	= new MeteorColor[aNumberOfCategory];
		mMeteorCounts	= new int[aNumberOfCategory];

		// The second pass fills entries in colour order with hard last: MeteorCounts 3, 0, 2 and
		// HardCount 1 give (NORMAL, colour 0, 3), (NORMAL, colour 2, 2) and (HARD, NONE, 1).
		aNumberOfCategory = 0;
		for( int i=0; i<(int)MeteorColor.MAX; i++ )
		{
			if( mMission.MeteorCounts[i] > 0 )
			{
				mMeteorTypes [aNumberOfCategory] = MeteorType.NORMAL;
				mMeteorColors[aNumberOfCategory] = (MeteorColor)i;
				mMeteorCounts[aNumberOfCategory] = mMission.MeteorCounts [i];
				aNumberOfCategory++;
			}
		}

		if( mMission.HardCount > 0 )
		{
			mMeteorTypes [aNumberOfCategory] = MeteorType.HARD;
			mMeteorColors[aNumberOfCategory] = MeteorColor.NONE;
			mMeteorCounts[aNumberOfCategory] = mMission.HardCount;
			aNumberOfCategory++;
		}

		var aPuzzleMenu	= ST_Singleton<PuzzleManager>.GetInstance().GetPuzzleMenu();
		aPuzzleMenu.SetTime( this.mMission.Seconds > 0.0f );

		if( this.mMission.IsKeepAlive() == true )
		{
			// コンティニューが生きている
			aPuzzleMenu.SetMissionKeep( this.mMission.Seconds );
		}

		if( this.mMission.IsMakeScore() == true )
		{
			// スコアを構築する
			aPuzzleMenu.SetMissionScore( this.mMission.Scores[0] );
		}

		this.UpdateUI();
	}

	// キープし続けて条件をクリアしているかどうかを受け取る.
	public bool IsClearKeepAlive()
	{
		return ST_Singleton<PuzzleManager>.GetInstance().GetTime() >= this.mMission.Seconds;
	}

	// スコア条件をクリアしているかどうかを受け取る.
	public bool IsClearMakeScore()
	{
		return ST_Singleton<PuzzleManager>.GetInstance().GetScore() >= mMission.Scores[0];
	}

	// ミッションに指定した隕石を消したかどうかを受け取る.
	public bool IsClearRemove( MeteorType iType, MeteorColor iColor )
	{
		// Checks only the first entry whose type and colour match; a pair with no entry returns
		// false.
		for( int i=0; i<mMeteorTypes.Length; i++ )
		{
			var aType = mMeteorTypes[i];
			if( aType != iType )
			{
				continue;
			}
				
			var aColor = mMeteorColors[i];
			if( aColor != iColor )
			{
				continue;
			}

			return mMeteorCounts[i] == 0;
		}
		return false;
	}

	// 隕石を消した.
	public void OnVanishMeteor( MeteorController iMeteor )
	{
		this.OnVanishMeteor( iMeteor.Type, iMeteor.Color );
	}

	// 隕石を消した.
	public void OnVanishMeteor( MeteorType iType, MeteorColor iColor )
	{
		// Only the first matching entry is lowered, never below zero, and the menu refreshes only
		// on a match; unmatched vanishes change nothing.
		for( int i=0; i<mMeteorTypes.Length; i++ )
		{
			if( mMeteorTypes[i] != iType || mMeteorColors[i] != iColor )
			{
				continue;
			}

			// 残りの数を減らす
			mMeteorCounts[i] = Mathf.Max( mMeteorCounts[i] - 1, 0 );

			var aPuzzleMenu = ST_Singleton<PuzzleManager>.GetInstance().GetPuzzleMenu();
			if( aPuzzleMenu != null )
			{
				aPuzzleMenu.UpdateMissionMeteors( this.mMeteorTypes, this.mMeteorColors, this.mMeteorCounts );
			}
			break;
		}
	}

	// 条件をクリアしているかを更新する.
	public void UpdateClear( bool iIsFromUpdate = false )
	{
		// mIsClear starts true and is cleared by any unmet time, score or quota goal. It survives
		// only when a time limit exists and has been reached; every other path sets it false, so a
		// mission without Seconds is never cleared here, only through SetClear.
		var aPuzzleManager	= ST_Singleton<PuzzleManager>.GetInstance();

		// 全クリアしている
		this.mIsClear = true;

		if( this.mMission.IsKeepAlive() == true && IsClearKeepAlive() == false )
		{
			this.mIsClear = false;
		}

		if( this.mMission.IsMakeScore() == true && this.IsClearMakeScore() == false )
		{
			this.mIsClear = false;
		}

		foreach( int aCount in this.mMeteorCounts )
		{
			if( aCount > 0 )
			{
				// まだ条件を満たしていない
				this.mIsClear = false;
				break;
			}
		}

        // 経過時間に達したらクリア
        if (mMission.Seconds > 0.0f && aPuzzleManager.GetTime() >= mMission.Seconds)
        {
            // The finish call is made only from Update; other callers just get the recomputed
            // mIsClear.
            if (iIsFromUpdate)
            {
                aPuzzleManager.MissionFinish(true, false, false);
            }
            return;
        }

        this.mIsClear = false;
		
		// まだ終わっていない
		var aMeteorManager = ST_Singleton<MeteorManager>.GetInstance();
		// With the field full, for example 100 weighted floating meteors against a capacity of
		// 100, Update ends the mission with MissionFinish(false, false, true).
		if( aMeteorManager != null &&
            aMeteorManager.GetFloatingCount() >= aMeteorManager.GetCapacity() )
		{
			// 空き領域がない
			if(iIsFromUpdate)
			{
				aPuzzleManager.MissionFinish(false,false,true);
			}
			return;
		}

    }


	// 初期化する.
	void Awake()
	{
		this.mMission = null;

		this.mIsClear = false;
		this.mIsRemaining = false;
		this.mIsTimeAlert = false;

		this.mMeteorTypes = null;
		this.mMeteorColors = null;
		this.mMeteorCounts = null;
	}

	// クリアしていたら更新しない
	void Update()
	{
		if( this.mMission == null )
		{
			return;
		}

		// Once clear, whether through UpdateClear or SetClear, no more UI updates or finish calls
		// happen.
		if( this.mIsClear == true )
		{
			return;
		}

		var aPuzzleManager	= ST_Singleton<PuzzleManager>.GetInstance();

		// プレイ中以外
		if( aPuzzleManager.IsPlaying() == false )
		{
			return;
		}

		// 中断中
		if( aPuzzleManager.IsPause() == true )
		{
			return;
		}

		this.UpdateUI();

		this.UpdateClear( true );
	}

	// UIを更新する.
	private void UpdateUI()
	{
		var aPuzzleManager = ST_Singleton<PuzzleManager>.GetInstance();
		var aPuzzleMenu	= aPuzzleManager.GetPuzzleMenu();
		if( aPuzzleMenu != null )
		{
			if( this.mMission.Seconds > 0 )
			{
				// 経過時間系の時間更新
				var aTime = aPuzzleManager.GetTime();
				aPuzzleMenu.UpdateTime( aTime, this.mMission.Seconds, this.mIsRemaining );

				// 残っている時間を考慮する
				var aRemainingTime = this.mMission.Seconds - aTime;
				// The alert fires once, at 30 seconds or less remaining, and the blink speed
				// doubles under 10 seconds. For Seconds 120: at time 95, 25 remain, so the alert
				// fires at speed 1; at 112, 8 remain and the speed is 2.
				if( this.mIsTimeAlert == false &&
				    aRemainingTime <= 30.0f )
				{
                    // 通知を作成する
					var aUIManager = ST_Singleton<ST_UIManager>.GetInstance();
                    aUIManager.Create<Transform>(this.mIsRemaining? "UI_Production_AlarmClockHurryUp": "UI_Production_AlarmClockKeepItUp");

					// 効果音を鳴らす
					var aSoundManager = ST_Singleton<ST_SoundManager>.GetInstance();
					aSoundManager.PlaySE( this.mIsRemaining? SE.TIME_ALERT_REMAINING: SE.TIME_ALERT );

					// フィードバック
					aPuzzleMenu.SetTimeAlert( true );
					this.mIsTimeAlert = true;
				}
				// アラートの早さ
				aPuzzleMenu.SetTimeAlertSpeed( aRemainingTime < 10 ? 2.0f: 1.0f );
            }

			if( this.mMeteorTypes.Length > 0 )
			{
				// 隕石を基準としたクリア状態の更新

				aPuzzleMenu.UpdateMissionMeteors( this.mMeteorTypes, this.mMeteorColors, this.mMeteorCounts );
			}
		}
	}

	// 強制的にクリアさせる
	public void SetClear( bool iIs )
	{
		this.mIsClear = iIs;
	}
}
