/*
 * Shows scheduled meteor waves as icons that slide along a gauge, and launches each wave when its
 * icon arrives. WaveController calls RegisterPoint with the wave's size, spot count, meteor count
 * and lead time. Update moves the icons and counts their time down unless play is paused or the
 * wave controller is stopped. UpdatePoint calls WaveController.Generate once a point's time
 * reaches zero, and the alert buttons use AlertColor while the meteor-fall production object
 * exists.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class UI_WaveBar : MonoBehaviour
{
	/// <summary>
	/// Lead time in seconds that a registered wave spends on the bar; WaveController offsets its
	/// countdowns by this value.
	/// </summary>
	public const float TIME_MAX = 10.0f;
	const int REGISTER_MAX = 16;

	public	Transform			Gauge;
	public	Transform			StartPoint;
	public	Transform			FinishPoint;
	public	Transform			FallLocator;
	public	Color				AlertColor;
	public	UIButton[]			AlertTarget;
	
	private	PointList			mPoints;
	private	Transform			mFallProduction;
	private	bool				mIsAlert;
	
	public void RegisterPoint( bool iIsBig, int iSpot, int iCount, float iSeconds )
	{
		Point aPoint = new Point();
		aPoint.IsBig = iIsBig;
		aPoint.RemainingTime = iSeconds;
		aPoint.Spot = iSpot;
		aPoint.Count = iCount;
		aPoint.IsGenerate = false;
		aPoint.Icon = null;
		string aPath = "MeteorIcons/Wave_" + (iIsBig ? "001" : "000");
		aPoint.Icon = ST_Singleton< ST_UIManager >.GetInstance().Create< Transform >( aPath, Gauge );
		mPoints.Add( aPoint );
		UpdatePoint( aPoint, false );
	}

	private void Awake()
	{
		mPoints = new PointList();
		mFallProduction = null;
		mIsAlert = false;
	}
	
	private void Update()
	{
		PuzzleManager aPuzzleManager = ST_Singleton< PuzzleManager >.GetInstance();
		WaveController aWaveController = aPuzzleManager.GetWave();
		bool aIsPause = ( !aPuzzleManager.IsPlaying() || aPuzzleManager.IsPause() || aWaveController.IsStop() );
		float aDeltaTime = ST_Singleton< ST_Time >.GetInstance().GetDeltaTime();
		foreach( var aPoint in mPoints )
		{
			if( aPoint == null )
			{
				continue;
			}
			// The point is updated before its time is reduced, so a point that reaches zero this
			// frame launches on the next unpaused frame.
			UpdatePoint( aPoint, aIsPause );
			if( aIsPause == false )
			{
				aPoint.RemainingTime = Mathf.Max( aPoint.RemainingTime - aDeltaTime, 0.0f );
			}
		}
		// Points are dropped only when their icon compares equal to null, as a destroyed Unity
		// object does, so launched points stay until then.
		mPoints.RemoveAll( (iPoint) => { return iPoint.Icon == null; } );
		if( mFallProduction != null )
		{
			if( mIsAlert == false )
			{
				foreach( var aButton in AlertTarget )
				{
					aButton.SetColor( AlertColor );
				}
				mIsAlert = true;
			}
		}
		else
		{
			if( mIsAlert == true )
			{
				foreach( var aButton in AlertTarget )
				{
					aButton.SetColor( Color.gray );
				}
				mIsAlert = false;
			}
		}
	}

	private void UpdatePoint( Point iPoint, bool iIsPause )
	{
		if( iPoint.IsGenerate == false )
		{
			// The fraction of TIME_MAX left picks the position: 10 s or more sits at StartPoint, 5
			// s sits halfway and 0 s sits at FinishPoint.
			Vector3 aPosition = Vector3.Lerp( FinishPoint.localPosition, StartPoint.localPosition, Mathf.Min( iPoint.RemainingTime / TIME_MAX, 1.0f ) );
			iPoint.Icon.localPosition = aPosition;
			// Setting IsGenerate below makes this fire once per point, and a paused bar never
			// launches a point even when its time is zero.
			if( iIsPause == false && iPoint.RemainingTime == 0.0f )
			{
				WaveController aWaveController = ST_Singleton< PuzzleManager >.GetInstance().GetWave();
				if( aWaveController != null )
				{
					aWaveController.Generate( iPoint.IsBig, iPoint.Spot, iPoint.Count );
				}
				mFallProduction = ST_Singleton< ST_UIManager >.GetInstance().Create< Transform >( "UI_Production_MeteorFall", FallLocator );
				ST_Singleton< ST_SoundManager >.GetInstance().PlaySE<SE>( SE.FALL_ALERT );
				iPoint.Icon.parent = FinishPoint;
				iPoint.Icon.animation.Play( "UI_MeteorIcon_GenerateWave" );
				iPoint.Icon.GetComponent<UIButton>().SetColor( AlertColor );
				iPoint.IsGenerate = true;
			}
		}
	}
	
	[System.Serializable]
	private class Point
	{
		public	  bool		IsBig;
		public	  float		RemainingTime;
		public	  int		Spot;
		public	  int		Count;
		public	  bool		IsGenerate;
		public	  Transform	Icon;
	}

	[System.Serializable]
	private class PointList : List< Point > {}

}
