/*
 * Drives the in-puzzle HUD: score, star gauge, time and stroke-time gauges, chain popups, mission
 * entries, the vanish item button, and the meteor capacity readout with its pulsing alert. Game
 * code pushes state through the public Set and Update methods. Each frame, Update runs
 * UpdateStatusPerFrame to read the score and meteor counts from PuzzleManager, animate the shown
 * score toward its target, and keep both alerts pulsing. UpdateStatus also places the top and
 * centre anchors around the ad banner and refreshes the vanish item and planet camera. Presses are
 * refused during a scene change, termination, disable or pause, and after an earlier press in the
 * same frame.
 */
using UnityEngine;

/// <summary>
/// パズルメニュークラス
/// </summary>
public class Menu_Puzzle : STEZ_Menu
{
	/// <summary>
	/// Both alerts use a phase that wraps every cycle second at speed 1. The speed set from outside
	/// scales how fast the phase advances.
	/// </summary>
	private const float TIME_ALERT_CYCLE = 1.0f;	// 時間切れアラートの周期(秒)
	private const float TIME_ALERT_ICON_ALPHA_MIN = 0.5f;	// 時間切れアラートのアイコンのアルファ値最小
	private const float TIME_ALERT_ICON_ALPHA_MAX = 1.0f;	// 時間切れアラートのアイコンのアルファ値最大
	private static readonly Color TIME_ALERT_GAUGE_COLOR_MIN = Color.gray;	// 時間切れアラートのゲージの色最小
	private static readonly Color TIME_ALERT_GAUGE_COLOR_MAX = Color.white;	// 時間切れアラートのゲージの色最大
	
	private const float CAPACITY_ALERT_CYCLE = 1.0f;	// 満杯アラートの周期(秒)
	private const float CAPACITY_ALERT_ALPHA_MIN = 0.2f;	// 満杯アラートのアルファ値最小
	private const float CAPACITY_ALERT_ALPHA_MAX = 1.0f;	// 満杯アラートのアルファ値最大

	/// <summary>
	/// Topアンカー
	/// </summary>
	public Transform[] AnchorTops;
	
	/// <summary>
	/// Centerアンカー
	/// </summary>
	public Transform[] AnchorCenters;
	
	/// <summary>
	/// ポーズ
	/// </summary>
	public GameObject Pause;

	/// <summary>
	/// 隕石消しアイテム
	/// </summary>
	public UI_Item VanishMeteor;

	/// <summary>
	/// スコア
	/// </summary>
	public STEZ_String Score;

	/// <summary>
	/// スターゲージ
	/// </summary>
	public UI_StarGauge StarGauge;
	
	/// <summary>
	/// 時間
	/// </summary>
	public GameObject Time;
	
	/// <summary>
	/// 時間のアイコン
	/// </summary>
	public UIButton TimeIcon;

	/// <summary>
	/// 時間(分)
	/// </summary>
	public STEZ_String TimeMinutes;

	/// <summary>
	/// 時間(秒)
	/// </summary>
	public STEZ_String TimeSeconds;

	/// <summary>
	/// 時間ゲージ
	/// </summary>
	public STEZ_Gauge TimeGauge;

	/// <summary>
	/// ウェーブバー
	/// </summary>
	public UI_WaveBar WaveBar;

	/// <summary>
	/// 時短秒数
	/// </summary>
	public GameObject StrokeTime;
	
	/// <summary>
	/// 時短秒数(値)
	/// </summary>
	public STEZ_String StrokeTimeValue;
	
	/// <summary>
	/// 時短秒数ゲージ
	/// </summary>
	public STEZ_Gauge StrokeTimeGauge;
	
	/// <summary>
	/// チェインラベルの親
	/// </summary>
	public Transform ChainLabelLocator;

	/// <summary>
	/// チェインの値の親
	/// </summary>
	public Transform ChainValueLocator;

	/// <summary>
	/// ミッションUI
	/// </summary>
	public UI_PuzzleMissions MissionsUI;

