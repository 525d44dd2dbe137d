/*
 * Drives the stage-select screen: a paged stage list, level buttons for the stage in view, an
 * energy widget, and a pinch gesture that sets the angle and zoom of StageSelectController.
 * BringIn fills the list from Stages, resets the pinch scale, jumps to the current stage and then
 * calls CheckUnlock. CheckUnlock starts at most one coroutine for a pending stage unlock, level
 * unlock or clear reward. Each of those coroutines sets mIsUnlocking to block input, saves game
 * data and calls CheckUnlock again, so pending events play one after another. Update switches the
 * selected stage when the list page changes and pushes scroll and camera values each frame.
 * mIsPressedInFrame lets only one button press through per frame.
 */
using UnityEngine;
using System.Collections;

public class Menu_Stage : Menu_Shared
{
	/// <summary>
	/// Moved by UpdateStatus to half the base resolution height, lowered by the ad banner height
	/// while ads are shown.
	/// </summary>
	public Transform[] AnchorTops;
	public Transform EnergyLocator;
	public SpriteText PinchMessage;

	public GameObject Perfect;

	public STEZ_PagingList StageList;
	/// <summary>
	/// Indexed by level number minus one; SelectStage sets up one entry per level of the selected
	/// stage.
	/// </summary>
	public UI_Level[] LevelUIs;

	// スケールの最小値
	private const float SCALE_MIN = 1;
	// スケールの最大値
	private const float SCALE_MAX = 1000;
	// 角度の最小値
	private const float ANGLE_MIN = 0;
	// 角度の最大値
	private const float ANGLE_MAX = 30.0f;
	// ズームの最小値
	private const float ZOOM_MIN = 0;
	// ズームの最大値
	private const float ZOOM_MAX = 500;

	private UI_Energy mEnergyUI;
	private STEZ_PinchScale mPinchScale;
	private StageSelectController mController;
	private bool mIsPinch;
	private bool mIsScroll;
	// 開放中かどうか
	private bool mIsUnlocking;
	// レビューはしているかどうか
	private bool mIsReviewQuestion;

	/// <summary>
	/// Set by every handled press and by OnBack, and cleared in LateUpdate, so a second press in
	/// the same frame is refused.
	/// </summary>
	private bool mIsPressedInFrame;

	/// <summary>
	/// Stage whose page is current in StageList; it stays null until the first Update runs
	/// SelectStage.
	/// </summary>
	private Stage mSelectedStage;


	// Public Methods ---------------------------------------------


	// 開封中かどうか
	public bool IsUnlocking()
	{
		return mIsUnlocking;
	}

	public void SetPinch(bool iIs)
	{
		mIsPinch = iIs;
		mPinchScale.SetEnabled(mIsPinch);
	}

	public void SetScroll(bool iIs)
	{
		mIsScroll = iIs;
		StageList.SetEnabled(mIsScroll);
	}
	
	public void SetStage(bool iIs)
	{
		TutorialManager.SetButtons(StageList, iIs);
	}
	public void SetLevel(bool iIs)
	{
		TutorialManager.SetButtons<UI_Level>(LevelUIs, iIs);
	}

	public void SetEnergy(bool iIs)
	{
		TutorialManager.SetButtons(mEnergyUI, iIs);
	}

	public Vector3 GetEnergyPosition()
	{
		return mEnergyUI.transform.position;
	}

	public Vector3 GetStagePosition()
	{
		return StageList.transform.position;
	}

	public Vector3 GetLevelPosition(int iLevel)
	{
		// Takes a 1-based level, so level 1 reads LevelUIs[0].
		return LevelUIs[iLevel-1].transform.position;
	}

	public void SetSelectedStage(Stage iStage, bool iIsDirect = false)
	{
		// Only moves the list page; mSelectedStage and the level buttons change later, when Update
		// sees the new page through SelectStage.
		StageList.SetCurrentPage(iStage.GetIndex(), iIsDirect);
	}

