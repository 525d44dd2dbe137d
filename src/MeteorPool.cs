/*
 * Holds the object pools for every meteor kind, with the normal, bomb and big pools indexed by
 * MeteorColor, and hands instances out or takes them back. Preparation loads each pool's prefab
 * from a folder picked by shape-change mode and, unless told not to, reserves instances with frame
 * yields between steps; Termination clears every prefab again. GetMeteor and ReturnMeteor share
 * one type, colour and size mapping, so an instance goes back to the pool it came from. The hard
 * model and two diamond parts have their own get and return pairs.
 */
using UnityEngine;

using System.Collections;

// 隕石のプール
public class MeteorPool : MonoBehaviour
{
	// 通常
	public ObjectPool[]		Normals;
	// 爆弾
	public ObjectPool[]		Bombs;
	// ブラックホール
	public ObjectPool		BlackHole;
	// ハード
	public ObjectPool		HardModel;
	// ダイヤ
	public ObjectPool		Diamond;
	public ObjectPool		Diamond001;
	public ObjectPool		Diamond002;
	// 轟音(ビック隕石)
	public ObjectPool[]		BigNormals;
	// UFO
	public ObjectPool		UFORequest;

	// セットアップ.
	public YieldInstruction Preparation( bool iIsNoReserved )
	{
		return StartCoroutine(PreparationProcess(iIsNoReserved));
	}

	// セットアップ.
	private IEnumerator PreparationProcess( bool iIsNoReserved )
	{
		// リソースを受け取る.
		ST_Resources	aResources		= ST_Singleton<ST_Resources>.GetInstance();
		// The folder is "Meteors/" or, in shape-change mode, "Meteors_Shape/", and each pool loads
		// the prefab at this prefix plus the pool object's name.
		string			aPathPreFix		= "Meteors";

		if (ST_Singleton<Game>.GetInstance().IsShapeChange())
		{
		    aPathPreFix += "_Shape";
		}
		
		aPathPreFix += "/";

		// 転送されているはずで、在庫をキープ
		foreach( var aPool in Normals )
		{
            // The prefab is set even when reservation is skipped, so every pool still gets a
            // Resource.
            aPool.Resource = aResources.Get<Transform>(aPathPreFix + aPool.name);

			// デバイストークン消失からの強制クエットから再開の場合はプールリザーブをしない
			if( iIsNoReserved == true )
			{
				continue;
			}
			
			// フリーズ対策で少しづつ間隔をあける
			yield return null;
			// Each normal colour pool reserves 30 instances; bomb pools below reserve 10, the hard
			// model 20, and the black hole and diamond pools 10 each.
			aPool.Reserve( 30 );
			yield return null;
		}
		
		// 転送されているはずで、在庫をキープ
		foreach( var aPool in Bombs )
		{
            aPool.Resource = aResources.Get<Transform>(aPathPreFix + aPool.name);
			
			// デバイストークン消失からの強制クエットから再開の場合はプールリザーブをしない
			if( iIsNoReserved == true )
			{
				continue;
			}

			// フリーズ対策で少しづつ間隔をあける
			yield return null;
			aPool.Reserve( 10 );
			yield return null;
		}

		// ブラックホール
		this.BlackHole.Resource = aResources.Get<Transform>(aPathPreFix + this.BlackHole.name);
		// When iIsNoReserved is true these steps only set the prefab, with no reserve and no
		// yield.
		if( iIsNoReserved == false )
		{
			// フリーズ対策で少しづつ間隔をあける
			yield return null;
			this.BlackHole.Reserve( 10 );
			yield return null;
		}

		// ハード
		this.HardModel.Resource = aResources.Get<Transform>(aPathPreFix + this.HardModel.name);
		if( iIsNoReserved == false )
		{
			// フリーズ対策で少しづつ間隔をあける
			yield return null;
			this.HardModel.Reserve( 20 );
			yield return null;
		}

		// ダイヤ
		this.Diamond.Resource = aResources.Get<Transform>(aPathPreFix + this.Diamond.name);
		if( iIsNoReserved == false )
		{
			// フリーズ対策で少しづつ間隔をあける
			yield return null;
			this.Diamond.Reserve( 10 );
			yield return null;
		}

		// ダイヤ001
		this.Diamond001.Resource = aResources.Get<Transform>(aPathPreFix + this.Diamond001.name);
		if( iIsNoReserved == false )
		{
			// フリーズ対策で少しづつ間隔をあける
			yield return null;
			this.Diamond001.Reserve( 10 );
			yield return null;
		}

		// ダイヤ002
		this.Diamond002.Resource = aResources.Get<Transform>(aPathPreFix + this.Diamond002.name);
		if( iIsNoReserved == false )
		{
			// フリーズ対策で少しづつ間隔をあける
			yield return null;
			this.Diamond002.Reserve( 10 );
			yield return null;
		}
		
		// ビッグ隕石
		foreach( var aPool in BigNormals )
		{
            // The big pools and UFORequest only get their prefab here; nothing is reserved for
            // them.
            aPool.Resource = aResources.Get<Transform>(aPathPreFix + aPool.name);

			if( iIsNoReserved == true )
			{
				continue;
			}

			// フリーズ対策で少しづつ間隔をあける
			yield return null;
		}
		
		// UFO
		this.UFORequest.Resource = aResources.Get<Transform>(aPathPreFix + this.UFORequest.name);
		if( iIsNoReserved == false )
		{
			// フリーズ対策で少しづつ間隔をあける
			yield return null;
		}

		yield return null;
	}
	
