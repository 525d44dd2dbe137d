/*
 * Schedules meteor waves and spawns them. SetUp loads a Wave and builds cumulative thresholds for
 * HARD, DIAMOND and chameleon meteors. While play runs and SetStop has not halted it, Update
 * counts down two timers, one for normal waves and one for big waves. RegisterPoints turns each
 * expired timer into a point on the UI wave bar with TIME_MAX seconds of lead. The bar calls
 * Generate when that point arrives, and Generate places meteors either in a stream formation or in
 * clusters around random spots.
 */
using UnityEngine;
using System;
using System.Linq;

[Serializable]
public class Wave
{
	public float	Span;
	public int		Spot;
	public int		Count;
	public float	HardRate;
	public float	DiamondRate;
	public float	ChameleonRate;
	public float	BigSpan;
	public int		BigSpot;
	public int		BigCount;
}

public class WaveController : MonoBehaviour
{
	/// <summary>
	/// Rotation about Z by MeteorBox.ANGLE, applied to every position in the stream formation.
	/// </summary>
	private static readonly Quaternion STREAM_ROTATION = Quaternion.AngleAxis( MeteorBox.ANGLE, Vector3.forward );
	const int	COUNT_X				= 3;
	const int	COUNT_Y				= 3;
	const int	COUNT_Z				= 3;
	const int	TABLE_SIZE			= 10000;
	/// <summary>
	/// Not used.
	/// </summary>
	const int	KEEP_METEOR_COUNT	= 100;
	const int HORIZONTAL_COUNT = 7;

	private int  mColorCount;
	private bool mIsMeteorStream;
	private Wave mWave;
	private bool mIsStop;
	private float 	mSeconds;
	private float 	mBigSeconds;
	private int mNormalCount;
	private int mHardCount;
	private int mDiamondCount;
	private Vector3[] mPoints;

	public void SetStop( bool iIs ){ mIsStop = iIs; }
	public bool IsStop(){ return mIsStop; }

	public void SetUp( bool iIsMeteorStream, Wave iWave )
	{
		mWave = iWave;
		mIsMeteorStream = iIsMeteorStream;
		mIsStop = false;
		// Starting TIME_MAX early makes waves land at Span, 2·Span and so on after SetUp. With
		// Span 4 the countdown starts at −6, so points go in at once with 4 s and 8 s left.
		mSeconds = mWave.Span - UI_WaveBar.TIME_MAX; // 最初はすぐ出ないといけないので変更
		mBigSeconds = mWave.BigSpan - UI_WaveBar.TIME_MAX; // 最初はすぐ出ないといけないので変更
		int aHard = (int)( TABLE_SIZE * mWave.HardRate );
		int aDiamond = (int)( TABLE_SIZE * mWave.DiamondRate );
		int aChameleon = (int)( TABLE_SIZE * mWave.ChameleonRate );
		// The thresholds split the range 0 to 9999. Rates of 0.1, 0.05 and 0.05 give 8000, 9000
		// and 9500, so rolls below 8000 are NORMAL, below 9000 HARD, below 9500 DIAMOND, and the
		// rest chameleon.
		mNormalCount  = TABLE_SIZE - ( aHard + aDiamond + aChameleon );
		mHardCount = mNormalCount + aHard;
		mDiamondCount = mHardCount + aDiamond;
		// Registers any wave that is already due, so the first points appear without waiting a
		// frame.
		RegisterPoints();
	}

