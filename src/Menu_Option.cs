/*
 * Runs the options menu: sound volume controls, a language picker, and links to the help menu and
 * the privacy policy page. OnButtonPressed dispatches grouped buttons by group name and caller
 * name, changes ST_SoundManager or ST_Localize, and re-runs UpdateStatus to re-anchor the layout
 * and sync the sliders and language labels. Dragging a slider only starts sampling there; Update
 * then feeds the slider value into the volume every frame and plays a tap sound once the SE slider
 * is released. mIsPressedInFrame, cleared in LateUpdate, limits handling to one press per frame.
 */
using UnityEngine;

public class Menu_Option : STEZ_Menu {
	public Transform[]			AnchorTops				= null;
	public Transform[]			AnchorCenters			= null;
					
	public STEZ_Slider			BGMSlider				= null;
	public STEZ_Slider			SESlider				= null;

	public SpriteText[]			Languages				= null;
				
	public SpriteText			PrivacyPolicyLabel		= null;
					
	/// <summary>
	/// Set when the SE slider starts sampling, so that Update can play one tap sound after sampling
	/// stops.
	/// </summary>
	private bool				mIsSamplingSE			= false;

	private bool				mIsPressedInFrame		= false;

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

		ST_GameStrings aGameStrings = ST_Singleton<ST_GameStrings>.GetInstance();
		// Labels are filled by fixed index, so Languages needs at least three entries, in this
		// order.
		Languages[0].Text = aGameStrings.GetString("Option_English");
		Languages[1].Text = aGameStrings.GetString("Option_Japanese");
		Languages[2].Text = aGameStrings.GetString("Option_Korean");

		// The current language's numeric value is used as an index into Languages, so only that
		// language's label is drawn.
		int lLanguage = (int)ST_Singleton<ST_Localize>.GetInstance().GetLanguage();
		for(int i=0; i<Languages.Length; i++) {
			Languages[i].renderer.enabled = (i == lLanguage);
		}

		PrivacyPolicyLabel.Text = aGameStrings.GetString("Option_PrivacyPolicy");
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
					// On and Off set the volume to full or to silent, and UpdateStatus then moves
					// the slider to match.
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
					// This only starts sampling, passing whether the pressed sub-element is
					// something other than the one named Cursor; Update applies the values.
					BGMSlider.StartSampling(subCaller.name != "Cursor");
				}

				mIsPressedInFrame = true;
				return true;
			}
			else if (lButtonGroup.name == "SE") {
				STEZ_ButtonAction aCaller = lButtonGroup.GetCaller();
				if (aCaller.name == "On") {
					aSoundManager.SetVolumeSE(1f);
					// Plays a tap sound right after the new SE volume is set.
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
					SESlider.StartSampling(subCaller.name != "Cursor");
					mIsSamplingSE = true;
				}

				mIsPressedInFrame = true;
				return true;
			}
			else if (lButtonGroup.name == "Language") {
				ST_Localize aLocalize = ST_Singleton<ST_Localize>.GetInstance();
				STEZ_ButtonAction aCaller = lButtonGroup.GetCaller();
				if (aCaller.name == "Previous") {
					int lLanguage = (int)aLocalize.GetLanguage();
					int lMaxLanguage = Languages.Length;
					// Steps back with wraparound over Languages.Length entries: with 3 languages,
					// 0 becomes (0 + 2) % 3 = 2.
					lLanguage = (lLanguage + (lMaxLanguage - 1)) % lMaxLanguage;
					aLocalize.SetLanguage((ST_Language)lLanguage);
					UpdateStatus();
				}
				else if (aCaller.name == "Next") {
					int lLanguage = (int)aLocalize.GetLanguage();
					int lMaxLanguage = Languages.Length;
					// Steps forward with wraparound: with 3 languages, 2 becomes 3 % 3 = 0.
					lLanguage = (lLanguage + 1) % lMaxLanguage;
					aLocalize.SetLanguage((ST_Language)lLanguage);
					UpdateStatus();
				}

				mIsPressedInFrame = true;
				return true;
			}
		}

		if (iButton.name == "Help") {
			// The options menu terminates only if the help menu actually booted.
			if (ST_Singleton<ST_UIManager>.GetInstance().BootMenu("Menu_Help")) {
				Terminate();
			}
			mIsPressedInFrame = true;
			return true;
		}

		if (iButton.name == "PrivacyPolicy") {
			ST_UIManager aUIManager = ST_Singleton<ST_UIManager>.GetInstance();
			Dialog_WebView aDialog = aUIManager.GetMenu<Dialog_WebView>("Dialog_WebView", true);
	
			string lURL = "http://www.game-maker.example/privacy-policies/";
			// Japanese gets its own page; every other language gets the English page.
			lURL += (ST_Singleton<ST_Localize>.GetInstance().GetLanguage() == ST_Language.Japanese) ? "japanese.html" : "english.html";

			aDialog.SetURL(lURL);
		
			// Boots the web view dialog, passing this menu along.
			aUIManager.BootMenu(aDialog.name, this);

			mIsPressedInFrame = true;
			return true;
		}

		return base.OnButtonPressed(iButton);
	}

	//! 戻るボタンが押された時の挙動
	protected override void OnBack() {
		// Leaves for the title menu; the base back handling runs only if that boot succeeded.
		if (ST_Singleton<ST_UIManager>.GetInstance().BootMenu("Menu_Title")) {
			base.OnBack();
		}

		mIsPressedInFrame = true;
	}

	protected override void BringIn(GameObject iResumeObject) {
		base.BringIn(iResumeObject);

		mIsSamplingSE = false;
		mIsPressedInFrame = false;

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
	}

	protected override void Start() {
		base.Start();

		// Each gauge among the child objects is set up once, at start.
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
		// Slider sampling is not applied during scene changes, while the menu is disabled, or
		// while the debug menu is open.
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
}
