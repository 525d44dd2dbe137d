/*
 * A pooled effect that returns itself once its Animation and all child particle systems have
 * finished. PopFromPool remembers the pool it came from and PushToPool forgets it. When there is
 * no pool, as with an instance created outside a pool, it destroys itself when finished.
 */
using UnityEngine;


public class PooledOneShotObject : PooledObject
{
	private ObjectPool mReturnPool;
	private Animation mAnimation;

	public override void PopFromPool(ObjectPool iPool)
	{
		mReturnPool = iPool;

		// On a pop the clip is replayed only when it is set to play automatically.
		if ((mAnimation != null) && mAnimation.playAutomatically)
		{
			mAnimation.Play();
		}
	}

	public override void PushToPool(ObjectPool iPool)
	{
		mReturnPool = null;

		if (mAnimation != null)
		{
			mAnimation.Stop();
		}
	}

	private void Update()
	{
		bool aIsPlaying = false;

		if (mAnimation != null)
		{
			if (mAnimation.isPlaying)
			{
				aIsPlaying = true;
			}
		}

		if (!aIsPlaying)
		{
			foreach (ParticleSystem aParticle in GetComponentsInChildren<ParticleSystem>())
			{
				// Live particles keep the object alive after emission stops, so effects aren't cut
				// off.
				if (aParticle.isPlaying || (aParticle.particleCount > 0))
				{
					aIsPlaying = true;
					break;
				}
			}
		}

		if (aIsPlaying)
		{
			return;
		}

		if (mReturnPool != null)
		{
			// Return calls PushToPool, which clears mReturnPool, and then deactivates the object,
			// so this check doesn't run again.
			mReturnPool.Return(this);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	private void Awake()
	{
		mReturnPool = null;

		mAnimation = GetComponent<Animation>();
		
		ST_ObjectLinker aObjectLinker = GetComponent<ST_ObjectLinker>();
		if (aObjectLinker != null)
		{
			// When an ST_ObjectLinker is present, the Animation on the object its Create returns
			// replaces the one found on this object.
			mAnimation = aObjectLinker.Create().GetComponent<Animation>();
		}
	}
}
