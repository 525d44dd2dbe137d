/*
 * Pooled trigger volume that passes each meteor it touches to a subclass's OnVanish once, then
 * retires after two frames. Popping it from a pool clears the calculator and source meteor and
 * starts the retire coroutine, so the owner calls SetUp afterwards to supply them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class VanishBase : PooledObject
{
	private ObjectPool					mReturnPool;
	private	ScoreCalculator				mCalculator;
	private	MeteorController			mMeteor;
	/// <summary>
	/// Meteors this use has already passed to OnVanish; the set is reset on every pop and push.
	/// </summary>
	private	HashSet< MeteorController >	mMeteors;

	public	void				SetUp( ScoreCalculator iCalculator, MeteorController iMeteor )
	{
		mCalculator = iCalculator;
		mMeteor = iMeteor;
	}
	
	public  ScoreCalculator		GetCalculator(){ return mCalculator; }
	public  MeteorController	GetMeteor(){ return mMeteor; }
	
	public override void PopFromPool( ObjectPool iPool )
	{
		mReturnPool = iPool;
		mCalculator = null;
		mMeteor = null;
		mMeteors = new HashSet< MeteorController >();
		StartCoroutine( WaitFrameAndDestroy() );
	}

	public override void PushToPool( ObjectPool iPool )
	{
		mReturnPool = null;
		mCalculator = null;
		mMeteor = null;
		mMeteors = new HashSet< MeteorController >();
	}

	private void Awake()
	{
		mReturnPool = null;
		mCalculator = null;
		mMeteor = null;
		mMeteors = null;
	}

	private IEnumerator WaitFrameAndDestroy()
	{
		yield return null; // Warning: インスペクタ上では非表示でも、フラグを操作していないのでやってくる
		yield return null; // 撤退アニメ中にさらに衝突したりするのでさらに 1F 待ってみる
		if( mReturnPool != null )
		{
			mReturnPool.Return( this );
		}
		else
		{
			Destroy( gameObject ); // スタートボタンが押された場合は手に入っているべきスコアはすべて得ているので、こっそり消しておく
		}
	}

	private void OnTriggerEnter( Collider iCollider )
	{
		Rigidbody aRigidbody = iCollider.attachedRigidbody;
		if( aRigidbody == null )
		{
			return;
		}
		var aMeteor = aRigidbody.GetComponent< MeteorController >();
		if( aMeteor == null )
		{
			return;
		}
		if( aMeteor.IsVanish() == true )
		{
			return;
		}
		// A meteor that already has a nonzero score is left alone.
		if( aMeteor.GetScore() != 0 )
		{
			return;
		}
		if( mMeteors.Contains( aMeteor ) == true )
		{
			return;
		}
		OnVanish( aMeteor );
		mMeteors.Add( aMeteor );
	}
	
	protected abstract void OnVanish( MeteorController iMeteor );

}