	/// <summary>
	/// 最大使用可能数
	/// </summary>
	public GameObject Capacity;

	/// <summary>
	/// 最大使用可能数(現在)
	/// </summary>
	public SpriteText CapacityNow;
	
	/// <summary>
	/// 最大使用可能数(最大)
	/// </summary>
	public SpriteText CapacityMax;
	
	/// <summary>
	/// 脅威アラートの表示
	/// </summary>
	public GameObject[] CapacityAlerts;

	/// <summary>
	/// Set by Pause and Escape and cleared in LateUpdate, so later button events in the same frame
	/// are refused.
	/// </summary>
	private bool mIsPressedInFrame;			// フレーム中ボタンが押されたか
	private bool mIsTimeAlert;				// 時間切れ間近を知らせる演出中か

	/// <summary>
	/// Multiplies delta time when the phase advances. BringIn resets it to 0, which freezes the
	/// pulse until SetTimeAlertSpeed is called.
	/// </summary>
	private float mTimeAlertSpeed;			// 時間切れアラートの切り替え速度
	private float mTimeAlertSeconds;		// 時間切れアラートの経過時間
	
	/// <summary>
	/// The score currently shown, stepped toward mScoreTarget by mScoreAdd each frame. It starts at
	/// -1 so the first frame always writes the score text.
	/// </summary>
	private int mScore;						// スコア
	private int mScoreTarget;				// スコアの目標
	private int mScoreAdd;					// スコア1フレームあたりの加算値
	
	/// <summary>
	/// Last values written to the capacity texts. -1 forces both to be written the first time a
	/// meteor manager exists.
	/// </summary>
	private int mCapacityNow;				// 最大使用可能数(現在)
	private int mCapacityMax;				// 最大使用可能数(最大)
	private bool mIsCapacityAlert;			// 脅威アラートの演出中か
	
	private float mCapacityAlertSpeed;		// 脅威アラートの切り替え速度
	private float mCapacityAlertSeconds;	// 脅威アラートの経過時間
	
	/// <summary>
	/// Object returned by stroke.RemoveAll while the vanish item is in effect, and null otherwise.
	/// </summary>
	private GameObject mRemoveAllVanisher;	// すべてを消すアイテムオブジェクト

	/*
	 * ポーズ設定
	 */
	public void SetPause(bool iIs)
	{
		TutorialManager.SetButtons(Pause, iIs);
	}

	/*
	 * 消し設定
	 */
	public void SetVanish(bool iIs)
	{
		TutorialManager.SetButtons(VanishMeteor, iIs);
	}
	
	/*
	 * 消しのポジションを取得
	 * @return Vector3 位置
	 */
	public Vector3 GetVanishPosition()
	{
		return VanishMeteor.transform.position;
	}
	
	/*
	 * 脅威健康のポジションを取得
	 * @return Vector3 位置
	 */
	public Vector3 GetCapacityPosition()
	{
		return Capacity.transform.position;
	}

	/*
	 * 時間のポジションを取得
	 * @return Vector3 位置
	 */
	public Vector3 GetTimePosition()
	{
		return Time.transform.position;
	}

	/*
	 * すべてを消すを取得
	 * @return bool 使用中か
	 */
	public bool IsRemoveAll()
	{
		// Unity's overloaded null test applies, so once the vanisher object is destroyed this
		// returns false and the item can be used again.
		return mRemoveAllVanisher != null;
	}

	/*
	 * 時間の設定
	 * @param bool iIs 使用中か
	 */
	public void SetTime(bool iIs)
	{
		Time.SetActive(iIs);
	}
	
	/*
	 * 時間アラートの設定
	 * @param bool iIs 使用中か
	 */
	public void SetTimeAlert(bool iIs)
	{
		// This call also advances the pulse by one frame's delta, the same as the per-frame call
		// does.
		UpdateTimeAlert(iIs);
	}
	