	public override void SetEnable(bool iEnable, bool iIsBlind)
	{
		base.SetEnable(iEnable, iIsBlind);
		// While the menu is disabled, list scrolling stays off whatever SetScroll chose; once
		// enabled it follows mIsScroll again.
		StageList.SetEnabled(iEnable ? mIsScroll : false);
	}

	public override void UpdateStatus()
	{
		ST_UIManager.Parameters rParam = ST_Singleton<ST_Core>.GetInstance().UIManagerParameters;
		bool rIsDisable = ST_Singleton<Game>.GetInstance().IsDisableAds();

		// For example, a base height of 960 gives 480, and with ads shown and a banner height of
		// 100 the anchors end up at 380.
		float rAnchorY = rParam.BasedResolution.y * 0.5f;
		rAnchorY -= rIsDisable ? 0.0f : rParam.AdViewSize.y;

		foreach(Transform rAnchor in AnchorTops)
		{
			Vector3 rPosition = rAnchor.localPosition;
			rPosition.y = rAnchorY;
			rAnchor.localPosition = rPosition;
		}

		PinchMessage.Text = ST_Singleton<ST_GameStrings>.GetInstance().GetString("Stage_PinchMessage");

		// The perfect badge stays hidden until a stage has been selected.
		bool rIsPerfect = mSelectedStage != null && mSelectedStage.IsPerfect();
		Perfect.SetActive(rIsPerfect);

		foreach(STEZ_ScrollListItem rItem in StageList.GetItems())
		{
			UI_Stage rUI = rItem.GetComponent<UI_Stage>();
			rUI.UpdateStatus();
		}
		foreach (UI_Level rItem in LevelUIs)
		{
			rItem.UpdateStatus();
		}

		// Needed because BringIn turns off AutoCalculateScrollMax, so the list gets its limit only
		// from here.
		UpdateScrollMax();
	}

	public override bool OnButtonPressed(STEZ_ButtonAction iButton)
	{
		ST_SceneManager rScene = ST_Singleton<ST_SceneManager>.GetInstance();

		// Presses are refused during a scene change, while terminating or disabled, during an
		// unlock or reward sequence, and after an earlier press in this frame.
		if (rScene.IsChangeScene()) return false;
		if (IsTerminate()) return false;
		if (!IsEnable()) return false;
		if (mIsUnlocking) return false;
		if (mIsPressedInFrame) return false;

		// An open sub-menu gets the press first.
		if (DispachToSubMenu(iButton))
		{
			mIsPressedInFrame = true;
			return true;
		}

		if (iButton.name == "DisableAds")
		{
			ST_Singleton<ST_UIManager>.GetInstance().BootMenu("Menu_PurchaseDisableAds", this);
			mIsPressedInFrame = true;
			return true;
		}
		if (iButton.name == "Message")
		{
			ST_Singleton<ST_UIManager>.GetInstance().BootMenu("Menu_Message", this);
			mIsPressedInFrame = true;
			return true;
		}
		if (iButton.name == "Store")
		{
			ST_Singleton<ST_UIManager>.GetInstance().BootMenu("Menu_Store", this);
			mIsPressedInFrame = true;
			return true;
		}
		if (iButton.name == "UFO")
		{
			// The UFO menu is booted as a sub-menu of the parent menu, not of this one.
			Menu_Shared rMenu = GetParent();
			if(rMenu != null)
			{
				rMenu.BootSubMenu("Menu_UFO", true);
			}
			mIsPressedInFrame = true;
			return true;
		}

		if (iButton is UI_Energy)
		{
			ST_Singleton<ST_UIManager>.GetInstance().BootMenu("Menu_PurchaseEnergy", this);
			mIsPressedInFrame = true;
			return true;
		}

		// Stage and level buttons act only when no sub-menu is open; a locked stage or level still
		// consumes the press without doing anything.
		if (IsSubMenu() == false)
		{
			if (iButton.IsParameter<Stage>())
			{
				Stage rStage = iButton.GetParameter<Stage>();
				if (rStage.IsUnlocked())
				{
					SetSelectedStage(rStage);
				}
				mIsPressedInFrame = true;
				return true;
			}
			else if (iButton.IsParameter<Stage.Level>())
			{
				Stage.Level rLevel = iButton.GetParameter<Stage.Level>();
				if (rLevel.IsUnlocked())
				{
					// Marks both the stage and the level as current before Menu_Ready opens.
					ST_Singleton<Stages>.GetInstance().SetCurrent(mSelectedStage);
					mSelectedStage.SetCurrent(rLevel);
					BootSubMenu("Menu_Ready");
				}
				mIsPressedInFrame = true;
				return true;
			}
		}

		return base.OnButtonPressed(iButton);
	}


