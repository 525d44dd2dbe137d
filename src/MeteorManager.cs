/*
 * Keeps every meteor it spawns in one list, takes instances from the meteor pool held by
 * PuzzleManager, places them on a sphere of radius CreateRadius around the world origin, and on
 * removal spawns an impact or explosion effect. SetUp must run first: it sets stream or field
 * mode, the virus interval and the UFO spacing, then reserves effect pools over several frames.
 * Update, while play runs unpaused, periodically turns one floating normal meteor into a diamond.
 * FixedUpdate steps meteor physics and freezes part of a crowded field. GetFloatingCount and
 * GetCapacity give MissionController its full-field test.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Collections;

// 隕石の管理者
public class MeteorManager : ST_Singleton<MeteorManager>
{
    [System.Serializable]
    private class MeteorList : List<MeteorController>
    {
    }

    // 容量
    // 隕石ストリーム製作
    public int	Capacity2D;
    // フィールド
    public int	Capacity3D;

    // 隕石生成半径
    public float	CreateRadius;

    // 隕石生成速度
    public float	CreateVelocity;

    // 消去
    public ObjectPool	VanishPool;
    // 爆発
    public ObjectPool	ExplosionPool;
    // わくわくエフェクト
    public ObjectPool[]	VanishEffectPools;
    // 予約数
    public int[]		VanishEffectReserves;

    // 隕石のリスト
    private MeteorList	mMeteors;
    // 隕石ストリーム製作か
    private bool		mIsMeteorStream;
    // ウイルス間隔
    private float		mVirusSeconds;
    // UFOが来る数
    private int			mUFOCount;
    // UFOを生成した数
    private int			mUFOCreateCount;
    // タイマ
    private float		mSeconds;
    // 消滅数
    private int			mVanishCount;

    public static string GetIconPath( MeteorColor iColor )
    {
        return GetIconPath(iColor.ToString());
    }
    
    /// <summary>
    /// Builds a resource path from the colour name, adding "Shape_" in shape-change mode; for
    /// example RED becomes "MeteorIcons/Meteor_RED" or "MeteorIcons/Meteor_Shape_RED".
    /// </summary>
    public static string GetIconPath(string iColor)
    {
        string aPath = "MeteorIcons/Meteor_";
        if (ST_Singleton<Game>.GetInstance().IsShapeChange())
        {
            aPath += "Shape_";
        }
        
        return aPath + iColor;
    }

    // 容量を受け取る
    public int GetCapacity()
    {
        // Stream mode uses Capacity2D and field mode Capacity3D; MissionController ends the
        // mission once GetFloatingCount reaches this value.
        return mIsMeteorStream? Capacity2D: Capacity3D;
    }

    // 隕石のリストを受け取る
    public IEnumerable<MeteorController> GetMeteors()
    {
        // Returns the live list itself, so enumerating it while CreateMeteor or VanishMeteor runs
        // changes the collection under the enumerator.
        return mMeteors;
    }

    // セットアップ.
    public YieldInstruction SetUp( bool iIsMeteorStream, float iVirusSeconds, int iUFOCount )
    {
        mIsMeteorStream				= iIsMeteorStream;
        mVirusSeconds				= iVirusSeconds;
		mUFOCount					= iUFOCount;

		return StartCoroutine(SetUpProcess());
    }

    private IEnumerator SetUpProcess()
    {
        yield return VanishPool.ReserveAsync(32);
        yield return ExplosionPool.ReserveAsync(32);

        int aIndex = 0;
        // One effect pool is reserved per frame; VanishEffectReserves is read by the same index,
        // so it needs at least as many entries as VanishEffectPools.
        while(aIndex < VanishEffectPools.Length)
        {
            VanishEffectPools[aIndex].Reserve(VanishEffectReserves[aIndex]);
            yield return null;

            aIndex++;
        }
    }

    // フィールド中の隕石の数 ビッグ隕石は5カウント
    public int GetFloatingCount()
    {
        // Null entries and meteors that are not floating are skipped, and a big meteor weighs 5:
        // three small floating meteors, one big floating one and two settled ones sum to 3 + 5 =
        // 8.
        int aSum = 0;
        foreach( var aMeteor in mMeteors )
        {
            if( aMeteor == null )
            {
                continue;
            }

            if( aMeteor.IsFloating() == false )
            {
                continue;
            }

            aSum += aMeteor.IsBig? 5: 1;
        }

        return aSum;
    }

    public MeteorController CreateRandomColorMeteor( MeteorType iType )
    {
        return this.CreateRandomColorMeteor( iType, (int)MeteorColor.MAX );
    }

    // 指定した種類の隕石を作成する
    public MeteorController CreateRandomColorMeteor( MeteorType iType, int iColorCount )
    {
        return this.CreateRandomColorMeteor( iType, iColorCount, this.GetRandomPosition(), false );
    }

    /// <summary>
    /// Random.Range with ints excludes the upper bound and Mathf.Min caps it at MAX, so iColorCount
    /// 3 gives colour index 0, 1 or 2, and 10 acts as MAX.
    /// </summary>
    public MeteorController CreateRandomColorMeteor( MeteorType iType, int iColorCount, Vector3 iPosition, bool iIsBig = false )
    {
        // 色をランダムに決める
        MeteorColor aColor = (MeteorColor)(Random.Range( 0, Mathf.Min( iColorCount, (int)MeteorColor.MAX ) ));

        // 指定した種類の隕石を作成する
        return this.CreateMeteor( iType, aColor, iPosition, iIsBig );
    }

    // 指定した種類の隕石を作成する
    public MeteorController CreateMeteor( MeteorType iType, MeteorColor iColor, bool iIsBig = false)
    {
        return this.CreateMeteor(iType, iColor, GetRandomPosition(), iIsBig);
    }
    /// <summary>
    /// Takes a pooled instance, parents it under the scene root, places it with no rotation, sets
    /// it up and adds it to the list that GetFloatingCount, Update and FixedUpdate walk. The pool
    /// maps the big flag only for NORMAL and returns null for pairs it does not map, so callers
    /// must pass a type and size it handles.
    /// </summary>
    public MeteorController CreateMeteor( MeteorType iType, MeteorColor iColor, Vector3 iPosition, bool iIsBig = false )
    {
        // 隕石を作成する.
        ST_SceneManager aSceneManager = ST_Singleton<ST_SceneManager >.GetInstance();
        MeteorController aMeteor = ST_Singleton<PuzzleManager>.GetInstance().GetMeteorPool().GetMeteor( iType, iColor, iIsBig );

        var aTransform = aMeteor.transform;
        aTransform.parent = aSceneManager.GetSceneRoot();
        aTransform.position = iPosition;
        aTransform.rotation = Quaternion.identity;

        // セットアップする.
        aMeteor.SetUp( iType, false );

        // リストに新規隕石を設定する.
        mMeteors.Add( aMeteor );

        return aMeteor;
    }

    public void VanishMeteor(ScoreCalculator iCalculator, MeteorController iMeteor)
    {
        mMeteors.Remove(iMeteor);

        // The meteor has already left the list; without a calculator no effect is spawned and
        // mVanishCount is not raised, so the UFO schedule does not advance.
        if( iCalculator == null )
        {
            return;
        }

        Vector3 aPosition = iMeteor.transform.position;

        ST_SceneManager aSceneManager = ST_Singleton<ST_SceneManager>.GetInstance();
        VanishBase aVanish = null;
        if( iMeteor.Type == MeteorType.BOMB )
        {
            aVanish = ExplosionPool.Get<VanishExplosion>();
        }
        else
        {
            aVanish = VanishPool.Get<VanishImpact>();
        }

        aVanish.transform.parent = aSceneManager.GetSceneRoot();
        aVanish.transform.localPosition = aPosition;
        aVanish.SetUp(iCalculator, iMeteor);

        mVanishCount++;
    }

    public MeteorController GetUFOMeteor()
    {
		// プレイ中ではない
		if( ST_Singleton<PuzzleManager>.GetInstance().IsPlaying() == false )
		{
			return null;
		}

        if(mUFOCount == 0)
        {
            return null;
        }

        // The n-th UFO needs mVanishCount + 1 to reach mUFOCount * n. With mUFOCount 10 the first
        // comes once 9 meteors have vanished with effects and the second once 19 have; at most one
        // is made per call.
        if(mVanishCount+1 < mUFOCount*(mUFOCreateCount+1))
        {
            return null;
        }

        mUFOCreateCount++;
        
        return CreateMeteor(MeteorType.UFO_REQUEST, MeteorColor.NONE, false);
    }

    // 初期化する.
    protected override void Initialize()
    {
        mMeteors			= new MeteorList();
        mIsMeteorStream     = false;
        mVirusSeconds       = 0.0f;
        mUFOCount           = 0;
        mUFOCreateCount     = 0;
        mSeconds            = 0.0f;
        mVanishCount        = 0;
    }

    // 終了したとき.
	void OnDestroy()
    {
        // リストを破棄する.
        if( this.mMeteors != null )
        {
            this.mMeteors.Clear();
            this.mMeteors = null;
        }
    }

    // 更新する.
	void Update() 
    {
		PuzzleManager aPuzzleManager = ST_Singleton<PuzzleManager>.GetInstance();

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

        // ウイルス隕石に変えられる
        if( this.mVirusSeconds > 0 )
        {
            // When the timer passes the interval, the first NORMAL floating meteor found from a
            // random start becomes a diamond; if none qualifies the interval is still spent.
            if( mSeconds >= this.mVirusSeconds )
            {
                int aCount = this.mMeteors.Count;
                // With an empty list the loop body never runs, so the modulo below is never
                // evaluated with a zero count.
                int aStartIndex = Random.Range(0, aCount);
                for(int i=0; i<aCount; i++)
                {
                    // The index wraps around the list; with 5 meteors and start 3 the order is 3,
                    // 4, 0, 1, 2.
                    var aMeteor = this.mMeteors[(aStartIndex + i) % aCount];
                    if( aMeteor.Type != MeteorType.NORMAL )
                    {
                        continue;
                    }

                    if( aMeteor.IsFloating() == false )
                    {
                        continue;
                    }

                    aMeteor.ChangeToDiamond();
                    break;
                }

                // Subtracting keeps the overshoot: with a 5 second interval and mSeconds at 5.02,
                // mSeconds drops to 0.02, and nothing is added on this frame.
                mSeconds -= this.mVirusSeconds;
            }
            else
            {
                mSeconds += ST_Singleton<ST_Time>.GetInstance().GetDeltaTime();
            }
        }
    }
    
	// 一定間隔更新する.
	void FixedUpdate()
	{
        if (this.mIsMeteorStream == true )
        {
			foreach( MeteorController aMeteor in mMeteors )
			{
				aMeteor.FixedUpdate_Stream();
			}
            return;
        }

        var aCameraTransform = ST_Singleton<CameraController>.GetInstance().GetCamera().transform;
        var aCameraPosition = aCameraTransform.position;

		// Outside play, or while the weighted floating count is under 100, every meteor is made
		// non-kinematic and stepped with the camera position.
		if(
             ST_Singleton<PuzzleManager>.GetInstance().IsPlaying() == false
          || this.GetFloatingCount() < 100
          )
        {
            // 更新.
            foreach (var aMeteor in this.mMeteors)
            {
                var aRigidbody = aMeteor.rigidbody;

                if (aRigidbody.isKinematic)
                {
                    aRigidbody.isKinematic = false;
                }

                aMeteor.FixedUpdate_Custom(aCameraPosition);
            }
		}
		else
		{
            var aPlanet = ST_Singleton<PuzzleManager>.GetInstance().GetPlanet();
            if (aPlanet == null)
            {
                return;
            }

        	var aForward		= aCameraTransform.forward;
			var aPlanetPosition	= aPlanet.transform.position;

            // 更新.
            foreach (var aMeteor in this.mMeteors)
            {
                var aRigidbody = aMeteor.rigidbody;

                // A floating meteor freezes when its direction from the planet lies within about
                // 72.5 degrees of the camera's forward vector (dot above 0.3): a direction equal
                // to forward gives 1 and freezes, one at right angles gives 0 and keeps moving.
                // Meteors that are not floating never freeze, and frozen ones skip
                // FixedUpdate_Custom.
                var aIsFrozen = aMeteor.IsFloating() &&
                                Vector3.Dot(aForward, (aRigidbody.position - aPlanetPosition).normalized) > 0.3f;

                if (aIsFrozen)
                {
                    if (!aRigidbody.isKinematic)
                    {
                        aRigidbody.isKinematic = true;
                    }
                    continue;
                }

                if (aRigidbody.isKinematic)
                {
                    aRigidbody.isKinematic = false;
                }

                aMeteor.FixedUpdate_Custom(aCameraPosition);
            }
        }
	}

    // ランダムな位置を受け取る
    private Vector3 GetRandomPosition()
    {
        // クォータニオンを作成する.
		var aQuaternion	= Quaternion.Euler(Random.Range( 0.0f, 360.0f ),
                                           Random.Range( 0.0f, 360.0f ),
                                           Random.Range( 0.0f, 360.0f ) );
        
        // 位置を受け取る
        return aQuaternion * (Vector3.forward * this.CreateRadius);
    }

}