	/*
	 * 時間アラートのスピードの設定
	 * @param float iSpeed スピード
	 */
	public void SetTimeAlertSpeed(float iSpeed)
	{
		mTimeAlertSpeed = iSpeed;
	}

	/*
	 * 時短の設定
	 * @param bool iIs 使用中か
	 */
	public void SetStrokeTime(bool iIs)
	{
		StrokeTime.SetActive(iIs);
	}

	/*
	 * 脅威アラートの設定
	 * @param bool iIs 使用中か
	 */
	public void SetCapacityAlert(bool iIs)
	{
		UpdateCapacityAlert(iIs);
	}
	
	/*
	 * 脅威アラートのスピードの設定
	 * @param float iSpeed スピード
	 */
	public void SetCapacityAlertSpeed(float iSpeed)
	{
		mCapacityAlertSpeed = iSpeed;
	}
	
	/*
	 * スコアを取得
	 * @return int スコア
	 */
	public int GetScore()
	{
		return mScore;
	}

	/*
	 * チェイン数を設定
	 * @param int iCount チェイン数
	 */
	public void SetChain(int iCount)
	{
		int[] chains = {3, 4, 5, 6, 7, 8, 9, 10, 11, 12};
		int index;
		// Scans from the top threshold down to the largest index whose threshold is at most
		// iCount. For example, 5 gives index 2, 15 gives 9, and 2 gives -1.
		for(index = chains.Length - 1; (index >= 0) && (iCount < chains[index]); --index);
		
		// Below the first threshold, the previous chain popup is left in place.
		if(index < 0)
		{
			return;
		}
		
		ST_Unity.DestroyChildren(ChainLabelLocator);
		ST_Unity.DestroyChildren(ChainValueLocator);
		
		ST_UIManager uiManager = ST_Singleton<ST_UIManager>.GetInstance();
		// Index 2 builds the id UI_Production_ChainText_002. The count is padded to two digits, so
		// 5 shows as 05.
		string id = string.Format("UI_Production_ChainText_{0:000}", index);
		uiManager.Create<Transform>(id, ChainLabelLocator);
		
		id = "UI_Production_Chain";
		Transform value = uiManager.Create<Transform>(id, ChainValueLocator);
		
		STEZ_String chain = value.GetComponentInChildren<STEZ_String>();
		chain.SetString(string.Format("{0:00}", iCount));
	}

	/*
	 * 時間を更新
	 * @param float iSeconds 開始からの経過時間
	 * @param float iSecondsTotal 全時間
	 * @param bool iIsRemaining 残り時間か	iSecondsの値を残り時間に逆算できる
	 */
	public void UpdateTime(float iSeconds, float iSecondsTotal, bool iIsRemaining)
	{
		// For example, a total of 60 with 15 elapsed shows 00:45. The gauge then reads 0.75 when
		// iIsRemaining is true, or 0.25 otherwise.
		float remaining = iSecondsTotal - iSeconds;

		int remainMinutes = 0, remainSeconds = 0;
		ST_Time.SplitSeconds(ref remainMinutes, ref remainSeconds, remaining);

		TimeMinutes.SetString(string.Format("{0:00}", remainMinutes));
		TimeSeconds.SetString(string.Format("{0:00}", remainSeconds));
		TimeGauge.SetValue((iIsRemaining ? remaining : iSeconds) / iSecondsTotal);
	}

	/*
	 * 時短時間を更新
	 * @param float iSeconds 開始からの経過時間
	 * @param float iSecondsTotal 全時間
	 */
	public void UpdateStrokeTime(float iSeconds, float iSecondsTotal)
	{
		float remaining = iSecondsTotal - iSeconds;

		StrokeTimeValue.SetString(ST_Time.SecondsToStringS(remaining, 2));
		// The gauge shows the fraction left, so 3 of 5 seconds used gives 0.4.
		StrokeTimeGauge.SetValue(remaining / iSecondsTotal);
	}