	public void Generate( bool iIsBig, int iSpot, int iCount )
	{
		var aPuzzleManager = ST_Singleton< PuzzleManager >.GetInstance();
		var aMeteorManager = ST_Singleton< PuzzleManager >.GetInstance().GetMeteorManager();
		int aColorCount = aPuzzleManager.GetColorCount();
		if( mIsMeteorStream == true )
		{
			// Stream waves place iSpot·iCount meteors in columns of HORIZONTAL_COUNT, spaced 0.9
			// apart starting from x = 12.
			int aCount = iSpot * iCount;
			for( int i = 0; i < aCount; ++i )
			{
				int aRow = ( i % HORIZONTAL_COUNT );
				Vector3 aAt = ( Vector3.right * ( 12.0f + 0.9f * ( i / HORIZONTAL_COUNT ) ) );
				// Rows alternate about y = 0: rows 0 to 6 give 0, −0.9, 0.9, −1.8, 1.8, −2.7 and
				// 2.7. For example, i = 9 lands at (12.9, 0.9) before rotation.
				aAt += ( Vector3.up * ( 0.9f * ( ( aRow + 1 ) / 2 * ( aRow % 2 == 0 ? 1 : -1 ) ) ) );
				aAt = STREAM_ROTATION * aAt;
				var aMeteorType = MeteorType.NORMAL;
				bool aIsChameleon = false;
				// Big waves skip the roll, so their meteors are always NORMAL.
				if( iIsBig == false )
				{
					int aRandom = UnityEngine.Random.Range( 0, TABLE_SIZE );
					if( aRandom >= mDiamondCount )
					{
						aIsChameleon = true;
						aMeteorType = MeteorType.NORMAL;
					}
					else if( aRandom >= mHardCount )
					{
						aMeteorType = MeteorType.DIAMOND;
					}
					else if( aRandom >= mNormalCount )
					{
						aMeteorType = MeteorType.HARD;
					}
				}
				var aWaveMeteor = aMeteorManager.CreateRandomColorMeteor( aMeteorType, aColorCount, aAt, iIsBig );
				if( aIsChameleon == true )
				{
					// The chameleon component is added to this controller's object and given the
					// meteor.
					gameObject.AddComponent< ChameleonController >().SetUp( aWaveMeteor );
				}
			}
		}
		else
		{
			for( int k = 0; k < iSpot; ++k )
			{
				Vector3 aRotation = new Vector3( UnityEngine.Random.Range( 0.0f, 360.0f ), UnityEngine.Random.Range( 0.0f, 360.0f ), UnityEngine.Random.Range( 0.0f, 360.0f ) );
				// Each spot starts CreateRadius above the origin and is turned by a random
				// rotation, which scatters spots over a sphere.
				Vector3 aSpotAt = Vector3.up * aMeteorManager.CreateRadius;
				Quaternion aSpotRotation = Quaternion.Euler( aRotation );
				Vector3 aStart = aSpotRotation * aSpotAt;
				for( int i = 0; i < iCount; ++i )
				{
					var aMeteorType = MeteorType.NORMAL;
					bool aIsChameleon = false;
					// Meteors take the 27 grid points in turn, repeating after 27, turned with the
					// spot.
					Vector3 aAt = mPoints[ i % mPoints.Length ];
					if( iIsBig == false )
					{
						int aRandom = UnityEngine.Random.Range( 0, TABLE_SIZE );
						if( aRandom >= mDiamondCount )
						{
							aIsChameleon = true;
							aMeteorType = MeteorType.NORMAL;
						}
						else if( aRandom >= mHardCount )
						{
							aMeteorType = MeteorType.DIAMOND;
						}
						else if( aRandom >= mNormalCount )
						{
							aMeteorType = MeteorType.HARD;
						}
					}
					var aWaveMeteor = aMeteorManager.CreateRandomColorMeteor( aMeteorType, aColorCount, aStart + ( aSpotRotation * aAt ), iIsBig );
					if( aIsChameleon == true )
					{
						gameObject.AddComponent< ChameleonController >().SetUp( aWaveMeteor );
					}
					// Only a spot's first meteor quakes, and only when the spot has 20 or more
					// meteors.
					aWaveMeteor.SetQuake( ( i == 0 && ( iCount >= 20 ) ) );
				}
			}
		}
	}

	private void Awake()
	{
		mWave = null;
		mIsStop = false;
		mSeconds = 0.0f;
		mBigSeconds = 0.0f;
		mNormalCount = 0;
		mHardCount = 0;
		mDiamondCount = 0;
		// Builds a 3×3×3 grid with 1.6 spacing: y is 0, 1.6 and 3.2, while x and z are −2.4, −0.8
		// and 0.8, indexed with z changing fastest.
		mPoints = new Vector3[ COUNT_X * COUNT_Y * COUNT_Z ];
		float aUnit = 1.6f;
		var aPoint = Vector3.zero;
		int aIndex = 0;
		for( int y = 0; y < COUNT_Y; ++y )
		{
			aPoint.y = aUnit * y;
			for( int x = 0; x < COUNT_X; ++x )
			{
				aPoint.x = -( aUnit * COUNT_X * 0.5f ) + ( aUnit * x );
				for( int z = 0; z < COUNT_Z; ++z )
				{
					aPoint.z = -( aUnit * COUNT_Z * 0.5f ) + ( aUnit * z );
					mPoints[ aIndex ] = aPoint;
					++aIndex;
				}
			}
		}
	}
	
	private void Update()
	{
		var aPuzzleManager = ST_Singleton< PuzzleManager >.GetInstance();
		if( aPuzzleManager.IsPlaying() == false )
		{
			return;
		}
		if( aPuzzleManager.IsPause() == true )
		{
			return;
		}
		if( mIsStop == true )
		{
			return;
		}
		// Registration runs before the countdown drops, so a timer that goes below zero is
		// registered on the next frame, with its overshoot taken off the lead.
		RegisterPoints();
		float aDeltaTime = ST_Singleton< ST_Time >.GetInstance().GetDeltaTime();
		mSeconds -= aDeltaTime;
		mBigSeconds -= aDeltaTime;
	}

	private void RegisterPoints()
	{
		// Without a puzzle menu nothing is registered while the timers keep running, so the loops
		// below catch up once the menu exists.
		var aPuzzleMenu = ST_Singleton< PuzzleManager >.GetInstance().GetPuzzleMenu();
		if( aPuzzleMenu == null )
		{
			return;
		}
		var aBar = aPuzzleMenu.WaveBar;
		while( mSeconds <= 0.0f ) // 現在の処理だとフレームレートが低いプレイヤーはかなり後に表示されるが、それはしょうがないかなと
		{
			// Passing TIME_MAX plus the negative overshoot keeps arrival on schedule: a timer at
			// −0.02 registers with 9.98 s.
			float aSeconds = UI_WaveBar.TIME_MAX + mSeconds;
			aBar.RegisterPoint( false, mWave.Spot, mWave.Count, aSeconds );
			// Span must be positive for this loop to end.
			mSeconds += mWave.Span;
		}
		// Big waves are scheduled only when BigSpan is positive.
		if( mWave.BigSpan > 0.0f )
		{
			while( mBigSeconds <= 0.0f ) // 現在の処理だとフレームレートが低いプレイヤーはかなり後に表示されるが、それはしょうがないかなと
			{
				float aSeconds = UI_WaveBar.TIME_MAX + mBigSeconds;
				aBar.RegisterPoint( true, mWave.BigSpot, mWave.BigCount, aSeconds );
				mBigSeconds += mWave.BigSpan;
			}
		}
	}
}
