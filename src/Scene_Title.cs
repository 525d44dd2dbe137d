/*
 * Runs the title screen: it loads a map, orbits the camera around a rotating binder, and spawns a
 * steady shower of pooled meteors behind the title menus. SceneInitialize builds the map, camera
 * binder, meteor pool and menus before the scene starts. Interrupt then switches meteor spawning
 * on at BEGIN_FINISH and off at PAUSE_BEGIN through mIsMeteorGenerate, which Update reads each
 * frame. SceneTerminate tears everything down, returning live meteors before the pool that owns
 * them is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class Scene_Title : ST_Scene
{
	private const string MENU_NAME_TITLE    = "Menu_Title";
	private const string MENU_NAME_LANGUAGE = "Menu_Language";
	private const string MENU_NAME_OPTION   = "Menu_Option";
	private const string MENU_NAME_HELP     = "Menu_Help";

	/// <summary>
	/// Read in Update as degrees per second, because mAngle accumulates it times delta time and
	/// feeds Quaternion.AngleAxis; at 3 a full turn takes 120 seconds.
	/// </summary>
	public Vector3 CameraRotationAxis  = Vector3.up;
	public float   CameraRotationSpeed = 3.0f;

	/// <summary>
	/// A meteor spawns every METEOR_FALL_SPAN seconds and lives METEOR_FALL_SECONDS, so roughly 4 /
	/// 0.5 = 8 meteors are alive at once.
	/// </summary>
	private const float METEOR_FALL_SPAN    = 0.5f;
	private const float METEOR_FALL_SECONDS = 4f;

	/// <summary>
	/// Pairs a live meteor with its remaining lifetime; Update sets Meteor to null once it is
	/// returned to the pool, which marks the entry for removal.
	/// </summary>
	private class MeteorInfo
	{
		public float           Seconds;
		public MeteorController Meteor;
	}

	private Transform mCameraBinder;
	private float mAngle;

	private bool mIsMeteorGenerate;
	/// <summary>
	/// Snapshot of Game.IsShapeChange when the current pool was built; Update rebuilds the pool
	/// whenever the live value differs.
	/// </summary>
	private bool mIsShapeChange;
	private MeteorPool mMeteorPool;
	private List<MeteorInfo> mMeteorList;
	/// <summary>
	/// Seconds since the last spawn, reset to 0 on each spawn.
	/// </summary>
	private float mSeconds;

	protected override IEnumerator SceneInitialize()
	{
		ST_SceneManager aSceneManager = ST_Singleton<ST_SceneManager>.GetInstance();
		ST_UIManager aUIManager = ST_Singleton<ST_UIManager>.GetInstance();

		yield return MapManager.Load(102);

		// カメラ用のBinderを生成する.
		mCameraBinder = aSceneManager.CreateGameObject("CameraBinder").transform;
		// The camera sits at a fixed offset from the binder, so rotating the binder in Update
		// orbits the camera around the binder's origin.
		ST_Singleton<CameraController>.GetInstance().Bind(
			mCameraBinder, Vector3.back * 10 + Vector3.down * 5 + Vector3.left * 3, Quaternion.identity);
		yield return null;

		// 形状変化の有無を取得する.
		mIsShapeChange = ST_Singleton<Game>.GetInstance().IsShapeChange();

		// 隕石の準備をする.
		MeteorPool aMeteorPoolResource = ST_Singleton<ST_Resources>.GetInstance().Get<MeteorPool>("Objects/MeteorPool");
		yield return null;
		mMeteorPool = aSceneManager.Instantiate<MeteorPool>(aMeteorPoolResource);
		yield return null;
		// The pool and list must exist before BEGIN_FINISH sets mIsMeteorGenerate, since Update
		// then uses both every frame.
		yield return mMeteorPool.Preparation(true);
		aMeteorPoolResource = null;
		mMeteorList = new List<MeteorInfo>();

		// メニューを事前に生成しておく.
		aUIManager.GetMenu<STEZ_Menu>(MENU_NAME_TITLE, true);
		yield return null;
		aUIManager.GetMenu<STEZ_Menu>(MENU_NAME_LANGUAGE, true);
		yield return null;

		// Unused assets are unloaded and GC runs only after all instantiation above, so the loaded
		// resources are freed before play.
		yield return new WaitForSeconds(0.1f);
		yield return Resources.UnloadUnusedAssets();
		GC.Collect();
		yield return null;

		yield return new WaitForSeconds(0.1f);

		// BGMを停止する.
		if (!aSceneManager.IsPreviousScene(Scene.CREDIT))
		{
			// Skipped when coming from the credit scene, as are PlayBGM at BEGIN and the fade at
			// INTERRUPT_TERMINAL when heading there, so BGM is left untouched across title and
			// credit.
			ST_SoundManager aSoundManager = ST_Singleton<ST_SoundManager>.GetInstance();
			aSoundManager.PlayBGM(BGM.TITLE);
			aSoundManager.StopBGM();
			yield return null;
		}

		// Initialization does not finish while a full-screen ad is showing.
		while (ST_Singleton<Native>.GetInstance().IsFullScreenAds())
		{
			yield return null;
		}
	}

	protected override IEnumerator SceneTerminate()
	{
		ST_UIManager aUIManager = ST_Singleton<ST_UIManager>.GetInstance();

		// メニューを破棄する.
		yield return aUIManager.TerminateAndWaitMenu(MENU_NAME_HELP);
		yield return aUIManager.TerminateAndWaitMenu(MENU_NAME_OPTION);
		yield return aUIManager.TerminateAndWaitMenu(MENU_NAME_LANGUAGE);
		yield return aUIManager.TerminateAndWaitMenu(MENU_NAME_TITLE);

		// 隕石を全て返却する.
		foreach (MeteorInfo aInfo in mMeteorList)
		{
			mMeteorPool.ReturnMeteor(aInfo.Meteor);
		}
		mMeteorList.Clear();
		mMeteorList = null;
		mMeteorPool.Termination();
		ST_Unity.DestroyGameObject(ref mMeteorPool);

		// カメラ用のBinderを破棄する.
		ST_Unity.DestroyGameObject(ref mCameraBinder);

		// マップの破棄.
		yield return MapManager.Release();

		// 生成されているUIを全て破棄する.
		aUIManager.DestroyUnusedMenus();
		yield return null;
	}

	public override int Interrupt(int iParameter)
	{
		ST_SceneManager   aSceneManager   = ST_Singleton<ST_SceneManager>  .GetInstance();
		ST_UIManager      aUIManager      = ST_Singleton<ST_UIManager>     .GetInstance();
		ST_SoundManager   aSoundManager   = ST_Singleton<ST_SoundManager>  .GetInstance();

		if (iParameter == ST_Scene.BEGIN)
		{
			// 分析用タグの記録を念押し.
			ST_Singleton<Native>.GetInstance().ScreenTracking(GetID());

			if (!aSceneManager.IsPreviousScene(Scene.CREDIT))
			{
				// BGMを再生する.
				aSoundManager.PlayBGM(BGM.TITLE);
			}

			// タイトルのメニューを起動する.
			aUIManager.BootMenu(MENU_NAME_TITLE);

			// 言語の変更チュートリアル起動する
			ST_Singleton<TutorialManager>.GetInstance().BootTutorial();
		}
		else if (iParameter == ST_Scene.BEGIN_FINISH)
		{
			// The language menu opens only when IsLanguageQuestion is false, and it receives the
			// title menu instance.
			if (!ST_Singleton<Game>.GetInstance().IsLanguageQuestion())
			{
				aUIManager.BootMenu(
					MENU_NAME_LANGUAGE,
					aUIManager.GetMenu<Menu_Title>(MENU_NAME_TITLE, false));
			}

			ST_Singleton<global::Products>.GetInstance().SetOpenableDialog(true);

			// Spawning begins only once the scene has finished beginning and stops again at
			// PAUSE_BEGIN.
			mIsMeteorGenerate = true;
		}
		else if (iParameter == ST_Scene.PAUSE_BEGIN)
		{
			ST_Singleton<global::Products>.GetInstance().SetOpenableDialog(false);

			mIsMeteorGenerate = false;
		}
		else if (iParameter == ST_Scene.INTERRUPT_TERMINAL
		      && !aSceneManager.IsRequestScene(Scene.CREDIT))
		{
			// BGMを停止する.
			aSoundManager.StopBGM(1f);
		}

		return base.Interrupt(iParameter);
	}

	private void Awake()
	{
		this.mCameraBinder = null;
		this.mAngle = 0;
		this.mIsMeteorGenerate = false;
		this.mMeteorPool = null;
		this.mMeteorList = null;
		this.mSeconds    = 0;
	}

	private void Update()
	{
		if (mIsMeteorGenerate)
		{
			{
				bool aShapeChange = ST_Singleton<Game>.GetInstance().IsShapeChange();

				// On a change, every live meteor is returned, and the pool is destroyed and
				// rebuilt from the resource so later spawns come from a freshly prepared pool.
				if (aShapeChange != mIsShapeChange)
				{
					foreach (MeteorInfo aInfo in mMeteorList)
					{
						mMeteorPool.ReturnMeteor(aInfo.Meteor);
					}
					mMeteorList.Clear();
					mMeteorPool.Termination();
					ST_Unity.DestroyGameObject(ref mMeteorPool);

					MeteorPool aMeteorPoolResource = ST_Singleton<ST_Resources>.GetInstance().Get<MeteorPool>("Objects/MeteorPool");
					mMeteorPool = ST_Singleton<ST_SceneManager>.GetInstance().Instantiate<MeteorPool>(aMeteorPoolResource);
					mMeteorPool.Preparation(true);
					aMeteorPoolResource = null;

					mIsShapeChange = aShapeChange;
				}
			}

			Transform aCameraTransform = ST_Singleton<CameraController>.GetInstance().GetCamera().transform;
			// Only the camera's yaw is kept, so spawn area and velocity turn with the orbiting
			// camera but stay level.
			Quaternion aOffset = Quaternion.AngleAxis(aCameraTransform.eulerAngles.y, Vector3.up);
			float aDeltaTime   = ST_Singleton<ST_Time>.GetInstance().GetDeltaTime();

			// On a spawn frame the delta is not added, so the real gap between spawns is slightly
			// over METEOR_FALL_SPAN.
			if (mSeconds >= METEOR_FALL_SPAN)
			{
				MeteorType aType = MeteorType.NORMAL;

				// The integer Random.Range excludes its upper bound, giving 1 to 4, so subtracting
				// 1 yields colors 0 to 3.
				MeteorColor aColor = (MeteorColor)(UnityEngine.Random.Range(1, 5) - 1);

				MeteorController aMeteor = mMeteorPool.GetMeteor(aType, aColor, false);
				aMeteor.SetUp(aType, true);

				Rigidbody aMeteorRigidbody = aMeteor.rigidbody;
				aMeteorRigidbody.velocity = aOffset * (Vector3.left * 5 + Vector3.down * 5);
				aMeteorRigidbody.angularVelocity = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));

				// A random point in an 8 by 8 square is moved back by two seconds of the initial
				// velocity: before rotation that adds (10, 10, 0), so the meteor starts 10 units
				// up and heads toward the square.
				Vector3 aPosition = aOffset * new Vector3(UnityEngine.Random.Range(-4f, 4f), 0, UnityEngine.Random.Range(-4f, 4f));
				aPosition += aMeteorRigidbody.velocity * -2;

				Transform aMeteorTransform = aMeteor.transform;
				aMeteorTransform.parent   = ST_Singleton<ST_SceneManager>.GetInstance().GetSceneRoot();
				aMeteorTransform.position = aPosition;

				MeteorInfo aInfo = new MeteorInfo();
				aInfo.Seconds = METEOR_FALL_SECONDS;
				aInfo.Meteor  = aMeteor;
				mMeteorList.Add(aInfo);

				mSeconds = 0;
			}
			else
			{
				mSeconds += aDeltaTime;
			}

			// Entries are only nulled here, because the list cannot be modified while it is being
			// enumerated; RemoveAll drops them afterwards.
			foreach (MeteorInfo aInfo in mMeteorList)
			{
				if (aInfo.Seconds <= 0)
				{
					mMeteorPool.ReturnMeteor(aInfo.Meteor);
					aInfo.Meteor = null;
				}
				else
				{
					aInfo.Seconds -= aDeltaTime;
				}
			}

			mMeteorList.RemoveAll(iInfo => (iInfo.Meteor == null));
		}

		// The binder is null from Awake until SceneInitialize creates it, so the camera rotation
		// is skipped until then.
		if (this.mCameraBinder == null)
		{
			return;
		}

		this.mAngle += (this.CameraRotationSpeed * ST_Singleton<ST_Time>.GetInstance().GetDeltaTime());

		this.mCameraBinder.localRotation = Quaternion.AngleAxis(
			this.mAngle, this.CameraRotationAxis);
	}
}