	/*
	 * 生存ミッションを設定
	 */
	public void SetMissionKeep(float iSeconds)
	{
		ST_UIManager uiManager = ST_Singleton<ST_UIManager>.GetInstance();

		// Reuses the existing keep-alive entry if there is one, and creates and registers it only
		// once, so repeated calls just update its seconds.
		UI_MissionKeep mission = MissionsUI.GetFromType<UI_MissionKeep>(MissionType.KEEP_ALIVE);
		if(mission == null)
		{
			mission = uiManager.Create<UI_MissionKeep>("UI_MissionKeep", MissionsUI.Center);
			MissionsUI.AddUI(mission);
		}

		mission.SetSeconds(iSeconds);
		MissionsUI.UpdateStatus();
	}
	
	/*
	 * スコアミッションを設定
	 */
	public void SetMissionScore(int iScore)
	{
		ST_UIManager uiManager = ST_Singleton<ST_UIManager>.GetInstance();

		UI_MissionScore mission = MissionsUI.GetFromType<UI_MissionScore>(MissionType.MAKE_SCORE);
		if(mission == null)
		{
			mission = uiManager.Create<UI_MissionScore>("UI_MissionScore", MissionsUI.Center);
			MissionsUI.AddUI(mission);
		}

		mission.SetScore(iScore);
		MissionsUI.UpdateStatus();
	}
	
	/*
	 * 隕石ミッションを設定
	 */
	public void UpdateMissionMeteors(MeteorType[] iTypes, MeteorColor[] iColors, int[] iCounts)
	{
		ST_UIManager uiManager = ST_Singleton<ST_UIManager>.GetInstance();

		// The three arrays are parallel: index i of each describes one meteor mission. The length
		// comes from iTypes, so the others must be at least as long.
		int length = iTypes.Length;
		for(int i = 0; i < length; ++i)
		{
			MissionType type = UI_MissionMeteor.GetMissionType(iTypes[i], iColors[i]);

			UI_MissionMeteor mission = MissionsUI.GetFromType<UI_MissionMeteor>(type);
			if(mission == null)
			{
				mission = uiManager.Create<UI_MissionMeteor>("UI_MissionMeteor", MissionsUI.Center);
				mission.SetType(type);
				MissionsUI.AddUI(mission);
			}
			
			mission.SetCount(iCounts[i]);
		}

		MissionsUI.UpdateStatus();
	}

	/*
	 * 時間切れアラートの表示を更新
	 * @param iIs アラートをオンにするか
	 */
	public void UpdateTimeAlert(bool iIs)
	{
		UIButton timeGauge = TimeGauge.GetComponent<UIButton>();
		
		// On each on/off change, the icon turns gray, the gauge goes back to its GaugeColor, and
		// the phase restarts at 0.
		if(iIs != mIsTimeAlert)
		{
			TimeIcon.SetColor(Color.gray);
			timeGauge.SetColor(TimeGauge.GaugeColor);
			mIsTimeAlert = iIs;
			mTimeAlertSeconds = 0.0f;
		}
		
		if(mIsTimeAlert)
		{
			mTimeAlertSeconds += ST_Singleton<ST_Time>.GetInstance().GetDeltaTime() * mTimeAlertSpeed;
			// Subtracting whole cycles keeps the phase in [0, 1) even after a long frame or at a
			// high speed.
			while(mTimeAlertSeconds >= TIME_ALERT_CYCLE)
			{
				mTimeAlertSeconds -= TIME_ALERT_CYCLE;
			}
			
			float time = mTimeAlertSeconds / TIME_ALERT_CYCLE;
			// The sine maps the phase to 0..1. Phase 0 gives 0.5, so at speed 0 the icon alpha
			// stays at 0.75 and the gauge halfway between gray and white.
			time = (Mathf.Sin(2.0f * Mathf.PI * time) + 1.0f) * 0.5f;
			
			Color iconColor = TimeIcon.color;
			iconColor.a = TIME_ALERT_ICON_ALPHA_MIN + (TIME_ALERT_ICON_ALPHA_MAX - TIME_ALERT_ICON_ALPHA_MIN) * time;
			TimeIcon.SetColor(iconColor);
			
			Color gaugeColor = TIME_ALERT_GAUGE_COLOR_MIN + (TIME_ALERT_GAUGE_COLOR_MAX - TIME_ALERT_GAUGE_COLOR_MIN) * time;
			timeGauge.SetColor(gaugeColor);
		}
	}
		
