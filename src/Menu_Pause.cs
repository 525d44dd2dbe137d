/*
 * Runs the in-game pause menu, with the same volume controls as the options menu plus Resume and
 * Quit. Resume and back both set mIsResume and terminate, and OnTerminateFinish resumes the puzzle
 * only when that flag is set. Quit opens a yes/no dialog and records that it is waiting for it; on
 * a yes answer, OnDialogFinish finishes the puzzle and, when some score was made, takes one
 * energy. Slider sampling is applied in Update, and mIsPressedInFrame, cleared in LateUpdate, lets
 * only one press act per frame.
 */
using UnityEngine;

public class Menu_Pause : STEZ_Menu {
	public Transform[]			AnchorTops				= null;
	public Transform[]			AnchorCenters			= null;

	public STEZ_Slider			BGMSlider				= null;
	public STEZ_Slider			SESlider				= null;
	public GameObject			Quit					= null;
	public GameObject			Resume					= null;

	private bool				mIsSamplingSE			= false;
			
	private bool				mIsPressedInFrame		= false;

	/// <summary>
	/// Set by Resume or back just before Terminate, and read in OnTerminateFinish.
	/// </summary>
	private bool				mIsResume				= false;

	/// <summary>
	/// Holds whether the quit dialog booted, so that OnDialogFinish reacts only to that dialog.
	/// </summary>
	private bool				mIsQuitQuestion			= false;

	public void SetQuit(bool iIs) {
		TutorialManager.SetButtons(Quit, iIs);
	}

	public void SetResume(bool iIs) {
		TutorialManager.SetButtons(Resume, iIs);
	}

	//! 表記を更新する
	public override void UpdateStatus() {
		ST_UIManager.Parameters aUIParameters = ST_Singleton<ST_Core>.GetInstance().UIManagerParameters;		
		bool aIsDisableAds = ST_Singleton<Game>.GetInstance().IsDisableAds();
		float lAnchorTopY = aUIParameters.BasedResolution.y * 0.5f;
		lAnchorTopY -= aIsDisableAds ? 0 : aUIParameters.AdViewSize.y;
		foreach(Transform lAnchorTop in AnchorTops) {
			Vector3 lPosition = lAnchorTop.localPosition;
			lPosition.y = lAnchorTopY;
			lAnchorTop.localPosition = lPosition;
		}
		float lAnchorCenterY = (aIsDisableAds ? 0 : aUIParameters.AdViewSize.y) * -0.5f;
		foreach(Transform lAnchorCenter in AnchorCenters) {
			Vector3 lPosition = lAnchorCenter.localPosition;
			lPosition.y = lAnchorCenterY;
			lAnchorCenter.localPosition = lPosition;
		}

		ST_SoundManager aSoundManager = ST_Singleton<ST_SoundManager>.GetInstance();
		BGMSlider.SetValue(aSoundManager.GetVolumeBGM());
		SESlider.SetValue(aSoundManager.GetVolumeSE());
	}

	//! ボタンが押された時の挙動
	public override bool OnButtonPressed(STEZ_ButtonAction iButton) {
		ST_SceneManager aSceneManager = ST_Singleton<ST_SceneManager>.GetInstance();
		if (aSceneManager.IsChangeScene()) {
			return false;
		}
		if (IsTerminate()) {
			return false;
		}
		if (!IsEnable()) {
			return false;
		}
		if (mIsPressedInFrame) {
			return false;
		}

		STEZ_ButtonGroup lButtonGroup = iButton as STEZ_ButtonGroup;
		if (lButtonGroup != null) {
			ST_SoundManager aSoundManager = ST_Singleton<ST_SoundManager>.GetInstance();
			if (lButtonGroup.name == "BGM") {
				STEZ_ButtonAction aCaller = lButtonGroup.GetCaller();
				if (aCaller.name == "On") {
					aSoundManager.SetVolumeBGM(1f);
					UpdateStatus();
				}
				else if (aCaller.name == "Off") {
					aSoundManager.SetVolumeBGM(0f);
					UpdateStatus();
				}
				else if (aCaller.name == "Slider") {
					STEZ_ButtonGroup subGroup = aCaller as STEZ_ButtonGroup;
					STEZ_ButtonAction subCaller = subGroup.GetCaller();
					// This only starts sampling; Update then applies the slider value each frame.
					BGMSlider.StartSampling(subCaller.name != "Cursor");
				}

				mIsPressedInFrame = true;
				return true;
			}
			else if (lButtonGroup.name == "SE") {
				STEZ_ButtonAction aCaller = lButtonGroup.GetCaller();
				if (aCaller.name == "On") {
					aSoundManager.SetVolumeSE(1f);
					aSoundManager.PlaySE(SE.TAP_BUTTON);
					UpdateStatus();
				}
				else if (aCaller.name == "Off") {
					aSoundManager.SetVolumeSE(0f);
					aSoundManager.PlaySE(SE.TAP_BUTTON);
					UpdateStatus();
				}
				else if (aCaller.name == "Slider") {
					STEZ_ButtonGroup subGroup = aCaller as STEZ_ButtonGroup;
					STEZ_ButtonAction subCaller = subGroup.GetCaller();
					// Flags SE sampling so that a tap sound plays once the slider is released.
					SESlider.StartSampling(subCaller.name != "Cursor");
					mIsSamplingSE = true;
				}

				mIsPressedInFrame = true;
				return true;
			}
		}

		if (iButton.name == "Resume") {
			// The flag must be set before Terminate so that OnTerminateFinish resumes the puzzle.
			mIsResume = true;
			Terminate();
			mIsPressedInFrame = true;
			return true;
		}

		if (iButton.name == "Quit") {
			ST_GameStrings aGameStrings = ST_Singleton<ST_GameStrings>.GetInstance();
			ST_UIManager aUIManager = ST_Singleton<ST_UIManager>.GetInstance();
			string lMessage = aGameStrings.GetString("Pause_QuitQuestion");
			// Stores whether the yes/no dialog booted; if it did not, OnDialogFinish ignores any
			// dialog result.
			mIsQuitQuestion = aUIManager.BootCommonDialogYesNo(gameObject, lMessage);

			mIsPressedInFrame = true;
			return true;
		}

		return base.OnButtonPressed(iButton);
	}