	// Protected Methods ---------------------------------------------


	protected override void OnBack()
	{
		// With a sub-menu open, back does nothing here.
		if( IsSubMenu() == true) return;
		
		// タイトルに戻る
		ST_Singleton<ST_SceneManager>.GetInstance().RequestScene(Scene.TITLE);
		mIsPressedInFrame = true;
	}

	protected override void OnBootSubMenu(STEZ_Menu iSubMenu)
	{
		// The list stays frozen, with arrows hidden, while a sub-menu is open; OnTerminateSubMenu
		// restores both from mIsScroll.
		StageList.SetEnabled(false);
		StageList.SetRenderArrows(false);
	}

	protected override void OnTerminateSubMenu(STEZ_Menu iSubMenu)
	{
		StageList.SetEnabled(mIsScroll);
		StageList.SetRenderArrows(mIsScroll);
	}


	// Protected Methods ---------------------------------------------


	protected override void BringIn(GameObject iResumeObject)
	{
		base.BringIn(iResumeObject);

		mController = ST_Singleton<StageSelectController>.GetInstance();

		mIsUnlocking = false;
		mIsReviewQuestion = false;
		mIsPressedInFrame = false;

		ST_UIManager rUIManager = ST_Singleton<ST_UIManager>.GetInstance();
		Stages rStages = ST_Singleton<Stages>.GetInstance();

		// Turned off so that UpdateScrollMax, reached through UpdateStatus, sets the limit from
		// the stage count.
		StageList.AutoCalculateScrollMax = false;
		StageList.ClearItems();
		foreach (Stage rStage in rStages.GetStages())
		{
			UI_Stage rItem = rUIManager.Create<UI_Stage>("UI_Stage");
			StageList.AddItem(rItem.GetComponent<STEZ_ScrollListItem>());
			rItem.SetUp(rStage);
		}

		// Runs before SetSelectedStage, so mSelectedStage may still be null here and the perfect
		// badge is hidden.
		UpdateStatus();

		mPinchScale.SetScaleMin(SCALE_MIN);
		mPinchScale.SetScaleMax(SCALE_MAX);
		// Starting at the maximum scale makes UpdateCamera's rate 0, giving angle ANGLE_MIN and
		// zoom ZOOM_MIN.
		mPinchScale.SetScale(SCALE_MAX);
		UpdateCamera();

		// Jumps straight to the current stage's page.
		SetSelectedStage(rStages.GetCurrent(), true);

		CheckUnlock();
		
		Menu_Universe rMenu = rUIManager.GetMenu<Menu_Universe>("Menu_Universe");
		// When Menu_Universe reports a UFO jump, Menu_Ready opens at once.
		if(rMenu.IsJumpUFO()) {
			BootSubMenu("Menu_Ready");
		}
	}


	// Private Methods ---------------------------------------------


	protected override void Awake()
	{
		base.Awake();

		mEnergyUI = null;
		mPinchScale = gameObject.GetComponent<STEZ_PinchScale>();
		mController = null;
		// Pinch and scroll start allowed; SetPinch and SetScroll can turn them off.
		mIsPinch = true;
		mIsScroll = true;
		mIsUnlocking = false;
		mIsPressedInFrame = false;
		mSelectedStage = null;
	}

