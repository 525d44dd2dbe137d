/*
 * A pooled physics meteor falls toward a planet at the origin, floats around it after landing, and
 * then vanishes with score, sound and mission updates. SetUp picks a model taken from the meteor
 * pool (the base model, a hard shell, or two diamond layers) and sets the mass for falling or for
 * stream levels. FixedUpdate_Custom and FixedUpdate_Stream are public step methods rather than
 * Unity callbacks, so the motion depends on an outside caller. OnCollisionEnter turns falling into
 * floating, and only floating meteors can vanish. PushToPool hands the borrowed models back and
 * PopFromPool resets the state for reuse.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(SphereCollider))]
[RequireComponent(typeof(Rigidbody))]
public class MeteorController : PooledObject
{
	/*==============================================================
	==============================================================*/
	const float FALLING_MASS = 1000.0f;
	const float FALLING_SPEED = 10.0f;
	const float FLOATING_MASS = 100.0f;
	const float FLOATING_FORCE = 2.0f;
	/// <summary>
	/// Scales the pull toward the y = 0 plane that FixedUpdate_Custom adds to floating meteors.
	/// </summary>
	const float RED_LINE_FORCE = 0.01f;
	const float FLOATING_MAX_SPEED = 10.0f;
	const float FLOATING_MAX_SPEED_SQR = FLOATING_MAX_SPEED * FLOATING_MAX_SPEED;
	/// <summary>
	/// The left vector rotated 60 degrees about z, which gives about (-0.5, -0.866, 0).
	/// </summary>
	static readonly Vector3 STREAM_DIRECTION = Quaternion.AngleAxis(MeteorBox.ANGLE, Vector3.forward) * Vector3.left;
	/*==============================================================
	==============================================================*/
	public bool IsBig;
	public MeteorType Type;
	public MeteorColor Color;
	public GameObject[] SelectedGuides;
	/*==============================================================
	==============================================================*/
	Rigidbody mRigidbody;
	SphereCollider mCollider;
	ST_ObjectLinker mLinker;
	GameObject mModel;
	GameObject mModelHard;
	GameObject mModelDiamond001;
	GameObject mModelDiamond002;
	GameObject mSelectedGuide;
	Transform mVirus;
	bool mIsSelected;
	bool mIsFloating;
	float mPlanetRadius;
	/// <summary>
	/// The distance from the origin where the radial push on a floating meteor flips from outward
	/// to inward.
	/// </summary>
	float mFloatingHeight;
	float mRadius;
	int mScore;
	/// <summary>
	/// Set at the end of Vanish and cleared by PopFromPool; it blocks a second vanish and stops all
	/// motion updates.
	/// </summary>
	bool mIsVanish;
	bool mIsChanging;
	/// <summary>
	/// True only while VanishAndSwap runs Vanish, so that call does not look up a UFO meteor and
	/// swap again.
	/// </summary>
	bool mIsSwapping;
	bool mIsUFO;
	bool mIsTitle;
	bool mIsQuake;
	/*==============================================================
	==============================================================*/
	public float GetRadius()
	{
		return mRadius;
	}
	public void SetScore(int iScore)
	{
		mScore = iScore;
	}
	public int GetScore()
	{
		return mScore;
	}
	public bool IsVanish()
	{
		return mIsVanish;
	}
	public bool IsChanging()
	{
		return mIsChanging;
	}
	public void SetFloating(bool iIs)
	{
		mIsFloating = iIs;
		return;
	}
	public bool IsFloating()
	{
		return mIsFloating;
	}
	public void SetUFO(bool iIs)
	{
		mIsUFO = iIs;
		return;
	}
	public bool IsUFO()
	{
		return mIsUFO;
	}
	public bool IsTitle()
	{
		return mIsTitle;
	}
	public void SetQuake(bool iIs)
	{
		mIsQuake = iIs;
		return;
	}
	public bool IsQuake()
	{
		return mIsQuake;
	}
	/*==============================================================
	==============================================================*/
	public bool IsSelected()
	{
		return mIsSelected;
	}
	public void SetSelected(bool iIs)
	{
		mIsSelected = iIs;
		if (mSelectedGuide != null)
		{
			mSelectedGuide.SetActive(mIsSelected);
		}
		return;
	}
	/*==============================================================
	==============================================================*/
	public void SetUp(MeteorType iType, bool iIsTitle)
	{
		Type = iType;
		mIsTitle = iIsTitle;
		// Title meteors skip model and physics setup, so mPlanetRadius and mFloatingHeight keep
		// their earlier values.
		if (mIsTitle)
		{
		}
		else
		{
			var puzzleManager = ST_Singleton<PuzzleManager>.GetInstance();
			if (Type == MeteorType.HARD)
			{
				mModel.SetActive(false);
				var hardModel = puzzleManager.GetMeteorPool().GetHardModel();
				hardModel.parent = transform;
				hardModel.localPosition = Vector3.zero;
				hardModel.localRotation = Quaternion.identity;
				hardModel.localScale = Vector3.one;
				mModelHard = hardModel.gameObject;
			}
			else if (Type == MeteorType.DIAMOND)
			{
				mModel.SetActive(false);
				var diamond001 = puzzleManager.GetMeteorPool().GetDiamond001();
				diamond001.parent = transform;
				diamond001.localPosition = Vector3.zero;
				diamond001.localRotation = Quaternion.identity;
				diamond001.localScale = Vector3.one;
				mModelDiamond001 = diamond001.gameObject;
				var diamond002 = puzzleManager.GetMeteorPool().GetDiamond002();
				diamond002.parent = transform;
				diamond002.localPosition = Vector3.zero;
				diamond002.localRotation = Quaternion.identity;
				diamond002.localScale = Vector3.one;
				mModelDiamond002 = diamond002.gameObject;
				mModelDiamond002.SetActive(false);
			}
			// The model is chosen in order: hard shell first, then the outer diamond layer, and
			// otherwise the base model.
			GameObject model = (mModelHard == null) ? ((mModelDiamond001 == null) ? mModel : mModelDiamond001) : mModelHard;
			var an = model.GetComponentInChildren<Animation>();
			if (an != null)
			{
				an.Play("IdlingAnimation");
			}
			var planet = puzzleManager.GetPlanet();
			mPlanetRadius = (planet != null ? planet.GetRadius() : 0.0f);
			// With a planet radius of 5 and a meteor radius of 0.5, the floating height is 5 + 0.6
			// = 5.6.
			mFloatingHeight = mPlanetRadius + mRadius * 1.2f;
			if (puzzleManager.GetLevel().IsMeteorStream)
			{
				mRigidbody.mass = FLOATING_MASS;
				mRigidbody.velocity = (STREAM_DIRECTION * FLOATING_FORCE);
			}
			else
			{
				mRigidbody.mass = FALLING_MASS;
			}
		}
		return;
	}
	public void VanishAndSwap(ScoreCalculator iCalculator, MeteorController iMeteor, bool iIsStroke)
	{
		if (!mIsFloating)
		{
			return;
		}
		if (mIsVanish)
		{
			return;
		}
		if (iMeteor == null)
		{
			return;
		}
		// The state is captured before the swap so the replacement meteor takes over this meteor's
		// exact place and motion.
		var oldPosition = mRigidbody.position;
		var oldRotation = mRigidbody.rotation;
		var oldVelocity = mRigidbody.velocity;
		var oldAngularVelocity = mRigidbody.angularVelocity;
		var stroke = ST_Singleton<PuzzleManager>.GetInstance().GetStroke();
		stroke.SwapMeteor(this, iMeteor);
		mIsSwapping = true;
		Vanish(iCalculator, iIsStroke);
		mIsSwapping = false;
		iMeteor.mRigidbody.position = oldPosition;
		iMeteor.mRigidbody.rotation = oldRotation;
		iMeteor.mRigidbody.velocity = oldVelocity;
		iMeteor.mRigidbody.angularVelocity = oldAngularVelocity;
		return;
	}
	public void Vanish(ScoreCalculator iCalculator, bool iIsStroke)
	{
		if (!mIsFloating)
		{
			return;
		}
		if (mIsVanish)
		{
			return;
		}
		mRigidbody.isKinematic = true;
		mCollider.enabled = false;
		var puzzleManager = ST_Singleton<PuzzleManager>.GetInstance();
		var meteorManager = puzzleManager.GetMeteorManager();
		var meteorPool = puzzleManager.GetMeteorPool();
		// A null calculator, as used by the diamond change, peels no layer, does no UFO swap and
		// adds no score.
		if (iCalculator != null)
		{
			// A meteor with a hard or diamond model still attached takes an impact first, which
			// peels one layer and scores it, and then vanishes.
			if ((mModelHard != null) || (mModelDiamond001 != null) || (mModelDiamond002 != null))
			{
				OnVanishImpact(iCalculator);
			}
			else if (!mIsSwapping)
			{
				// When a UFO meteor exists, it takes this meteor's place; VanishAndSwap runs
				// Vanish again with mIsSwapping set, and the return here prevents a second vanish.
				var ufoMeteor = meteorManager.GetUFOMeteor();
				if (ufoMeteor != null)
				{
					VanishAndSwap(iCalculator, ufoMeteor, iIsStroke);
					return;
				}
			}
		}
		meteorPool.ReturnMeteor(this);
		if (iCalculator != null)
		{
			// A score set earlier through SetScore is kept; 0 means the score comes from the type.
			if (mScore == 0)
			{
				mScore = iCalculator.CalculateVanishScore(Type);
			}
			iCalculator.PopUpScore(mRigidbody.position, Color, mScore);
			var player = Player.GetMyself();
			player.AddMeteorCount(1);
			// Bomb, diamond and UFO request meteors each have their own sound and black holes play
			// none; other meteors play a sound only when a stroke vanished them, picked by IsBig.
			var se = SE.NONE;
			if (Type == MeteorType.BOMB)
			{
				se = SE.VANISH_BOMB;
				player.AddBombCount(1);
			}
			else if (Type == MeteorType.BLACK_HOLE)
			{
				se = SE.NONE;
				player.AddBlackHoleCount(1);

			}
			else if (Type == MeteorType.DIAMOND)
			{
				se = SE.VANISH_DIAMOND;
			}
			else if (Type == MeteorType.UFO_REQUEST)
			{
				se = SE.VANISH_UFO_REQUEST;
			}
			else if (iIsStroke)
			{
				se = (IsBig ? SE.VANISH_BIG_METEOR : SE.VANISH_METEOR);
			}
			if (se != SE.NONE)
			{
				ST_Singleton<ST_SoundManager>.GetInstance().PlaySE(se);
			}
			puzzleManager.AddScore(mScore);
			puzzleManager.GetMission().OnVanishMeteor(this);
		}
		puzzleManager.GetMeteorManager().VanishMeteor(iCalculator, this);
		mIsVanish = true;
		return;
	}
	public void OnVanishImpact(ScoreCalculator iCalculator)
	{
		if (mIsVanish)
		{
			return;
		}
		// A calculator peels at most one layer: each peel registers the meteor with AddMeteor, and
		// this check then stops later impacts from the same calculator.
		if (iCalculator.IsMeteor(this))
		{
			return;
		}
		// Layers come off one per impact: the hard shell reveals the base model, scores as HARD
		// and turns the meteor NORMAL; the outer diamond reveals the inner one, which reveals the
		// base model; a diamond with no layers left vanishes with a break effect. Only the hard
		// peel adds score.
		if (mModelHard != null)
		{
			var puzzleManager = ST_Singleton<PuzzleManager>.GetInstance();
			puzzleManager.GetMeteorPool().ReturnHardModel(mModelHard.transform);
			mModelHard = null;
			mModel.SetActive(true);
			var an = mModel.GetComponentInChildren<Animation>();
			if (an != null)
			{
				an.Play("IdlingAnimation");
			}
			// The score is computed while Type is still HARD, because Type changes to NORMAL only
			// afterwards.
			int score = iCalculator.CalculateVanishScore(Type);
			iCalculator.PopUpScore(mRigidbody.position, MeteorColor.NONE, score);
			puzzleManager.AddScore(score);
			puzzleManager.GetMission().OnVanishMeteor(MeteorType.HARD, MeteorColor.NONE);
			Type = MeteorType.NORMAL;
			iCalculator.AddMeteor(this);
		}
		else if (mModelDiamond001)
		{
			var puzzleManager = ST_Singleton<PuzzleManager>.GetInstance();
			puzzleManager.GetMeteorPool().ReturnDiamond001(mModelDiamond001.transform);
			mModelDiamond001 = null;
			mModelDiamond002.SetActive(true);
			var an = mModelDiamond002.GetComponentInChildren<Animation>();
			if (an != null)
			{
				an.Play("IdlingAnimation");
			}
			iCalculator.AddMeteor(this);
		}
		else if (mModelDiamond002)
		{
			var puzzleManager = ST_Singleton<PuzzleManager>.GetInstance();
			puzzleManager.GetMeteorPool().ReturnDiamond002(mModelDiamond002.transform);
			mModelDiamond002 = null;
			mModel.SetActive(true);
			var an = mModel.GetComponentInChildren<Animation>();
			if (an != null)
			{
				an.Play("IdlingAnimation");
			}
			iCalculator.AddMeteor(this);
		}
		else if (Type == MeteorType.DIAMOND)
		{
			Vanish(iCalculator, false);
			var breakDiamond = ST_Singleton<ST_Resources>.GetInstance().Get<Transform>("Effects/BreakDiamond");
			// The break effect is spawned at the meteor's position after the vanish.
			ST_Singleton<ST_SceneManager>.GetInstance().Instantiate<Transform>(breakDiamond, transform.position, Quaternion.identity);
		}
		return;
	}
	public void ChangeToDiamond()
	{
		// Further calls are ignored while a change is running.
		if (mIsChanging)
		{
			return;
		}
		mIsChanging = true;
		StartCoroutine(ChangeToDiamondProcess());
		return;
	}
	IEnumerator ChangeToDiamondProcess()
	{
		var virusResource = ST_Singleton<ST_Resources>.GetInstance().Get<Transform>("Effects/Virus");
		mVirus = ST_Unity.Instantiate<Transform>(virusResource, transform);
		Destroy(mVirus.GetComponent<ST_ObjectLinker>());
		var timer = 0.0f;
		// Counts 3 seconds of game time from ST_Time across frames.
		while (timer < 3.0f)
		{
			timer += ST_Singleton<ST_Time>.GetInstance().GetDeltaTime();
			yield return null;
			// If the meteor vanishes during the countdown, the change is abandoned. The virus
			// effect goes in PushToPool, and PopFromPool clears mIsChanging.
			if (mIsVanish)
			{
				yield break;
			}
		}
		var diamond = ST_Singleton<MeteorManager>.GetInstance().CreateMeteor(MeteorType.DIAMOND, MeteorColor.NONE, false);
		// The null calculator means no score; the new diamond takes this meteor's position,
		// rotation and velocity.
		VanishAndSwap(null, diamond, false);
		ST_Singleton<ST_SoundManager>.GetInstance().PlaySE(SE.CHANGE_DIAMOND);
		ST_Unity.DestroyGameObject(ref mVirus);
		mIsChanging = false;
		yield break;
	}
	/*==============================================================
	==============================================================*/
	public override void PushToPool(ObjectPool iPool)
	{
		// Removing the virus effect here covers a change that was abandoned because the meteor
		// vanished.
		ST_Unity.DestroyGameObject(ref mVirus);
		var puzzleManager = ST_Singleton<PuzzleManager>.GetInstance();
		if (mModelHard != null)
		{
			puzzleManager.GetMeteorPool().ReturnHardModel(mModelHard.transform);
			mModelHard = null;
		}
		if (mModelDiamond001 != null)
		{
			puzzleManager.GetMeteorPool().ReturnDiamond001(mModelDiamond001.transform);
			mModelDiamond001 = null;
		}
		if (mModelDiamond002 != null)
		{
			puzzleManager.GetMeteorPool().ReturnDiamond002(mModelDiamond002.transform);
			mModelDiamond002 = null;
		}
		return;
	}
	public override void PopFromPool(ObjectPool iPool)
	{
		mModel.SetActive(true);
		if (mSelectedGuide != null)
		{
			mSelectedGuide.SetActive(false);
		}
		mIsSelected = false;
		mIsFloating = false;
		// The radius is read from the collider again on each reuse.
		mRadius = mCollider.radius;
		mScore = 0;
		mIsVanish = false;
		mIsChanging = false;
		mIsSwapping = false;
		mIsUFO = false;
		mIsTitle = false;
		mIsQuake = false;
		mRigidbody.isKinematic = false;
		mRigidbody.velocity = Vector3.zero;
		mRigidbody.angularVelocity = Vector3.zero;
		mCollider.enabled = true;
		return;
	}
	void Awake()
	{
		mRigidbody = rigidbody;
		mCollider = GetComponent<SphereCollider>();
		mLinker = GetComponent<ST_ObjectLinker>();
		// The base model comes from the linker's configured object; the linker is then pointed at
		// the guide prefab and finally cleared.
		mModel = mLinker.Create().gameObject;
		mModelHard = null;
		mModelDiamond001 = null;
		mModelDiamond002 = null;
		mSelectedGuide = null;
		mIsSelected = false;
		mIsFloating = false;
		mPlanetRadius = 0.0f;
		mFloatingHeight = 0.0f;
		mRadius = mCollider.radius;
		mScore = 0;
		mIsVanish = false;
		mIsChanging = false;
		mIsSwapping = false;
		mIsUFO = false;
		mIsTitle = false;
		mIsQuake = false;
		transform.localScale = Vector3.one;
		mCollider.center = Vector3.zero;
		var color = (int)Color;
		// A negative color value gets no selection guide; otherwise the value indexes
		// SelectedGuides, so that array needs an entry for each color it can hold.
		if (color >= 0)
		{
			mLinker.Object = SelectedGuides[color].transform;
			mSelectedGuide = mLinker.Create().gameObject;
			mSelectedGuide.SetActive(mIsSelected);
		}
		mLinker.Object = null;
		return;
	}
	public void FixedUpdate_Custom(Vector3 iCameraPosition)
	{
		if (mIsVanish)
		{
			return;
		}
		if (mIsFloating)
		{
			var p = mRigidbody.position;
			// The force is scaled by FALLING_MASS no matter what mass the rigidbody actually has.
			var mass = FALLING_MASS;
			var l = p.magnitude;
			var vLocal = p.normalized;
			// Below the floating height the push is 2 × 2000 = 2000 outward along the radius;
			// above it, vLocal becomes -2 times the unit vector, so the push is 4000 inward.
			if (l > mFloatingHeight)
			{
				vLocal *= -FLOATING_FORCE;
			}
			mRigidbody.AddForce(vLocal * (FLOATING_FORCE * mass));
			// p2 is p projected onto the y = 0 plane at the same distance, and s points toward it;
			// for p = (0, 3, 4), p2 = (0, 0, 5) and s = (0, -3, 1), which adds 3 × 0.01 = 0.03
			// along s.
			var p2 = p;
			p2.y = 0.0f;
			p2 = p2.normalized * l;
			var s = p2 - p;
			var v = mRigidbody.velocity;
			// The speed is clamped before the plane pull is added, so the final speed can go
			// slightly above 10.
			if (v.sqrMagnitude > FLOATING_MAX_SPEED_SQR)
			{
				v = v.normalized * FLOATING_MAX_SPEED;
			}
			v += s.normalized * (Mathf.Abs(s.y) * RED_LINE_FORCE);
			mRigidbody.velocity = v;
		}
		else
		{
			var p = mRigidbody.position;
			var vLocal = p.normalized;
			var l = p.magnitude;
			// The fall speed grows with height above the planet and reaches the full 10 at 5 units
			// or more; at 2 units above the surface it is 10 × 2 / 5 = 4.
			var fallSpeed = Mathf.Min(FALLING_SPEED * (l - mPlanetRadius) / 5.0f, FALLING_SPEED);
			mRigidbody.velocity = vLocal * -(fallSpeed);
		}
		return;
	}
	public void FixedUpdate_Stream()
	{
		if (mIsVanish)
		{
			return;
		}
		// Applies a constant force along the stream on each step, and the radial floating logic is
		// not used.
		mRigidbody.AddForce(STREAM_DIRECTION * FLOATING_MASS);
		return;
	}
	void OnCollisionEnter(Collision iCollision)
	{
		if (mIsFloating)
		{
			return;
		}
		var puzzleManager = ST_Singleton<PuzzleManager>.GetInstance();
		// On normal levels a meteor lands only when it hits something with a rigidbody within the
		// floating height plus two radii, which is 6.6 in the example above; on stream levels any
		// collision lands it.
		if (!puzzleManager.GetLevel().IsMeteorStream)
		{
			var r = iCollision.rigidbody;
			if (r == null)
			{
				return;
			}
			var sqrDistance = mRigidbody.position.sqrMagnitude;
			var l = mFloatingHeight + mRadius * 2.0f;
			if (sqrDistance > l * l)
			{
				return;
			}
		}
		mIsFloating = true;
		// The landing sound and the camera quake happen only while the puzzle is playing.
		if (puzzleManager.IsPlaying())
		{
			ST_Singleton<ST_SoundManager>.GetInstance().PlaySE(SE.FALL_METEOR);
			if (mIsQuake)
			{
				var cameraController = ST_Singleton<CameraController>.GetInstance();
				if (cameraController != null)
				{
					cameraController.Quake(QuakeType.SINE, 0.1f, 1.6f);
				}
			}
		}
		return;
	}
	/*==============================================================
	==============================================================*/
}
