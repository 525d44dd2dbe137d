/*
 * Volcano model that erupts a hard meteor from its crater at random intervals. Volcano holds the
 * orientation and the interval range; SetUp applies them and starts the first countdown. Update
 * counts down only while the puzzle is playing. When the countdown reaches zero, a coroutine plays
 * the eruption and, one second later, launches a floating HARD meteor outward.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class Volcano
{
	public float AngleX;
	public float AngleY;
	public float SpanMin;
	public float SpanMax;
}

public class VolcanoController : MonoBehaviour
{
	/// <summary>
	/// Name of the child bone used as the crater; Awake takes the first transform with this name.
	/// </summary>
	const string CRATER_NAME = "bone_sub";
	const string ANIMATION_IDLING = "Idling001";
	const string ANIMATION_ACTION = "Action001";
	const float SPEED = 3.0f;

	private Animation					mAnimation;
	private Transform					mCrater;
	private Volcano						mVolcano;
	private float						mSeconds;
	
	public void SetUp( Volcano iVolcano )
	{
		mVolcano = iVolcano;
		// Random.Range with floats can return either bound, so a SpanMin of 0 can make the volcano
		// erupt almost at once.
		mSeconds = UnityEngine.Random.Range( mVolcano.SpanMin, mVolcano.SpanMax );
		transform.localRotation = Quaternion.Euler( mVolcano.AngleX, mVolcano.AngleY, 0.0f );
	}
	
	public void Explosion()
	{
		StartCoroutine( ExplosionProcess() );
	}

	private IEnumerator ExplosionProcess()
	{
		var aPuzzleManager = ST_Singleton< PuzzleManager >.GetInstance();
		var aMeteorManager = aPuzzleManager.GetMeteorManager();
		Transform aExplosion = ST_Singleton< ST_Resources >.GetInstance().Get< Transform >( "Effects/Explosion_002" );
		ST_Unity.Instantiate< Transform >( aExplosion, mCrater );
		aExplosion = null;
		mAnimation.Play( ANIMATION_ACTION );
		// WaitForSeconds uses Unity's scaled time, not ST_Time.
		yield return new WaitForSeconds( 1.0f );
		var aMeteor = aMeteorManager.CreateRandomColorMeteor( MeteorType.HARD, aPuzzleManager.GetColorCount(), mCrater.position, false );
		aMeteor.SetFloating( true );
		ST_Singleton< ST_SoundManager >.GetInstance().PlaySE<SE>( SE.VOLCANO );

		var aDirection = mCrater.position.normalized;
		// The velocity points away from the world origin through the crater, at SPEED units per
		// second.
		aMeteor.rigidbody.velocity = aDirection * SPEED;
	}
	
	private void Awake()
	{
		mAnimation = null;
		mCrater = null;
		mVolcano = null;
		mSeconds = 0.0f;
		var aLinker = GetComponent< ST_ObjectLinker >();
		Transform aRoot = aLinker.Create();
		mAnimation = aRoot.GetComponentInChildren< Animation >();
		mAnimation.Play( ANIMATION_IDLING );
		foreach( var aTransform in aRoot.GetComponentsInChildren< Transform >() )
		{
			if( aTransform.name == CRATER_NAME )
			{
				mCrater = aTransform;
				break;
			}
		}
	}
	
	private void Update()
	{
		if( mAnimation.isPlaying == false )
		{
			mAnimation.Play( ANIMATION_IDLING );
		}
		// Before SetUp runs, the volcano only idles and never erupts.
		if( mVolcano == null )
		{
			return;
		}
		if( ST_Singleton< PuzzleManager >.GetInstance().IsPlaying() == false )
		{
			return;
		}
		// Mathf.Max below clamps the countdown to exactly 0, so the eruption fires on the frame
		// after the time runs out.
		if( mSeconds == 0.0f )
		{
			Explosion();
			mSeconds = UnityEngine.Random.Range( mVolcano.SpanMin, mVolcano.SpanMax );
		}
		else
		{
			mSeconds = Mathf.Max( mSeconds - ST_Singleton< ST_Time >.GetInstance().GetDeltaTime(), 0.0f );
		}
	}
}