	//! 戻るボタンが押された時の挙動
	protected override void OnBack() {
		mIsResume = true;
		Terminate();

		mIsPressedInFrame = true;
	}

	protected override void OnTerminateFinish() {
		base.OnTerminateFinish();

		// A termination without Resume or back does not resume the puzzle, and the flag is cleared
		// so a later close does not resume it again.
		if (mIsResume) {
			ST_Singleton<PuzzleManager>.GetInstance().ResumeFromPause();

			mIsResume = false;
		}
	}

	protected override void BringIn(GameObject iResumeObject) {
		base.BringIn(iResumeObject);

		mIsSamplingSE = false;
		mIsPressedInFrame = false;
		// Each time the menu is brought in, leftover resume and quit states are reset.
		mIsResume = false;
		mIsQuitQuestion = false;

		UpdateStatus();
	}

    ///@cond
    // ==============================
    // MonoBehaviourMethod
    // ==============================
	protected override void Awake() {
		base.Awake();

		mIsSamplingSE = false;
		mIsPressedInFrame = false;
		mIsResume = false;
		mIsQuitQuestion = false;
	}

	protected override void Start() {
		base.Start();

		foreach(STEZ_Gauge aGauge in GetComponentsInChildren<STEZ_Gauge>()) {
			aGauge.SetUp();
		}
	}

	protected override void Update() {
		base.Update();
		
		ST_SceneManager aSceneManager = ST_Singleton<ST_SceneManager>.GetInstance();
		if (aSceneManager.IsChangeScene()) {
			return;
		}
		if (!IsEnable()) {
			return;
		}
		if (ST_Singleton<ST_DebugManager>.GetInstance().IsDebugMenu()) {
			return;
		}

		ST_SoundManager aSoundManager = ST_Singleton<ST_SoundManager>.GetInstance();
		if (BGMSlider.IsSampling()) {
			aSoundManager.SetVolumeBGM(BGMSlider.GetValue());
		}

		if (SESlider.IsSampling()) {
			aSoundManager.SetVolumeSE(SESlider.GetValue());
		}
		else if (mIsSamplingSE) {
			aSoundManager.PlaySE(SE.TAP_BUTTON);
			mIsSamplingSE = false;
		}
	}

	void LateUpdate() {
		mIsPressedInFrame = false;
	}
    ///@endcond

	private void OnDialogFinish(STEZ_Dialog iDialog) {
		if (mIsQuitQuestion) {
			// On yes, the puzzle finishes toward the stage scene; one energy is taken only if the
			// score is above 0.
			if (iDialog.GetResult() == Button.YES) {
				ST_Singleton<PuzzleManager>.GetInstance().Finish(Scene.STAGE);

				if (ST_Singleton<PuzzleManager>.GetInstance().GetScore() > 0) {
					ST_Singleton<EnergyManager>.GetInstance().AddEnergy(-1);
				}
			}

			// Cleared whatever the answer, so later dialogs are ignored until Quit is pressed
			// again.
			mIsQuitQuestion = false;
		}
	}
}
