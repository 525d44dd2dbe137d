/*
 * Runs the ranking panel for one stage level. Initialize binds a menu and a level. UpdateRanking
 * cancels any pending request and asks SocialManager for the level's ranking, and OnGetRanking
 * fills the scroll list when the reply arrives. mLevel doubles as the active flag: Initialize
 * ignores calls while one is set, and Terminate and the callbacks do nothing once it is cleared.
 * mGetRanking holds the single request in flight, so a replaced reply is dropped. Row buttons send
 * energy to that user, and the connect button starts a Facebook login.
 */
using UnityEngine;

public class UI_Ranking : MonoBehaviour {
	//==================================================
	// 変数(SerializeField)
	//==================================================
	
	// Facebookアイコン.
	public UI_FacebookIcon FaceIcon;
	// 順位(値).
	public SpriteText RankValue;
	// 順位(全部).
	public SpriteText RankTotal;
	// スコア.
	public SpriteText Score;
	// Facebookに接続する.
	public GameObject FacebookConnect;
	// ランキングリスト.
	public STEZ_ScrollList Ranking;

	//==================================================
	// 変数
	//==================================================
	
	// メニュー.
	private STEZ_Menu mMenu;
	// ステージレベル.
	private Stage.Level mLevel;
	// ランキング取得API.
	private SocialAPIs.GetRanking mGetRanking;

	//==================================================
	// 関数(Public)
	//==================================================

	/// <summary>
	/// Facebookに接続するかどうかを設定する.
	/// </summary>
	/// <param name="iIs">Facebookに接続するかどうか</param>
	public void SetFacebook(bool iIs) {
		// Passes the flag to TutorialManager.SetButtons for the connect button; whether that
		// button is visible is set separately in UpdateStatus.
		TutorialManager.SetButtons(FacebookConnect, iIs);
	}
	/// <summary>
	/// 初期化する.<br />
	/// </summary>
	/// <param name="iMenu">メニュー</param>
	/// <param name="iLevel">ステージレベル</param>
	public void Initialize(STEZ_Menu iMenu, Stage.Level iLevel) {
		//----------------------------------------------------------------------.
		if (mLevel != null) {
			// A second Initialize before Terminate is ignored, keeping the first menu and level.
			return;
		}

		//----------------------------------------------------------------------.
		mMenu = iMenu;
		mLevel = iLevel;
	}
	/// <summary>
	/// 終了処理をする.
	/// </summary>
	public void Terminate() {
		//----------------------------------------------------------------------.
		if (mLevel == null) {
			return;
		}

		//----------------------------------------------------------------------.
		if (mGetRanking != null) {
			// The list is cleared only when a request is outstanding. Cancelling it and dropping
			// the reference means a later reply fails the identity test in OnGetRanking.
			Ranking.ClearItems(true);
			mGetRanking.Cancel();
			mGetRanking = null;
		}
		mMenu = null;
		mLevel = null;
	}
	/// <summary>
	/// ランキングを更新する.
	/// </summary>
	public void UpdateRanking() {
		//----------------------------------------------------------------------.
		Ranking.ClearItems(true);
		// The rank fields show dashes until a reply supplies positive values.
		RankValue.Text = "----";
		RankTotal.Text = "----";

		//----------------------------------------------------------------------.
		if (mGetRanking != null) {
			mGetRanking.Cancel();
			mGetRanking = null;
		}
		SocialManager aSocialManager = ST_Singleton<SocialManager>.GetInstance();
		// When not connected, the list stays empty and no request is made.
		if (!aSocialManager.IsConnected()) {
			return;
		}
		// Needs Initialize to have set mLevel; the reply comes back through OnGetRanking.
		mGetRanking = new SocialAPIs.GetRanking(mLevel.GetStage().ID, mLevel.GetLevel(), OnGetRanking);
		aSocialManager.Request(mGetRanking);
	}
	/// <summary>
	/// ステータスを更新する.
	/// </summary>
	public void UpdateStatus() {
		//----------------------------------------------------------------------.
		SocialManager aSocialManager = ST_Singleton<SocialManager>.GetInstance();
		if (aSocialManager.IsConnected()) {
			// The player's own icon is shown only when connected and a Facebook user is known. The
			// connect button is shown exactly when not connected.
			FacebookUser aFacebookUser = ST_Singleton<FacebookManager>.GetInstance().GetMyself();
			FaceIcon.SetUser(aFacebookUser != null ? aFacebookUser.GetID() : null);
			FacebookConnect.SetActive(false);
		}
		else {
			FaceIcon.SetUser(null);
			FacebookConnect.SetActive(true);
		}

		//----------------------------------------------------------------------.
		foreach (STEZ_ScrollListItem aItem in Ranking.GetItems()) {
			// Each list row is expected to carry a UI_HighScoreUser component.
			UI_HighScoreUser aUI = aItem.GetComponent<UI_HighScoreUser>();
			aUI.UpdateStatus();
		}

		//----------------------------------------------------------------------.
		Score.Text = (mLevel != null && mLevel.IsClear()) ? mLevel.GetScore().ToString() : "---------";
	}
	/// <summary>
	/// ボタンが押された時の処理.
	/// </summary>
	/// <param name="iButton">ボタン</param>
	/// <returns>falseでこの関数は機能しない</returns>
	public bool OnButtonPressed(STEZ_ButtonAction iButton) {
		//----------------------------------------------------------------------.
		ST_UIManager aUIManager = ST_Singleton<ST_UIManager>.GetInstance();

		//----------------------------------------------------------------------.
		if (iButton.IsParameter<HighScoreUser>()) {
			// A row button sends energy to that single user's Facebook ID; OnSendEnergy then only
			// refreshes the panel.
			HighScoreUser aUser = iButton.GetParameter<HighScoreUser>();
			SocialManager aSocialManager = ST_Singleton<SocialManager>.GetInstance();
			aSocialManager.Request(new SocialAPIs.SendEnergy(new string[]{aUser.FacebookID}, OnSendEnergy));
			return true;
		}

		//----------------------------------------------------------------------.
		if (iButton.name == "FacebookConnect") {
			SocialManager aSocialManager = ST_Singleton<SocialManager>.GetInstance();
			if (!aSocialManager.IsConnected()) {
				// If already connected, the press is still reported as handled but does nothing.
				// Otherwise the login request is sent first, the dialog is given the same API
				// object, and the dialog is opened with mMenu.
				Dialog_Facebook aDialog = aUIManager.GetMenu<Dialog_Facebook>("Dialog_Facebook", true);
				var aAPI = new SocialAPIs.FacebookLogin(OnFacebookLogin);
				aSocialManager.Request(aAPI);
				aDialog.SetUp(aAPI);
				
				aUIManager.BootMenu(aDialog.name, mMenu);
			}

			//----------------------------------------------------------------------.
			return true;
		}

		//----------------------------------------------------------------------.
		return false;
	}