	/*
	 * 脅威アラートの表示を更新
	 * @param iIs アラートをオンにするか
	 */
	public void UpdateCapacityAlert(bool iIs)
	{
		// Alert objects are switched on or off only when the state changes. Unlike the time alert,
		// the phase is not reset here.
		if(iIs != mIsCapacityAlert)
		{
			mIsCapacityAlert = iIs;
			
			foreach(GameObject capacityAlert in CapacityAlerts)
			{
				capacityAlert.SetActive(mIsCapacityAlert);
			}
		}
		
		if(!mIsCapacityAlert)
		{
			return;
		}

		// アルファ位相を計算
		mCapacityAlertSeconds += ST_Singleton<ST_Time>.GetInstance().GetDeltaTime() * mCapacityAlertSpeed;
		while(mCapacityAlertSeconds >= CAPACITY_ALERT_CYCLE)
		{
			mCapacityAlertSeconds -= CAPACITY_ALERT_CYCLE;
		}
		
		// 0～1に正規化してSin変換
		float time = mCapacityAlertSeconds / CAPACITY_ALERT_CYCLE;
		time = (Mathf.Sin(2.0f * Mathf.PI * time) + 1.0f) * 0.5f;
		
		// アルファに設定
		float alpha = CAPACITY_ALERT_ALPHA_MIN + (CAPACITY_ALERT_ALPHA_MAX - CAPACITY_ALERT_ALPHA_MIN) * time;
		
		// Alpha runs from 0.2 to 1.0. Each alert object needs a UIButton for its colour to be set.
		foreach(GameObject capacityAlert in CapacityAlerts)
		{
			UIButton button = capacityAlert.GetComponent<UIButton>();
			
			Color color = button.color;
			color.a = alpha;
			button.SetColor(color);
		}
	}

	/*
	 * ボタンの配置などを更新
	 */
	public override void UpdateStatus()
	{
		ST_UIManager.Parameters uiParam = ST_Singleton<ST_Core>.GetInstance().UIManagerParameters;
		bool isDisableAds = ST_Singleton<Game>.GetInstance().IsDisableAds();

		float baseTop = uiParam.BasedResolution.y * 0.5f;
		baseTop -= isDisableAds ? 0.0f : uiParam.AdViewSize.y;
		foreach(Transform anchorTop in AnchorTops)
		{
			Vector3 position = anchorTop.localPosition;
			position.y = baseTop;
			anchorTop.localPosition = position;
		}

		float baseCenter = isDisableAds ? 0.0f : uiParam.AdViewSize.y;
		baseCenter *= -0.5f;
		foreach(Transform anchorCenter in AnchorCenters)
		{
			Vector3 position = anchorCenter.localPosition;
			position.y = baseCenter;
			anchorCenter.localPosition = position;
		}

		VanishMeteor.UpdateStatus();

		PuzzleManager puzzleManager = ST_Singleton<PuzzleManager>.GetInstance();

		// Runs the per-frame pass at once, so score and capacity are current as soon as the layout
		// is refreshed.
		UpdateStatusPerFrame();
		
		PlanetController planet = puzzleManager.GetPlanet();
		if(planet != null)
		{
			// The planet camera is refreshed after the anchors move, and this is skipped when
			// there is no planet.
			planet.UpdateCameraPosition();
		}
	}
	