	protected override void Start()
	{
		base.Start();

		// mEnergyUI exists only from Start on; SetEnergy and GetEnergyPosition dereference it.
		mEnergyUI = ST_Singleton<ST_UIManager>.GetInstance().Create<UI_Energy>("UI_Energy", EnergyLocator);
		mEnergyUI.SetUp();
	}
	protected override void Update() 
	{	
		base.Update();
		
		if (IsSubMenu() == false)
		{
			// 選択中のステージ更新
			if (SelectStage(StageList.GetCurrentPage()))
			{
				UpdateStatus();
			}
		}


		// The list and pinch respond only when no unlock or reward sequence is running and no
		// sub-menu is open.
		bool rIsEnable = mIsUnlocking == false && IsSubMenu() == false;
		if(rIsEnable)
		{
			StageList.SetEnabled(mIsScroll);

			// Pinch is turned off while StageList reports sampling.
			mPinchScale.SetEnabled(mIsPinch && !StageList.IsSampling());
			UpdateCamera();
		}
		else
		{
			StageList.Stop();
			StageList.SetEnabled(false);

			mPinchScale.SetEnabled(false);
		}

		if (mController != null)
		{
			// The scroll x is limited from below to the negative scroll max; with scroll -900 and
			// a max of 800, -800 is sent.
			float rPageSpanX = StageList.SizeSeconds.x + StageList.SpanSeconds.x;
			Vector2 rScrollMax = StageList.GetScrollMax();
			mController.SetScroll(rPageSpanX, Mathf.Max(StageList.GetScroll().x, -rScrollMax.x));
		}
	}

	void LateUpdate()
	{
		mIsPressedInFrame = false;
	}

	void OnDialogFinish(STEZ_Dialog iDialog)
	{
		ST_UIManager.Parameters rParam = ST_Singleton<ST_Core>.GetInstance().UIManagerParameters;
		// Only the review question booted by CheckUnlock is handled; whatever the answer, the
		// question is recorded as asked and saved.
		if(iDialog.name == rParam.Name_CommonDialog && mIsReviewQuestion)
		{
			if (iDialog.GetResult() == STEZ_Dialog.Button.YES)
			{
				ST_Singleton<Native>.GetInstance().OpenReview();
			}

			ST_Singleton<Game>.GetInstance().SetReviewQuestion(true);
			ST_Singleton<ST_GameData>.GetInstance().Save();
			mIsReviewQuestion = false;
		}
	}


	// Private Methods ---------------------------------------------


	// 開封状態チェック
	private void CheckUnlock()
	{
		Stage[] rStages = ST_Singleton<Stages>.GetInstance().GetStages();
		for (int i = 0; i < rStages.Length; i++)
		{
			// Stages are scanned in order, and for a stage without a pending unlock its levels are
			// scanned; the first pending event found starts a coroutine and ends the scan.
			if (rStages[i].IsUnlockRequest())
			{
				StageList.SetEnabled(false);
				StageList.SetRenderArrows(false);
				StartCoroutine(Unlock(rStages[i]));
				return;
			}
			else
			{
				Stage.Level[] rLevels = rStages[i].Levels;
				for (int j = 0; j < rLevels.Length; j++)
				{
					if (rLevels[j].IsUnlockRequest())
					{
						StageList.SetEnabled(false);
						StageList.SetRenderArrows(false);
						StartCoroutine(Unlock(rLevels[j]));
						return;
					}
					else if (rLevels[j].IsClear() && !rLevels[j].IsReward() && rLevels[j].RewardID != ItemID.NONE)
					{
						StageList.SetEnabled(false);
						StageList.SetRenderArrows(false);
						StartCoroutine(Reward(rLevels[j]));
						return;
					}
				}
			}
		}

		// レビュー
		if(rStages[1].IsUnlocked() && !ST_Singleton<Game>.GetInstance().IsReviewQuestion())
		{
			string rMessage = ST_Singleton<ST_GameStrings>.GetInstance().GetString("ReviewMessage");
			// Holds whether the dialog booted, so OnDialogFinish reacts only to a dialog that was
			// shown.
			mIsReviewQuestion = ST_Singleton<ST_UIManager>.GetInstance().BootCommonDialogYesNo(gameObject, rMessage);
		}
	}