	// 終了する.
	public void Termination()
	{
		// Only the prefab references are dropped; the pool arrays must be non-null.
		foreach( var aPool in Normals )
		{
			aPool.Resource = null;
		}
		
		foreach( var aPool in Bombs )
		{
			aPool.Resource = null;
		}
		
		this.BlackHole.Resource = null;
		this.HardModel.Resource = null;
		this.Diamond.Resource = null;
		this.Diamond001.Resource = null;
		this.Diamond002.Resource = null;
		
		foreach( var aPool in BigNormals )
		{
			aPool.Resource = null;
		}

		this.UFORequest.Resource = null;
	}
	
	// 隕石を受け取る.
	public MeteorController GetMeteor( MeteorType iType, MeteorColor iColor, bool iIsBig )
	{
		// The colour value is used directly as an array index, so Normals, Bombs and BigNormals
		// must be ordered by MeteorColor. Big meteors exist only for NORMAL, HARD draws from the
		// same colour pool as NORMAL, and BLACK_HOLE, DIAMOND and UFO_REQUEST ignore colour. Any
		// unmapped type, or a big request for another type, returns null.
		int aIndex = (int)iColor;
		MeteorController aMeteor = null;
		if(iIsBig)
		{
			switch( iType )
			{
            case MeteorType.NORMAL:
				aMeteor = BigNormals[aIndex].Get<MeteorController>();
				break;
			}
		}
		else
		{
			switch( iType )
			{
			case MeteorType.NORMAL:
				aMeteor = Normals[aIndex].Get<MeteorController>();
				break;
			case MeteorType.HARD:
				aMeteor = Normals[aIndex].Get<MeteorController>();
				break;
			case MeteorType.BOMB:
				aMeteor = Bombs[aIndex].Get<MeteorController>();
				break;
			case MeteorType.BLACK_HOLE:
				aMeteor = BlackHole.Get<MeteorController>();
				break;
			case MeteorType.DIAMOND:
				aMeteor = Diamond.Get<MeteorController>();
				break;
			case MeteorType.UFO_REQUEST:
				aMeteor = UFORequest.Get<MeteorController>();
				break;
			}
		}
		return aMeteor;
	}
	
	// 隕石を返す.
	public void ReturnMeteor( MeteorController iMeteor )
	{
		// The pool is chosen from the instance's current Type, Color and IsBig, so these must
		// match what GetMeteor was given for it to reach its own pool; an unmapped combination is
		// returned nowhere.
		int aIndex = (int)iMeteor.Color;
		if(iMeteor.IsBig)
		{
			switch( iMeteor.Type )
			{
            case MeteorType.NORMAL:
				BigNormals[aIndex].Return( iMeteor );
				break;
			}
		}
		else
		{
			switch( iMeteor.Type )
			{
			case MeteorType.NORMAL:
				Normals[aIndex].Return( iMeteor );
				break;
			case MeteorType.HARD:
				Normals[aIndex].Return( iMeteor );
				break;
			case MeteorType.BOMB:
				Bombs[aIndex].Return( iMeteor );
				break;
			case MeteorType.BLACK_HOLE:
				BlackHole.Return( iMeteor );
				break;
			case MeteorType.DIAMOND:
				Diamond.Return( iMeteor );
				break;
			case MeteorType.UFO_REQUEST:
				UFORequest.Return( iMeteor );
				break;
			}
		}
	}

	// ハードを受け取る.
	public Transform GetHardModel()
	{
		// The transform must come back through ReturnHardModel, which finds the PooledObject
		// component on that same transform.
		return this.HardModel.Get<PooledObject>().transform;
	}
	
	// ハードを返す.
	public void ReturnHardModel( Transform iModel )
	{
		var aPooledObject = iModel.GetComponent<PooledObject>();
		HardModel.Return( aPooledObject );
	}

	// ダイヤ001を受け取る.
	public Transform GetDiamond001()
	{
		return this.Diamond001.Get<PooledObject>().transform;
	}
	
	// ダイヤ001を返す.
	public void ReturnDiamond001( Transform iModel )
	{
		var aPooledObject = iModel.GetComponent<PooledObject>();
		Diamond001.Return( aPooledObject );
	}

	// ダイヤ002を受け取る.
	public Transform GetDiamond002()
	{
		return this.Diamond002.Get<PooledObject>().transform;
	}

	// ダイヤ002を返す.
	public void ReturnDiamond002( Transform iModel )
	{
		var aPooledObject = iModel.GetComponent<PooledObject>();
		this.Diamond002.Return( aPooledObject );
	}
}
