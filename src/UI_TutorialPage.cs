/*
 * Shows one tutorial page as a menu. SetUp picks the page index. UpdateStatus rebuilds the name,
 * description and image from index-based string keys and resource paths whenever the page was
 * marked dirty or the localization language changed. BringIn forces a rebuild and restarts a
 * timer, which Update uses to close the page on a touch once more than one second has passed.
 */
using UnityEngine;

public class UI_TutorialPage : STEZ_Menu {
	/// <summary>
	/// Keys and paths embed a three-digit index, so 3 becomes Tutorial_Name_003.
	/// </summary>
	private const string FORMAT_NAME = "Tutorial_Name_{0:000}";
	private const string FORMAT_DESCRIPTION = "Tutorial_Description_{0:000}";
	private const string FORMAT_IMAGE_PATH = "TutorialImages/Image_{0:000}";

	//==================================================
	// 変数(SerializeField)
	//==================================================

	// 名前.
	public SpriteText Name;
	// 解説.
	public SpriteText Description;
	// 画像配置場所.
	public Transform ImageLocator;
	
	//==================================================
	// 変数
	//==================================================

	// 番号.
	private int mIndex;
	// 言語.
	private ST_Language mLanguage;
	// 再構築しなければならないかどうか.
	private bool mIsDirty;
	// 経過時間.
	private float mSeconds;

	//==================================================
	// 関数(Public)
	//==================================================

	/// <summary>
	/// ページの設定をする.
	/// </summary>
	/// <param name="iIndex">ページ番号</param>
	public void SetUp(int iIndex) {
		mIndex = iIndex;
		mIsDirty = true;
	}
	/// <summary>
	/// ステータスを更新する.
	/// </summary>
	public override void UpdateStatus() {
		//----------------------------------------------------------------------.
		ST_Language aLanguage = ST_Singleton<ST_Localize>.GetInstance().GetLanguage();
		// This is checked on every call; the image is only destroyed and recreated when something
		// changed.
		if (!mIsDirty && aLanguage == mLanguage) {
			return;
		}

		//----------------------------------------------------------------------.
		ST_Unity.DestroyChildren(ImageLocator);

		//----------------------------------------------------------------------.
		ST_GameStrings aGameStrings = ST_Singleton<ST_GameStrings>.GetInstance();
		Name.Text = aGameStrings.GetString(string.Format(FORMAT_NAME, mIndex));
		Description.Text = aGameStrings.GetString(string.Format(FORMAT_DESCRIPTION, mIndex));
		// The image number is the page index plus 5, so page 0 loads TutorialImages/Image_005
		// while its text keys use 000.
		string aImagePath = string.Format(FORMAT_IMAGE_PATH, mIndex + 1 + 4); // チュートリアル.
		ST_Singleton<ST_UIManager>.GetInstance().Create<Transform>(aImagePath, ImageLocator, true);
		
		//----------------------------------------------------------------------.
		mLanguage = aLanguage;
		mIsDirty = false;
	}
	/// <summary>
	/// 引き込み開始.
	/// </summary>
	/// <param name="iResumeObject">呼び出し先のメニューオブジェクト</param>
	protected override void BringIn(GameObject iResumeObject) {
		//----------------------------------------------------------------------.
		base.BringIn(iResumeObject);
		mSeconds = 0.0f;
		mIsDirty = true;
		UpdateStatus();
	}
	
	//==================================================
	// 関数(Private)
	//==================================================

	/// <summary>
	/// 覚醒.
	/// </summary>
	protected override void Awake() {
		//----------------------------------------------------------------------.
		base.Awake();
		
		//----------------------------------------------------------------------.
		mIndex = -1;
		// mLanguage is only stored at the end of a rebuild, so this starting value is replaced on
		// the first UpdateStatus that rebuilds.
		mLanguage = (ST_Language)(-1); // NONE.
		mIsDirty = false;
		mSeconds = 0.0f;
	}
	/// <summary>
	/// 動作.
	/// </summary>
	protected override void Update() {
		//----------------------------------------------------------------------.
		base.Update();

		//----------------------------------------------------------------------.
		ST_InputManager.Touch aTouch = new ST_InputManager.Touch();
		// Touches are ignored until more than one second after BringIn. A touch at 0.5 seconds
		// does nothing, and the first touch after that point calls Terminate.
		if (mSeconds > 1.0f) {
			if (ST_Singleton<ST_InputManager>.GetInstance().GetTouch(ref aTouch)) {
				Terminate();
			}
		}
		else {
			// Time comes from ST_Time's delta, and accumulation stops once the timer passes one
			// second.
			mSeconds += ST_Singleton<ST_Time>.GetInstance().GetDeltaTime();
		}
	}
}