	/*
	 * ボタンが押された
	 * @param STEZ_ButtonAction iButton 押されたボタン
	 * @return bool 成功したか？
	 */
	public override bool OnButtonPressed(STEZ_ButtonAction iButton)
	{
		ST_SceneManager sceneManager = ST_Singleton<ST_SceneManager>.GetInstance();
		if(sceneManager.IsChangeScene())
		{
			return false;
		}
		
		if(IsTerminate())
		{
			return false;
		}
		
		if(!IsEnable())
		{
			return false;
		}
		
		if(mIsPressedInFrame)
		{
			return false;
		}

		PuzzleManager puzzleManager = ST_Singleton<PuzzleManager>.GetInstance();
		// While paused, every press is refused, including Pause itself.
		if(puzzleManager.IsPause())
		{
			return false;
		}

		// Item buttons are recognised by their Item parameter. True is returned for any item, even
		// one other than the vanish item.
		if(iButton.IsParameter<Item>())
		{
			Item puzzleItem = iButton.GetParameter<Item>();
			if(puzzleItem.ID == ItemID.VANISH_METEOR)
			{
				StrokeController stroke = puzzleManager.GetStroke();
				if(puzzleItem.GetPossessCount() > 0)
				{
					// A second use is refused while the previous vanisher still exists, so only
					// one item is spent per effect.
					if(!IsRemoveAll())
					{
						mRemoveAllVanisher = stroke.RemoveAll();
						puzzleItem.AddPossessCount(-1);
						// Called after spending the item, so the vanish button's count is
						// refreshed.
						UpdateStatus();
					}
				}
				else
				{
					// With none owned, the puzzle pauses. Only if the pause menu is then booted is
					// the item purchase menu set up and booted, with the pause menu as the one it
					// came from.
					puzzleManager.Pause();

					ST_UIManager uiManager = ST_Singleton<ST_UIManager>.GetInstance();
					Menu_Pause pause = uiManager.GetMenu<Menu_Pause>("Menu_Pause", false);
					if((pause != null) && pause.IsBoot())
					{
						Menu_PurchaseItem purchase = uiManager.GetMenu<Menu_PurchaseItem>("Menu_PurchaseItem", true);
						purchase.SetUp(puzzleItem);
						uiManager.BootMenu(purchase.name, pause);
					}
				}
			}

			return true;
		}
		else if(iButton.name == "Pause")
		{
			if(puzzleManager.IsPlaying())
			{
				puzzleManager.Pause();
			}

			mIsPressedInFrame = true;
			return true;
		}

		return base.OnButtonPressed(iButton);
	}

	/*
	 * エスケープが押された
	 * @return bool 成功したか？
	 */
	protected override bool OnEscape()
	{
		PuzzleManager puzzleManager = ST_Singleton<PuzzleManager>.GetInstance();
		// Escape pauses only while play is running, but it is always reported as handled.
		if(puzzleManager.IsPlaying())
		{
			puzzleManager.Pause();
		}
		
		mIsPressedInFrame = true;
		return true;
	}

	/*
	 * 開始
	 */
	protected override void Awake()
	{
		base.Awake();

		mIsPressedInFrame = false;

		mIsTimeAlert = false;
		mTimeAlertSpeed = 0.0f;
		mTimeAlertSeconds = 0.0f;
		
		mScore = -1;
		mScoreTarget = 0;
		mScoreAdd = 1;
		
		mCapacityNow = -1;
		mCapacityMax = -1;
		mIsCapacityAlert = false;
		
		mCapacityAlertSpeed = 0.0f;
		mCapacityAlertSeconds = 0.0f;
		
		mRemoveAllVanisher = null;
	}
	