	// 開封(Stage)
	private IEnumerator Unlock(Stage iStage)
	{
		// 入力不可に
		SetEnable(false, false);

		// 開封中
		mIsUnlocking = true;

		// ウェイト
		yield return new WaitForSeconds(0.5f);

		// ステージクリア演出
		Transform rClear = ST_Singleton<ST_UIManager>.GetInstance().Create<Transform>("UI_Production_StageClear", transform);

		// ステージ開放
		iStage.SetUnlocked(true);
		// Unlocking a stage also unlocks its first level.
		iStage.SetUnlockRequest(false);
		iStage.Levels[0].SetUnlocked(true);
		iStage.Levels[0].SetUnlockRequest(false);
		UpdateStatus();

		// レベル開放演出
		Transform rStage = StageList.GetItem(iStage.GetIndex()).transform;
		Transform rUnlock = ST_Singleton<ST_UIManager>.GetInstance().Create<Transform>("UI_Production_LevelUnlock", rStage);
		rUnlock.localPosition = Vector3.back * 10;
		// Detached from the list item so the effect keeps its place while the list scrolls.
		rUnlock.parent = null;

		// ウェイト
		yield return new WaitForSeconds(0.5f);

		// SE
		ST_Singleton<ST_SoundManager>.GetInstance().PlaySE(SE.CLEAR_STAGE);

		// 演出待ち
		while(rClear != null)
		{
			// Each wait ends when Unity reports the production object as destroyed, which compares
			// equal to null.
			yield return null;
		}
		while (rUnlock != null)
		{
			yield return null;
		}
		UpdateStatus();

		// スクロール
		float rScrollRate = StageList.ScrollRate;
		// Scrolls to the new stage at half speed; the old rate is restored after the wait.
		StageList.ScrollRate = rScrollRate * 0.5f;
		StageList.SetCurrentPage(iStage.GetIndex());

		// ウェイト
		yield return new WaitForSeconds(0.5f);

		StageList.ScrollRate = rScrollRate;

		// 解除
		SetEnable(true, false);
		mIsUnlocking = false;
		ST_Singleton<ST_GameData>.GetInstance().Save();

		// Picks up the next pending event, if any.
		CheckUnlock();
	}

	// 開封(Level)
	private IEnumerator Unlock(Stage.Level iLevel)
	{
		// 入力不可に
		SetEnable(false, false);

		// 開封中
		mIsUnlocking = true;

		// ウェイト
		yield return new WaitForSeconds(0.5f);

		// 惑星演出
		Transform rPlanet = mController.GetPlanet(iLevel.GetStage().ID);
		Animator rPlanetAnimation = rPlanet.GetComponentInChildren<Animator>();
		// The animator's Level parameter is zero-based, so level 2 sets 1.
		rPlanetAnimation.SetInteger("Level", iLevel.GetLevel() - 1);

		Transform rResource = ST_Singleton<ST_Resources>.GetInstance().Get<Transform>("Effects/UnlockLevel");
		Transform rUnlockEffect = ST_Unity.Instantiate(rResource, rPlanet);
		rResource = null;

		ST_Singleton<ST_SoundManager>.GetInstance().PlaySE(SE.UNLOCK_LEVEL);

		// UI開放
		iLevel.SetUnlocked(true);
		iLevel.SetUnlockRequest(false);
		UpdateStatus();

		// レベル開放演出
		Transform rLevel = LevelUIs[iLevel.GetLevel() - 1].transform;
		Transform rUnlock = ST_Singleton<ST_UIManager>.GetInstance().Create<Transform>("UI_Production_LevelUnLock", rLevel);
		rUnlock.localPosition = Vector3.back * 10;
		Transform rUnlockPlanet = ST_Singleton<ST_UIManager>.GetInstance().Create<Transform>("UI_Production_LevelUnLockPlanet");

		// 演出待ち
		while(rUnlockEffect != null)
		{
			yield return null;
		}
		while (rUnlock != null)
		{
			yield return null;
		}
		while (rUnlockPlanet != null)
		{
			yield return null;
		}

		// 解除
		SetEnable(true, false);
		mIsUnlocking = false;
		ST_Singleton<ST_GameData>.GetInstance().Save();

		CheckUnlock();
	}

