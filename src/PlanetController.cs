/*
 * Spins the planet's generated Locator child about mAxis, and the Binder child under it gives the
 * camera a bind point that orbits with the planet. SetUp must run before anything moves, because
 * Update returns while mRotations is null. While the puzzle is playing and more than one rotation
 * is given, Update switches to a randomly weighted rotation after each one's Seconds, then shows a
 * UI cue and plays a sound. FixedUpdate pulls the tracked meteors toward the planet's rigidbody.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(SphereCollider))]
public class PlanetController : MonoBehaviour
{
	/// <summary>
	/// BASED_SPEED scales both the rotation in degrees per second and the pull force on meteors.
	/// </summary>
	private const float BASED_ZOOM = 5.2f;
	private const float BASED_SPEED = 3.0f;
	private const float RADIUS = 1f;
	private Transform mTransform;
	private SphereCollider mCollider;
	private Transform mLocator;
	private Transform mBinder;
	private Vector3 mAxis;
	private float mAngle;
	[Serializable]
	private class MeteorList : List<MeteorController>
	{
	}
	private MeteorList mMeteors;
	private Rotation[] mRotations;
	private int mRotationIndex;
	private float mRotationSeconds;

	public float GetRadius()
	{
		// The collider radius is 1 in local space, so the x scale is taken as the world radius
		// (assuming uniform scale).
		return mTransform.localScale.x;
	}

    public void SetUp(Rotation[] iRotations)
    {
        Stage.Level aLevel = PuzzleManager.GetInstance().GetLevel();
        mRotations = iRotations;
        mAngle = 0f;

        // 回転軸を Z+ 上に置いた時の横回転を抑制したいので、その補正
        Quaternion aCameraRotation = Quaternion.identity;
        // A Y component keeps the default view and only flips it by 180 degrees about Z when it is
        // negative. A purely horizontal axis such as (1,0,0) turns up onto the axis instead.
        if(aLevel.Axis.y != 0f)
        {
	        if(aLevel.Axis.y < 0f)
	        {
	            aCameraRotation = Quaternion.AngleAxis(180, Vector3.forward);
	        }
        }
        else
        {
            aCameraRotation = Quaternion.FromToRotation(Vector3.up, aLevel.Axis);
        }

        // 外から見た視界内に惑星を収めたいので、その補正
        CameraController.GetInstance().Bind(mBinder, Vector3.back * BASED_ZOOM, aCameraRotation);

        // On the first call mRotationIndex is still -1 from Awake, so the weighted pick excludes
        // no entry.
        mRotationIndex = (mRotations.Length > 1) ? GetNextRotationIndex() : 0;
        UpdateCameraPosition();

        Stage aStage = aLevel.GetStage();
        int aLevelNumber = 0;
        // Stops at the first uncleared level, or at Levels.Length if all are clear. For example,
        // levels 0 and 1 cleared and level 2 not gives "Lv2".
        for (; aLevelNumber < aStage.Levels.Length; ++ aLevelNumber)
        {
            if (!aStage.Levels[aLevelNumber].IsClear())
            {
                break;
            }
        }

        Animation aAnimation = GetComponentInChildren<Animation>();
        aAnimation.Play("Lv" + aLevelNumber);
    }

	public void UpdateCameraPosition()
	{
		bool aIsDisableAds = Game.GetInstance().IsDisableAds();

		Vector3 aLocalPosition = Vector3.back * BASED_ZOOM;
		// With axis (0,1,0) and ads shown, the binder sits at (0, 1.2, -5.2); with ads disabled it
		// sits at (0, 0.8, -5.2).
		aLocalPosition += PuzzleManager.GetInstance().GetLevel().Axis * (aIsDisableAds ? 0.8f : 1.2f);

		mBinder.localPosition = aLocalPosition;
	}

	private void Awake()
	{
		mTransform = transform;
		mCollider = GetComponent<SphereCollider>();
		mLocator = null;
		mBinder = null;
		mAxis = Vector3.up;
		mAngle = 0f;
		mMeteors = new MeteorList();
		mRotations = null;
		mRotationIndex = -1;
		mRotationSeconds = 0f;

		// 衝突設定
		mCollider.center = Vector3.zero;
		mCollider.radius = RADIUS;

		// 回転中心生成
		mLocator = new GameObject("Locator").transform;
		mLocator.localScale = Vector3.one;
		mLocator.parent = mTransform;
		mLocator.localPosition = Vector3.zero;
		mLocator.localRotation = Quaternion.identity;

		// カメラポジション生成
		mBinder = new GameObject("Binder").transform;
		mBinder.parent = mLocator;
		mBinder.localScale = Vector3.one;
		mBinder.localPosition = Vector3.zero;
		mBinder.localRotation = Quaternion.identity;
	}

	private void Update()
	{
		if (null == mRotations)
		{
			return;
		}

		float aElapsedTime = ST_Time.GetInstance().GetDeltaTime();

		Rotation aRotation = mRotations[mRotationIndex];
		if (mRotations.Length > 1 && PuzzleManager.GetInstance().IsPlaying())
		{
			mRotationSeconds += aElapsedTime;
			// The timer resets to 0 instead of carrying the overshoot into the next rotation.
			if (mRotationSeconds >= aRotation.Seconds)
			{
				mRotationIndex = GetNextRotationIndex();
				aRotation = mRotations[mRotationIndex];
				mRotationSeconds = 0;

				ST_UIManager.GetInstance().Create<Transform>("UI_Production_SpeedChange");
				ST_SoundManager.GetInstance().PlaySE(SE.SPEED_CHANGE);
			}
		}

		// 回転
		mAngle += (BASED_SPEED * aRotation.Speed) * aElapsedTime;
		mLocator.localRotation = Quaternion.AngleAxis(mAngle, mAxis);
	}

	private void FixedUpdate()
	{
		Vector3 aPosition = rigidbody.position;

		// Destroyed meteors compare equal to null in Unity and are dropped before the loop,
		// because the list can't change during the foreach.
		mMeteors.RemoveAll(iMeteor => iMeteor == null);

		foreach (MeteorController aMeteor in mMeteors)
		{
			Rigidbody aRigidbody = aMeteor.GetComponent<Rigidbody>();
			if (aRigidbody == null)
			{
				continue;
			}
			else if (aRigidbody.IsSleeping())
			{
				continue;
			}

			Vector3 aMeteorPosition = aRigidbody.position;

			Vector3 aVector = aPosition - aMeteorPosition;
			// The force has a fixed magnitude of 3 toward the planet, whatever the distance.
			Vector3 aForce = aVector.normalized * BASED_SPEED;

			aRigidbody.AddForce(aForce);
		}
	}

	/// <summary>
	/// Weighted random pick that never repeats the current index. Weights are Rate × 10000,
	/// truncated. With rates 0.5, 0.3 and 0.2 and current index 0, the weights are 0, 3000 and
	/// 2000; a roll of 3200 passes index 1, leaving 200, and returns index 2.
	/// </summary>
	public int GetNextRotationIndex()
	{
		int[] aRates = new int[mRotations.Length];

		// ランダムの合計値取得
		int aCount = 0;
		int aRandomMax = 0;
		for (int i = 0; i < mRotations.Length; ++ i)
		{
			aRates[aCount] = (mRotationIndex == i) ? 0 : (int)(10000 * mRotations[i].Rate);

			aRandomMax += aRates[aCount];
			++ aCount;
		}

		// ランダム選択
		int aRandom = UnityEngine.Random.Range(0, aRandomMax);
		for (int i = 0; i < aCount; ++ i)
		{
			if (aRandom < aRates[i])
			{
				return i;
			}

			aRandom -= aRates[i];
		}

		// 検索失敗
		return -1;
	}
}