	/*
	 * 入場
	 * @param GameObject 復帰する画面のオブジェクト
	 */
	protected override void BringIn(GameObject iResumeObject)
	{
		base.BringIn(iResumeObject);

		mIsPressedInFrame = false;
		
		mIsTimeAlert = false;
		mTimeAlertSpeed = 0.0f;
		mTimeAlertSeconds = 0.0f;
		
		mScore = -1;
		mScoreTarget = 0;
		mScoreAdd = 1;
		
		mCapacityNow = -1;
		mCapacityMax = -1;
		// Unlike Awake, this starts the flag at true. The first per-frame call that computes false
		// then sees a change and deactivates any alert objects left active.
		mIsCapacityAlert = true;
		
		mCapacityAlertSpeed = 0.0f;
		mCapacityAlertSeconds = 0.0f;
		
		mRemoveAllVanisher = null;

		UpdateStatus();
	}
	
	/*
	 * 更新
	 */
	protected override void Update()
	{
		base.Update();

		UpdateStatusPerFrame();
	}

	/*
	 * ボタンが押されたフラグをオフにする
	 */
	private void LateUpdate()
	{
		mIsPressedInFrame = false;
	}

	/*
	 * フレームごとに更新
	 */
	private void UpdateStatusPerFrame()
	{
		UpdateTimeAlert(mIsTimeAlert);
		
		PuzzleManager puzzleManager = ST_Singleton<PuzzleManager>.GetInstance();

		// スコアアニメ
		int scoreTarget = puzzleManager.GetScore();
		// A new target recomputes the step so the count gets there in about one second. From 0 to
		// 600 at 60 FPS the step is 10. A gap of 50 gives 0 by integer division, which is raised
		// to 1 and takes 50 frames; drops use the same rule with a minimum step of -1.
		if(scoreTarget != mScoreTarget)
		{
			mScoreTarget = scoreTarget;
			
			int frameCount = ST_Singleton<ST_Core>.GetInstance().TimeParameters.FPS;
			mScoreAdd = mScoreTarget - mScore;
			if(mScoreAdd > 0)
			{
				mScoreAdd = Mathf.Max(mScoreAdd / frameCount, 1);
			}
			if(mScoreAdd < 0)
			{
				mScoreAdd = Mathf.Min(mScoreAdd / frameCount, -1);
			}
		}
		
		// Once the value passes the target in the step's direction, it snaps to the target, so it
		// never overshoots.
		if(mScore != mScoreTarget)
		{
			mScore += mScoreAdd;

			int gap = mScoreTarget - mScore;
			if(((mScoreAdd > 0) && (gap <= 0))
			   || ((mScoreAdd < 0) && (gap >= 0)))
			{
				mScore = mScoreTarget;
			}

			Score.SetString(mScore.ToString());
		}

		StarGauge.UpdateStatus();

		// 脅威健康
		MeteorManager meteorManager = puzzleManager.GetMeteorManager();
		// Starts from the current alert state, so when there is no meteor manager or the counts
		// are unchanged, the alert stays as it is.
		bool isCapacityAlert = mIsCapacityAlert;
		if(meteorManager != null)
		{
			bool isUpdated = false;

			int capacityNow = meteorManager.GetFloatingCount();
			if(capacityNow != mCapacityNow)
			{
				CapacityNow.Text = capacityNow.ToString();
				mCapacityNow = capacityNow;
				isUpdated = true;
			}
			
			int capacityMax = meteorManager.GetCapacity();
			if(capacityMax != mCapacityMax)
			{
				CapacityMax.Text = capacityMax.ToString();
				mCapacityMax = capacityMax;
				isUpdated = true;
			}

			if(isUpdated)
			{
				// The alert turns on at 80% full or more. Its speed rises linearly from 1 at 0.8
				// to 2 at full, so 9 of 10 gives 1.5.
				float ratio = (float)mCapacityNow / (float)mCapacityMax;
				float ratioMin = 0.8f;
				isCapacityAlert = (ratio >= ratioMin);
				SetCapacityAlertSpeed(1.0f + (ratio - ratioMin) / (1.0f - ratioMin));
			}
		}
		
		// Called every frame so the pulse keeps advancing even when the counts do not change.
		UpdateCapacityAlert(isCapacityAlert);
	}
}