	// 報酬演出
	private IEnumerator Reward(Stage.Level iLevel)
	{
		// 入力不可に
		SetEnable(false, false);

		// 開封中
		mIsUnlocking = true;

		// ウィンドウブート
		ST_UIManager rUIManager = ST_Singleton<ST_UIManager>.GetInstance();
		Menu_ClearReward rRewardMenu = rUIManager.GetMenu<Menu_ClearReward>("Menu_ClearReward", true);
		rRewardMenu.SetUp(iLevel);
		while (!rRewardMenu.IsBoot())
		{
			// The boot is retried every frame until the menu reports booted, then the loop below
			// waits for it to close.
			rUIManager.BootMenu(rRewardMenu.name, gameObject);
			yield return null;
		}
		while (rRewardMenu.IsBoot())
		{
			yield return null;
		}

		// 解除
		SetEnable(true, false);
		mIsUnlocking = false;

		// 報酬付与
		Item rItem = ST_Singleton<Items>.GetInstance().GetItem(iLevel.RewardID);
		// The reward flag is set and REWARD_COUNT added only when the item is found.
		if (rItem != null)
		{
			iLevel.SetReward(true);
			rItem.AddPossessCount(Stage.Level.REWARD_COUNT);
		}

		ST_Singleton<ST_GameData>.GetInstance().Save();

		UpdateStatus();

		CheckUnlock();
	}

	// ステージの選択
	private bool SelectStage(int iIndex)
	{
		// The list page index is used directly as the stage index; page 2 selects GetStages()[2].
		Stage rSelectedStage = ST_Singleton<Stages>.GetInstance().GetStages()[iIndex];
		if (rSelectedStage == mSelectedStage) return false;

		for (int i = 0; i < rSelectedStage.Levels.Length; i++)
		{
			LevelUIs[i].SetUp(rSelectedStage.Levels[i]);
		}

		mSelectedStage = rSelectedStage;
		ST_Singleton<StageSelectController>.GetInstance().SetSelectedStage(mSelectedStage != null ? mSelectedStage.ID : 0);

		return true;
	}

	// スクロールの最大値更新
	private void UpdateScrollMax()
	{
		UpdateScrollMax(ST_Singleton<Stages>.GetInstance().GetStages().Length);
	}
	private void UpdateScrollMax(int iCount)
	{
		Vector2 rPageScrollSize = StageList.SizeSeconds + StageList.SpanSeconds;
		// Worked example: SizeSeconds.x 10, SpanSeconds.x 2 and 5 stages give 12 * 5 - 2 = 58;
		// minus RenderSeconds.x 10 gives 48, and the limit is 0 when every page fits on screen.
		Vector2 rScrollMax = rPageScrollSize * iCount - StageList.SpanSeconds;
		rScrollMax.x = Mathf.Max(rScrollMax.x - StageList.RenderSeconds.x, 0);
		rScrollMax.y = Mathf.Max(rScrollMax.y - StageList.RenderSeconds.y, 0);
		StageList.SetScrollMax(rScrollMax);
	}

	// カメラ更新
	private void UpdateCamera()
	{
		if (mController == null) return;

		float rScale = mPinchScale.GetScale();
		float rScaleMin = mPinchScale.GetScaleMin();
		float rScaleMax = mPinchScale.GetScaleMax();

		// Maps scale to a rate from 0 to 1: scale 1000 gives 0, scale 1 gives 1, and scale 500.5
		// gives 0.5, which means angle 15 and zoom 250.
		float rRate = Mathf.Clamp((rScaleMax - rScale) / (rScaleMax - rScaleMin), 0, 1);
		mController.SetAngle(ANGLE_MIN + ANGLE_MAX * rRate);
		mController.SetZoom(ZOOM_MIN + ZOOM_MAX * rRate);
	}
}