	//==================================================
	// 関数(Private)
	//==================================================

	/// <summary>
	/// 覚醒.
	/// </summary>
	private void Awake() {
		mMenu = null;
		mLevel = null;
		mGetRanking = null;
	}
	/// <summary>
	/// Facebookログインの処理.
	/// API側でのスレッドが終了した後に呼び出される
	/// </summary>
	/// <param name="iAPI">実行が終了したAPIクラス</param>
	private void OnFacebookLogin(SocialAPI iAPI) {
		//----------------------------------------------------------------------.
		if (mLevel == null) {
			// Logins that finish after Terminate are ignored; otherwise the ranking is requested
			// again and the panel redrawn.
			return;
		}

		//----------------------------------------------------------------------.
		UpdateRanking();
		UpdateStatus();
	}
	/// <summary>
	/// ランキングを取得する.
	/// API側でのスレッドが終了した後に呼び出される
	/// </summary>
	/// <param name="iAPI">実行が終了したAPIクラス</param>
	private void OnGetRanking(SocialAPI iAPI) {
		//----------------------------------------------------------------------.
		if (mLevel == null) {
			return;
		}

		//----------------------------------------------------------------------.
		if (iAPI != mGetRanking) {
			// Drops replies from requests that a later UpdateRanking replaced.
			return;
		}

		//----------------------------------------------------------------------.
		if (iAPI.IsCancel()) {
			return;
		}
		if (iAPI.IsError()) {
			return;
		}

		//----------------------------------------------------------------------.
		int aRank = mGetRanking.GetRank();
		int aTotal = mGetRanking.GetTotal();
		// A non-positive rank or total keeps the dashes.
		RankValue.Text = aRank > 0 ? aRank.ToString() : "----";
		RankTotal.Text = aTotal > 0 ? aTotal.ToString() : "----";

		//----------------------------------------------------------------------.
		ST_UIManager aUIManager = ST_Singleton<ST_UIManager>.GetInstance();
		HighScoreUser[] aUsers = mGetRanking.GetUsers();
		// Creates at most min(total, users returned) rows, so a total of 3 with 10 users gives 3
		// rows.
		for (int i = 0, aLen = Mathf.Min(aTotal, aUsers.Length); i < aLen; ++i) {
			UI_HighScoreUser aUser = aUIManager.Create<UI_HighScoreUser>("UI_HighScoreUser");
			Ranking.AddItem(aUser.GetComponent<STEZ_ScrollListItem>());
			aUser.SetUp(aUsers[i]);
		}

		//----------------------------------------------------------------------.
		UpdateStatus();
	}
	/// <summary>
	/// エネルギーの送信処理.
	/// API側でのスレッドが終了した後に呼び出される
	/// </summary>
	/// <param name="iAPI">実行が終了したAPIクラス</param>
	private void OnSendEnergy(SocialAPI iAPI) {
		//----------------------------------------------------------------------.
		if (mLevel == null) {
			return;
		}

		//----------------------------------------------------------------------.
		UpdateStatus();
	}
}
