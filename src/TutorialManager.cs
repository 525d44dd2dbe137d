/*
 * Runs the game's scripted tutorials as coroutines and keeps per-phase finished flags that are
 * saved and loaded through ST_GameData. BootTutorial picks the first unfinished phase among title,
 * stage 1, puzzle and stage 2, and starts it only when the scene being requested matches that
 * phase. The tutorial coroutine then locks menu controls, shows numbered messages in a dialog,
 * places cached guide graphics, and waits for outside calls before it marks its phase finished.
 * mIsBoot blocks a second tutorial while one runs, and mIsFeedback and mIsMessage are the flags
 * that Feedback and OnDialogFinish change to let a waiting coroutine continue. Static helpers turn
 * STEZ_Button components on or off and find child transforms by name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialManager : ST_Singleton<TutorialManager>, ST_ISaveLoad
{
	//==========================================
	// 定数.
	//==========================================
	const string DIALOG_NAME = "Dialog_Tutorial";
	/// <summary>
	/// Name under which Initialize hands this object to the ST_GameData singleton.
	/// </summary>
	const string KEY = "TTR";
	const string KEY_ENABLED = "Enabled";
	/// <summary>
	/// Save key for one phase: the phase's integer value is zero-padded to three digits, so a phase
	/// with value 7 is stored as "Flag_007" and one with value 123 as "Flag_123".
	/// </summary>
	const string FORMAT_KEY_FLAG = "Flag_{0:000}";

	/// <summary>
	/// 各フェーズのフラグ保持コンテナ
	/// </summary>
	[System.Serializable]
	class FlagDictionary : Dictionary<TutorialPhase, bool> {}

	/// <summary>
	/// 各ガイドのキャッシュ.
	/// </summary>
	[System.Serializable]
	class GuideDictionary : Dictionary<string, Transform> {}

	//==========================================
	// プロパティ.
	//==========================================
	bool mEnabled;				//!< 有効フラグ.
	/// <summary>
	/// Initialize gives every TutorialPhase an entry, so the indexer reads in IsFinish and
	/// IsFinishDirect always find their key.
	/// </summary>
	FlagDictionary mFlags;		//!< 終了済みフラグ.
	/// <summary>
	/// Keyed by guide name and holding at most one instance per name; CreateGuide reuses and moves
	/// an entry, and RemoveGuide destroys every instance and empties the cache.
	/// </summary>
	GuideDictionary mGuides;	//!< ガイドキャッシュ.

	/// <summary>
	/// Set by BootTutorial just before it starts a tutorial coroutine and cleared by that
	/// coroutine's last step; while it is true, BootTutorial starts nothing.
	/// </summary>
	bool mIsBoot;				//!< チュートリアルが起動した.
	string mTutorialName;		//!< チュートリアル名.
	/// <summary>
	/// Reset to 0 on each boot and post-incremented by every message shown, so it picks the string
	/// ID of the next message in the running tutorial.
	/// </summary>
	int mMessageIndex;			//!< メッセージの番号.
	/// <summary>
	/// Cleared by WaitFeedback and set by Feedback; WaitFeedbackProcess keeps looping until it is
	/// true.
	/// </summary>
	bool mIsFeedback;			//!< フィードバックが実行された.
	/// <summary>
	/// Set by WaitDisplayMessage and cleared by OnDialogFinish; DisplayMessageProcess holds its
	/// coroutine for as long as it stays true.
	/// </summary>
	bool mIsMessage;			//!< メッセージ表示中.

	//==========================================
	// ST_Singleton 実装
	//==========================================
	/// <summary>
	/// 初期化実装.
	/// </summary>
	protected override void Initialize()
	{
		mEnabled = false;
		mFlags = new FlagDictionary();
		mGuides = new GuideDictionary();
		mIsBoot = false;
		mTutorialName = null;
		mMessageIndex = 0;
		mIsFeedback = false;
		mIsMessage = false;

		// Starts every phase as unfinished. Dictionary's indexer getter throws
		// KeyNotFoundException for a missing key, so without these entries any IsFinish call made
		// before Load would fail.
		foreach (TutorialPhase phase in System.Enum.GetValues(typeof(TutorialPhase)))
		{
			mFlags.Add(phase, false);
		}

		// Registers this object with the ST_GameData singleton under KEY, as its ST_ISaveLoad
		// implementation.
		ST_Singleton<ST_GameData>.GetInstance().Register(KEY, this);
	}


	//==========================================
	// ST_ISaveLoad 実装
	//==========================================
	/// <summary>
	/// データの読み込み.
	/// </summary>
	/// <param name="iGameData">ゲームデータ.</param>
	void ST_ISaveLoad.Load(ST_GameData iGameData)
	{
		// Enabled is read with true as the second argument, while each phase flag below is read
		// with false.
		mEnabled = iGameData.GetBool(KEY_ENABLED, true);

		TutorialPhase[] phases = (TutorialPhase[])System.Enum.GetValues(typeof(TutorialPhase));
		foreach (TutorialPhase phase in phases)
		{
			string key = string.Format(FORMAT_KEY_FLAG, (int)phase);
			// Written through SetFinish, so the stored value lands in mFlags whatever the enabled
			// state is.
			SetFinish(phase, iGameData.GetBool(key, false));
		}
	}

	/// <summary>
	/// データの保存.
	/// </summary>
	/// <param name="iGameData">ゲームデータ.</param>
	void ST_ISaveLoad.Save(ST_GameData iGameData)
	{
		iGameData.SetBool(KEY_ENABLED, mEnabled);

		TutorialPhase[] phases = (TutorialPhase[])System.Enum.GetValues(typeof(TutorialPhase));
		foreach (TutorialPhase phase in phases)
		{
			string key = string.Format(FORMAT_KEY_FLAG, (int)phase);
			// Uses IsFinish rather than IsFinishDirect, so while the tutorial is disabled every
			// phase is written as true, and a later Load sets all of them finished even if the
			// tutorial is enabled again.
			iGameData.SetBool(key, IsFinish(phase));
		}
	}

	/// <summary>
	/// ゲームリセット時の遷移前処理.
	/// </summary>
	/// <param name="iGameData">ゲームデータ.</param>
	void ST_ISaveLoad.ResetBegin(ST_GameData iGameData)
	{
	}

	/// <summary>
	/// ゲームリセット時の遷移後処理.
	/// </summary>
	/// <param name="iGameData">ゲームデータ.</param>
	void ST_ISaveLoad.ResetEnd(ST_GameData iGameData)
	{
	}


	//==========================================
	// Public メソッド
	//==========================================
	/// <summary>
	/// 有効フラグのセッター.
	/// </summary>
	public void SetEnabled(bool iIs)
	{
		mEnabled = iIs;
	}
	
	/// <summary>
	/// 有効フラグのゲッター.
	/// </summary>
	public bool IsEnabled()
	{
		return mEnabled;
	}

	/// <summary>
	/// チュートリアル終了フラグのセッター.
	/// </summary>
	public void SetFinish(TutorialPhase iPhase, bool iIs)
	{
		mFlags[iPhase] = iIs;
	}
	
	/// <summary>
	/// 指定した位相のチュートリアルを見たかどうかのゲッター.
	/// 無効時は見たものとして扱う.
	/// </summary>
	public bool IsFinish(TutorialPhase iPhase)
	{
		// A disabled tutorial reports every phase as finished, so BootTutorial's phase chain and
		// Save both treat everything as done.
		return ! IsEnabled() || mFlags[iPhase];
	}

	/// <summary>
	/// 指定した位相のチュートリアルを見たかどうかのゲッター.
	/// </summary>
	public bool IsFinishDirect(TutorialPhase iPhase)
	{
		// Raw stored flag, without the enabled override that IsFinish applies.
		return mFlags[iPhase];
	}

	/// <summary>
	/// チュートリアル進行可能通知.
	/// </summary>
	public void Feedback()
	{
		// A call made before the next WaitFeedback has no effect, because WaitFeedback clears the
		// flag when it starts.
		mIsFeedback = true;
	}


	//==========================================
	// Public メソッド(チュートリアル起動).
	//==========================================
	/// <summary>
	/// チュートリアルの起動を試みる.
	/// </summary>
	public bool BootTutorial()
	{
		// Guards run in order: disabled, already running, then the START_QUESTION prerequisite;
		// any of them returns false with no state changed.
		if (! IsEnabled())
		{
			return false;
		}

		if (mIsBoot)
		{
			return false;
		}

		// START_QUESTION must already be finished before any of the four tutorials can boot.
		if (! IsFinish(TutorialPhase.START_QUESTION))
		{
			return false;
		}

		ST_SceneManager sceneManager = ST_Singleton<ST_SceneManager>.GetInstance();
		// Only the first unfinished phase in the chain TITLE, STAGE1, PUZZLE, STAGE2 is checked
		// against the requested scene. For example, with TITLE finished and STAGE1 not, a PUZZLE
		// request returns false instead of falling through to the puzzle tutorial.
		if (! IsFinish(TutorialPhase.TITLE))
		{
			if (sceneManager.IsRequestScene(Scene.TITLE))
			{
				// Name, index and mIsBoot are set before StartCoroutine because Unity runs a
				// coroutine's body up to its first yield inside StartCoroutine, and the message
				// string IDs are built from these fields.
				mTutorialName = "Title";
				mMessageIndex = 0;
				mIsBoot = true;
				StartCoroutine(Execute_Title());
				return true;
			}
		}
		else if (! IsFinish(TutorialPhase.STAGE1))
		{
			if (sceneManager.IsRequestScene(Scene.STAGE))
			{
				mTutorialName = "Stage1";
				mMessageIndex = 0;
				mIsBoot = true;
				StartCoroutine(Execute_Stage1());
				return true;
			}
		}
		else if (! IsFinish(TutorialPhase.PUZZLE))
		{
			if (sceneManager.IsRequestScene(Scene.PUZZLE))
			{
				mTutorialName = "Puzzle";
				mMessageIndex = 0;
				mIsBoot = true;
				StartCoroutine(Execute_Puzzle());
				return true;
			}
		}
		else if (! IsFinish(TutorialPhase.STAGE2))
		{
			if (sceneManager.IsRequestScene(Scene.STAGE))
			{
				mTutorialName = "Stage2";
				mMessageIndex = 0;
				mIsBoot = true;
				StartCoroutine(Execute_Stage2());
				return true;
			}
		}

		// Reached when the requested scene does not match the first unfinished phase, or when all
		// four phases are finished.
		return false;
	}


	/// <summary>
	/// チュートリアルページを表示.
	/// </summary>
	public YieldInstruction ShowTutorialPage(TutorialPhase iPhase)
	{
		// 隙間 -6.
		int index = (int)iPhase - (int)TutorialPhase.HARD_METEOR;
		// The page index is the phase's enum value minus HARD_METEOR's, so HARD_METEOR itself
		// gives 0 and each later value adds one. The returned instruction lets a caller yield
		// until the page menu closes.
		return StartCoroutine(Execute_Page(index));
	}

	//==========================================
	// Static メソッド.
	//==========================================
	public static void SetButtons<T_TYPE>(T_TYPE[] iComponents, bool iIs) where T_TYPE : Component
	{
		// A null array throws in foreach; null elements are passed on to the Component overload,
		// which skips them.
		foreach (T_TYPE component in iComponents)
		{
			SetButtons(component, iIs);
		}
	}

	public static void SetButtons(Component iComponent, bool iIs)
	{
		if (iComponent != null)
		{
			SetButtons(iComponent.gameObject, iIs);
		}
	}

	public static void SetButtons(GameObject iObject, bool iIs)
	{
		// GetComponentsInChildren searches the object itself as well as its descendants and, with
		// no argument, only active ones.
		STEZ_Button[] buttons = iObject.GetComponentsInChildren<STEZ_Button>();
		foreach (STEZ_Button button in buttons)
		{
			button.SetEnable(iIs);
		}
	}

	public static void SetGroup(Component iComponent, string iName, bool iIs)
	{
		// Unlike SetButtons(Component), this overload has no null check before reading gameObject.
		SetGroup(iComponent.gameObject, iName, iIs);
	}

	public static void SetGroup(GameObject iObject, string iName, bool iIs)
	{
		Transform[] groups = iObject.GetComponentsInChildren<Transform>();
		foreach (Transform group in groups)
		{
			// Every transform with a matching name is switched, not only the first, and the root
			// object itself can match.
			if (group.name == iName)
			{
				SetButtons(group, iIs);
			}
		}
	}

	public static Transform GetTransform(Component iComponent, string iName)
	{
		return GetTransform(iComponent.gameObject, iName);
	}
	
	public static Transform GetTransform(GameObject iObject, string iName)
	{
		// Same search as SetGroup, but returns the first transform whose name matches, or null
		// when none does.
		Transform[] transforms = iObject.GetComponentsInChildren<Transform>();
		foreach (Transform transform in transforms)
		{
			if (transform.name == iName)
			{
				return transform;
			}
		}
		return null;
	}


	//==========================================
	// Public メソッド.
	//==========================================
	/// <summary>
	/// タップのガイドを表示要求.
	/// </summary>
	/// <param name="iPosition">座標.</param>
	public void CreateTapGuide(Vector3 iPosition)
	{
		CreateGuide(iPosition, "Tap");
	}

	/// <summary>
	/// スワイプ右のガイドを表示要求.
	/// </summary>
	/// <param name="iPosition">座標.</param>
	public void CreateSwipeRightGuide(Vector3 iPosition, string iSuffix)
	{
		// Graphic-only swipe guide: suffix "01" gives the cache key "SwipeRight01" and the UI name
		// "UI_Tutorial_SwipeRight01". The five-argument CreateSwipeRightGuide builds the same key
		// for the same suffix, so the two variants share one cached instance.
		CreateGuide(iPosition, "SwipeRight" + iSuffix);
	}

	/// <summary>
	/// スワイプ左のガイドを表示要求.
	/// </summary>
	/// <param name="iPosition">座標.</param>
	public void CreateSwipeLeftGuide(Vector3 iPosition, string iSuffix)
	{
		CreateGuide(iPosition, "SwipeLeft" + iSuffix);
	}

	/// <summary>
	/// 上のガイドを表示要求.
	/// </summary>
	/// <param name="iPosition">座標.</param>
	public void CreateUpGuide(Vector3 iPosition)
	{
		CreateGuide(iPosition, "Up");
	}

	/// <summary>
	/// タップのガイドを表示要求.
	/// </summary>
	/// <param name="iPosition">座標.</param>
	/// <param name="iLabelOffset">テキストオフセット.</param>
	public void CreateTapGuide(Vector3 iPosition, Vector3 iLabelOffset)
	{
		// Tap graphic cached as "Tap", plus a label read from the string ID "Tutorial_Guide_Tap".
		CreateGuide(iPosition, "Tap", string.Empty, "Tap", iLabelOffset);
	}
	
	/// <summary>
	/// タップのガイドを表示要求.
	/// </summary>
	/// <param name="iPosition">座標.</param>
	/// <param name="iLabelOffset">テキストオフセット.</param>
	public void CreateTapGuide(Vector3 iPosition, Vector3 iLabelOffset, string iSuffix)
	{
		// string.Empty + iSuffix equals iSuffix, so the suffix "Reverse" gives the graphic key
		// "TapReverse" while the label text stays "Tutorial_Guide_Tap".
		CreateGuide(iPosition, "Tap", string.Empty + iSuffix, "Tap", iLabelOffset);
	}

	/// <summary>
	/// スワイプ右のガイドを表示要求.
	/// </summary>
	/// <param name="iPosition">座標.</param>
	/// <param name="iLabelOffset">テキストオフセット.</param>
	public void CreateSwipeRightGuide(Vector3 iPosition, Vector3 iLabelOffset, string iSuffix)
	{
		// "Swipe" + "Right" + suffix gives the graphic key "SwipeRight" + suffix; the label comes
		// from "Tutorial_Guide_Swipe".
		CreateGuide(iPosition, "Swipe", "Right" + iSuffix, "Swipe", iLabelOffset);
	}

	/// <summary>
	/// スワイプ左のガイドを表示要求.
	/// </summary>
	/// <param name="iPosition">座標.</param>
	/// <param name="iLabelOffset">テキストオフセット.</param>
	public void CreateSwipeLeftGuide(Vector3 iPosition, Vector3 iLabelOffset, string iSuffix)
	{
		CreateGuide(iPosition, "Swipe", "Left" + iSuffix, "Swipe", iLabelOffset);
	}

	//==========================================
	// Private メソッド.
	//==========================================
	/// <summary>
	/// ガイドの表示要求.
	/// </summary>
	/// <param name="iPosition">座標.</param>
	/// <param name="iOffset">テキストオフセット.</param>
	/// <param name="iType">ガイドの種別.</param>
	/// <param name="iGuide">ガイドの向き.</param>
	/// <param name="iText">テキスト名.</param>
	void CreateGuide(Vector3 iPosition, string iType, string iGuide, string iText, Vector3 iOffset)
	{
		// グラフィック作成.
		CreateGuide(iPosition, iType + iGuide);

		// テキスト作成.
		Transform textTransform = CreateGuide(iPosition + iOffset, "Text");
		// The label is always cached under the key "Text", so only one label exists at a time, and
		// a second call moves the same label and replaces its text.
		string text = ST_Singleton<ST_GameStrings>.GetInstance().GetString("Tutorial_Guide_" + iText);
		textTransform.GetComponentInChildren<SpriteText>().Text = text;
	}

	/// <summary>
	/// ガイドの表示要求.
	/// </summary>
	/// <param name="iPosition">座標.</param>
	/// <param name="iName">ガイド名.</param>
	Transform CreateGuide(Vector3 iPosition, string iName)
	{
		// A new name is first added with a null value, so the lookup that follows always finds a
		// key and the null branch creates the instance.
		if (! mGuides.ContainsKey(iName))
		{
			mGuides.Add(iName, null);
		}

		Transform transform = mGuides[iName];
		// Unity's == null is also true for a destroyed object, so an entry whose object was
		// destroyed elsewhere is created again instead of being reused.
		if (transform == null)
		{
			// Created through ST_UIManager from "UI_Tutorial_" plus the name, for example
			// "UI_Tutorial_Tap", then stored back under the same name.
			transform = ST_Singleton<ST_UIManager>.GetInstance().Create<Transform>("UI_Tutorial_" + iName);
			mGuides[iName] = transform;
		}

		// The position is set on every call, so asking again for an existing guide moves it rather
		// than adding a second one.
		transform.position = iPosition;
		return transform;
	}

	/// <summary>
	/// ガイドの再生キャンセル要求.
	/// </summary>
	void RemoveGuide()
	{
		foreach (Transform transform in mGuides.Values)
		{
			// Skips entries left null and objects already destroyed, since Unity's == null is true
			// for both.
			if (transform == null)
			{
				continue;
			}

			Destroy(transform.gameObject);
		}
		// Clearing the names means the next CreateGuide for any name makes a fresh instance.
		mGuides.Clear();
	}


	//==========================================
	// ページ表示処理.
	//==========================================
	/// <summary>
	/// ページ表示実行.
	/// </summary>
	IEnumerator Execute_Page(int iIndex)
	{
		// メニューの取得.
		ST_UIManager aUIManager = ST_Singleton<ST_UIManager>.GetInstance();
		// Fetches the page menu with true as the second argument, sets it to the computed index
		// and refreshes it before booting it.
		UI_TutorialPage aPage = aUIManager.GetMenu<UI_TutorialPage>("UI_TutorialPage", true);

		// ページ更新.
		aPage.SetUp(iIndex);
		aPage.UpdateStatus();

		// メニューの起動.
		aUIManager.BootMenu("UI_TutorialPage");
		// Keeps this coroutine, and any caller yielding on ShowTutorialPage, alive until the page
		// menu is no longer booted.
		while (aPage.IsBoot())
		{
			yield return null;
		}
	}

	//==========================================
	// 実装(タイトル).
	//==========================================
	IEnumerator Execute_Title()
	{
		// メニューの取得待ち.
		Menu_Title aTitleMenu = ST_Singleton<ST_UIManager>.GetInstance().GetMenu<Menu_Title>("Menu_Title", false);
		// The title menu is locked only after it reports booted; the controls are then switched
		// off one by one so that only the guided start button remains relevant.
		while (! aTitleMenu.IsBoot())
		{
			yield return null;
		}

		// タイトルメニューの操作をロック.
		aTitleMenu.SetEscape(false);
		aTitleMenu.SetFacebook(false);
		aTitleMenu.SetGoogle(false);
		aTitleMenu.SetGame(false);
		aTitleMenu.SetCredit(false);
		aTitleMenu.SetOption(false);
		aTitleMenu.SetShape(false);

		// Half-second pause after the lock, before the guide appears.
		yield return new WaitForSeconds(0.5f);

		// ゲーム開始ボタンのガイド.
		Vector3 aGuidePosition = aTitleMenu.GetStartPosition();
		aGuidePosition.z -= 5f;
		// The label offset is (0, 120, -1): 120 units above the start button and one unit nearer
		// along z.
		CreateTapGuide(aGuidePosition, Vector3.back + Vector3.up * 120f);

		// フィードバック待ち.
		yield return WaitFeedback();

		// ガイドの終了.
		RemoveGuide();

		// チュートリアル終了.
		mIsBoot = false;
		// The phase is marked only after the last step, so its flag stays false until the whole
		// sequence has run.
		SetFinish(TutorialPhase.TITLE, true);
	}

	//==========================================
	// 実装(UI紹介).
	//==========================================
	IEnumerator Execute_Stage1()
	{
		// 宇宙メニューの取得.
		Menu_Universe aUniverseMenu = ST_Singleton<ST_UIManager>.GetInstance().GetMenu<Menu_Universe>("Menu_Universe", false);
		// Stage 1 waits for two menus in turn, universe and then stage, locking each one's
		// controls once it reports booted.
		while (! aUniverseMenu.IsBoot())
		{
			yield return null;
		}

		// 宇宙メニューの操作をロック.
		aUniverseMenu.SetEscape(false);
		aUniverseMenu.SetBack(false);
		aUniverseMenu.SetMessage(false);
		aUniverseMenu.SetStore(false);
		aUniverseMenu.SetUFO(false);

		// ステージメニューの取得.
		Menu_Stage aStageMenu = ST_Singleton<ST_UIManager>.GetInstance().GetMenu<Menu_Stage>("Menu_Stage", false);
		// Fetched only after the universe menu has booted, then polled until it is booted too.
		while (! aStageMenu.IsBoot())
		{
			yield return null;
		}

		// ステージメニューの操作をロック.
		aStageMenu.SetEscape(false);
		aStageMenu.SetPinch(false);
		aStageMenu.SetScroll(false);
		aStageMenu.SetStage(false);
		aStageMenu.SetLevel(false);

		// 演出待つ.
		while (aStageMenu.IsTerminate())
		{
			yield return null;
		}

		// エネルギーを操作できなくする.
		// The energy UI is made in the stage menu's Start, which runs the frame after its boot.
		yield return null;
		aStageMenu.SetEnergy(false);

		// ステージ解放待ち.
		while (aStageMenu.IsUnlocking())
		{
			yield return null;
		}

		// メッセージを表示.
		yield return WaitDisplayMessage();
		// Each WaitDisplayMessage shows the next numbered string, so these first two calls show
		// "Tutorial_Stage1_Message000" and "Tutorial_Stage1_Message001"; the number of calls in a
		// tutorial has to match its string table entries.
		yield return WaitDisplayMessage();

		// スワイプのガイドを表示.
		Vector3 aGuidePosition = aStageMenu.GetStagePosition();
		aGuidePosition.z -= 5f;	// 座標は手前気味にする.
		CreateSwipeLeftGuide(aGuidePosition, string.Empty);

		// 2秒待つ.
		yield return new WaitForSeconds(2f);

		// ガイドを終了.
		RemoveGuide();

		// メッセージを表示.
		yield return WaitDisplayMessage();
		yield return WaitDisplayMessage();
		yield return WaitDisplayMessage();

		// エネルギー部分のガイドを表示.
		aGuidePosition = aStageMenu.GetEnergyPosition();
		aGuidePosition.z -= 105f;	// 座標は手前気味にする.
		CreateUpGuide(aGuidePosition);

		// 2秒間待つ.
		yield return new WaitForSeconds(2f);

		// ガイド終了.
		RemoveGuide();

		// メッセージを表示.
		yield return WaitDisplayMessage();

		// タップ箇所のガイドを表示.
		aGuidePosition = aStageMenu.GetLevelPosition(1);
		aGuidePosition.z -= 5f;	// 座標は手前気味にする.
		// Only the level buttons are enabled next, so tapping level 1 is the one way to reach the
		// ready menu.
		CreateTapGuide(aGuidePosition, Vector3.back + Vector3.up * 120f);

		// レベルの挙動を有効にする.
		aStageMenu.SetLevel(true);

		// 準備メニューの表示待ち.
		yield return WaitGetMenu("Menu_Ready");
		// WaitGetMenu has already polled until the ready menu exists; it is fetched again here and
		// then waited on until it reports booted.
		Menu_Ready aReadyMenu = ST_Singleton<ST_UIManager>.GetInstance().GetMenu<Menu_Ready>("Menu_Ready", false);
		while (! aReadyMenu.IsBoot())
		{
			yield return null;
		}

		// ガイドの終了.
		RemoveGuide();

		// ステージメニューの挙動を停止.
		aStageMenu.SetLevel(false);

		// 準備メニューの操作をロック.
		aReadyMenu.SetEscape(false);
		aReadyMenu.SetBack(false);
		aReadyMenu.SetItem(false);
		aReadyMenu.SetUFO(false);
		// Play stays locked until the item step is done; it is enabled again further down just
		// before the final feedback wait.
		aReadyMenu.SetPlay(false);
		aReadyMenu.SetFacebook(false);
		aReadyMenu.SetMovie(false);

		// 演出待つ.
		while (aReadyMenu.IsTerminate())
		{
			yield return null;
		}

		// メッセージを表示.
		yield return WaitDisplayMessage();
		yield return WaitDisplayMessage();

		// モードアイコンのガイドを表示.
		aGuidePosition = aReadyMenu.GetModeIconPosition();
		aGuidePosition.z -= 105f;	// 座標は手前気味にする.
		CreateUpGuide(aGuidePosition);

		// 2秒間待つ.
		yield return new WaitForSeconds(2f);

		// ガイドの終了.
		RemoveGuide();

		// メッセージを表示.
		yield return WaitDisplayMessage();

		// ミッションのガイドを表示.
		aGuidePosition = aReadyMenu.GetMissionPosition();
		aGuidePosition.z -= 105f;	// 座標は手前気味にする.
		CreateUpGuide(aGuidePosition);

		// 2秒間待つ.
		yield return new WaitForSeconds(2f);

		// ガイドの終了.
		RemoveGuide();

		// メッセージを表示.
		yield return WaitDisplayMessage();
		yield return WaitDisplayMessage();

		// UFOのガイドを表示.
		aGuidePosition = aReadyMenu.GetUFOPosition();
		aGuidePosition.z -= 105f;	// 座標は手前気味にする.
		CreateUpGuide(aGuidePosition);

		// 2秒間待つ.
		yield return new WaitForSeconds(2f);

		// ガイドの終了.
		RemoveGuide();

		// メッセージを表示.
		yield return WaitDisplayMessage();
		yield return WaitDisplayMessage();

		// 素を消すアイテムを必ず持っていることにする.
		Item aSubtructColor = ST_Singleton<Items>.GetInstance().GetItem(ItemID.SUBTRUCT_COLOR);
		// Makes sure at least one SUBTRUCT_COLOR is held so the item step can be completed; an
		// existing count above zero is left as it is.
		if (aSubtructColor.GetPossessCount() == 0)
		{
			aSubtructColor.SetPossessCount(1);
		}

		// 状態を更新.
		aReadyMenu.UpdateStatus();

		// アイテムボタンのガイドを表示.
		aGuidePosition = aReadyMenu.GetItemPosition();
		aGuidePosition.z -= 5f;	// 座標は手前気味にする.
		CreateTapGuide(aGuidePosition, Vector3.back + Vector3.up * 120f);

		// アイテムボタンを操作可能にする.
		aReadyMenu.SetItem(true);

		// アイテム選択メニューの表示待ち.
		yield return WaitGetMenu("Menu_ItemSelect");
		Menu_ItemSelect aItemSelectMenu = ST_Singleton<ST_UIManager>.GetInstance().GetMenu<Menu_ItemSelect>("Menu_ItemSelect", false);
		while (! aItemSelectMenu.IsBoot())
		{
			yield return null;
		}

		// アイテム選択がすんだのでフラグを外す.
		aReadyMenu.SetItem(false);

		// ガイドの終了.
		RemoveGuide();

		// アイテムメニューの操作をロック.
		aItemSelectMenu.SetEscape(false);
		aItemSelectMenu.SetItems(false);

		// 演出待つ.
		while (aItemSelectMenu.IsTerminate())
		{
			yield return null;
		}

		// アイテム使用のガイドを表示.
		aGuidePosition = aItemSelectMenu.GetItemPosition(0);
		aGuidePosition.z -= 5f;	// 座標は手前気味にする.
		CreateTapGuide(aGuidePosition, Vector3.back + Vector3.up * 120f);

		// 0番目のアイテムをタップできるようにする.
		aItemSelectMenu.SetItem(0, true);

		// Only slot 0 is tappable, and the coroutine waits until the item reports it has been used
		// before locking it again.
		while (! aSubtructColor.IsUse())
		{
			yield return null;
		}

		// 0番目のアイテムをタップできないようにする.
		aItemSelectMenu.SetItem(0, false);

		// ガイドの終了.
		RemoveGuide();

		// メッセージを表示.
		yield return WaitDisplayMessage();

		// プレイボタンを押すように誘導.
		aGuidePosition = aReadyMenu.GetPlayPosition();
		aGuidePosition.z -= 5f;	// 座標は手前気味にする.
		CreateTapGuide(aGuidePosition, Vector3.back + Vector3.up * 120f);

		// プレイボタンを操作可能にする.
		aReadyMenu.SetPlay(true);

		// フィードバック待ち.
		yield return WaitFeedback();

		// ガイドの終了.
		RemoveGuide();

		// チュートリアル終了.
		mIsBoot = false;
		// Reached after the play button tap has been signalled through Feedback.
		SetFinish(TutorialPhase.STAGE1, true);
	}

	//==========================================
	// 実装(パズル基礎説明).
	//==========================================
	IEnumerator Execute_Puzzle()
	{
		// プロパティの取得.
		int aImageID = 0;
		PuzzleManager aPuzzleManager = ST_Singleton<PuzzleManager>.GetInstance();
		Menu_Puzzle aPuzzleMenu = aPuzzleManager.GetPuzzleMenu();
		StrokeController aStroke = aPuzzleManager.GetStroke();
		WaveController aWave = aPuzzleManager.GetWave();

		// ストロークと時間停止のためのフラグをセット.
		aStroke.SetEnabled(false);
		// Strokes and time updates are switched off before the puzzle menu boots, so nothing moves
		// during the opening messages.
		aPuzzleManager.SetUpdateTime(false);

		// 物量を停止.
		aWave.SetStop(true);

		//------------------------------------
		// パズルメニューの起動まで待ち.
		//------------------------------------
		while (! aPuzzleMenu.IsBoot())
		{
			yield return null;
		}

		// ゲーム操作を無効化.
		aPuzzleMenu.SetEscape(false);
		aPuzzleMenu.SetPause(false);
		aPuzzleMenu.SetVanish(false);

		// 演出待つ.
		while (aPuzzleManager.IsStartProduction())
		{
			yield return null;
		}

		//------------------------------------
		// 説明開始.
		//------------------------------------
		// メッセージを表示.
		yield return WaitDisplayMessage();
		// The first message has no image (-1); aImageID then becomes 1, and the four image
		// messages that follow pass 1, 2, 3 and 4 in order.
		aImageID++;

		//------------------------------------
		// 素の足し算説明1.
		//------------------------------------
		// スワイプ箇所のガイドを表示.
		Vector3 aGuidePosition = new Vector3(0f, 96f, -429f);
		// Suffix "01" selects the graphic cached as "SwipeRight01"; later steps switch to "02".
		CreateSwipeRightGuide(aGuidePosition, "01");

		// メッセージを表示.
		yield return WaitDisplayMessage(aImageID++);

		// ガイドを終了.
		RemoveGuide();

		// ストロークを可能にする.
		aStroke.SetEnabled(true);

		// 時間経過を動かす.
		aPuzzleManager.SetPlaying(true);

		// フィードバック待ち.
		yield return WaitFeedback();

		// ゲームを停止.
		aPuzzleManager.SetPlaying(false);

		// ストロークを不可能にする.
		aStroke.SetEnabled(false);

		// ちょっと待つ.
		yield return new WaitForSeconds(1f);

		//------------------------------------
		// 説明終了.
		//------------------------------------
		// スワイプ箇所のガイドを表示.
		aGuidePosition = new Vector3(0f, 56f, -429f);
		CreateSwipeRightGuide(aGuidePosition, "01");

		// メッセージを表示.
		yield return WaitDisplayMessage(aImageID++);
		RemoveGuide();

		// スワイプ箇所のガイドを表示.
		aGuidePosition = new Vector3(0f, 96f, -429f);
		CreateSwipeRightGuide(aGuidePosition, "02");

		// メッセージを表示.
		yield return WaitDisplayMessage(aImageID++);

		// ガイドを終了.
		RemoveGuide();

		// スワイプ箇所のガイドを表示.
		aGuidePosition = new Vector3(0f, 96f, -429f);
		CreateSwipeRightGuide(aGuidePosition, "02");

		// メッセージを表示.
		yield return WaitDisplayMessage(aImageID++);

		// ガイドを終了.
		RemoveGuide();

		// メッセージを表示.
		yield return WaitDisplayMessage();
		//------------------------------------

		// 必ず消せるアイテムを持っていることを保証する.
		Item aVanishMeteor = ST_Singleton<Items>.GetInstance().GetItem(ItemID.VANISH_METEOR);
		// Guarantees one VANISH_METEOR so the clear-all step can be performed; larger counts are
		// left unchanged.
		if (aVanishMeteor.GetPossessCount() < 1)
		{
			aVanishMeteor.SetPossessCount(1);
		}

		// 状態を更新.
		aPuzzleMenu.UpdateStatus();

		// 全消しを解禁.
		aPuzzleMenu.SetVanish(true);
		aGuidePosition = aPuzzleMenu.GetVanishPosition();
		aGuidePosition.z -= 5f;	// 座標は手前気味にする.
		// The label sits at offset (-64, -128, -1), below and left of the button, and the graphic
		// uses the "TapReverse" key.
		CreateTapGuide(aGuidePosition, Vector3.back + Vector3.down * 128f + Vector3.left * 64f, "Reverse");

		// フィードバック待ち.
		yield return WaitFeedback();

		// ガイドを終了.
		RemoveGuide();

		// 全消しを操作不可にする.
		aPuzzleMenu.SetVanish(false);

		// 全消しの演出が最後まで見せる.
		while (aPuzzleMenu.IsRemoveAll())
		{
			// Holds until the clear-all effect has finished before the wave is restarted.
			yield return null;
		}

		// 物量の演出を開始.
		aWave.SetStop(false);

		// 少しだけ動かす.
		aPuzzleManager.SetPlaying(true);
		// The wave runs for two seconds of play before it is stopped again.
		yield return new WaitForSeconds(2f);

		// 物量を強制停止.
		aWave.SetStop(true);

		// 物量の停止.
		{
			// 指定した物量数を作る.
			aWave.Generate(false, 20, 4);
		}

		// Play is stopped again so the capacity and time explanations are shown on a frozen field.
		aPuzzleManager.SetPlaying(false);

		//------------------------------------
		// 物量説明.
		//------------------------------------
		// メッセージを表示.
		yield return WaitDisplayMessage();
		yield return WaitDisplayMessage();

		// 物量の部分のガイドを表示.
		aGuidePosition = aPuzzleMenu.GetCapacityPosition();
		aGuidePosition.z -= 5f;	// 座標は手前気味にする.
		CreateUpGuide(aGuidePosition);

		// 2秒間待つ.
		yield return new WaitForSeconds(2f);

		// ガイドの終了.
		RemoveGuide();

		// メッセージを表示.
		yield return WaitDisplayMessage();
		yield return WaitDisplayMessage();

		// 時間の部分のガイドを表示.
		aGuidePosition = aPuzzleMenu.GetTimePosition();
		aGuidePosition.z -= 5f;	// 座標は手前気味にする.
		CreateUpGuide(aGuidePosition);

		// 2秒間待つ.
		yield return new WaitForSeconds(2f);

		// ガイドの終了.
		RemoveGuide();

		// メッセージを表示.
		yield return WaitDisplayMessage();

		//------------------------------------
		// リザルト.
		//------------------------------------
		// 全消しを解禁.
		aPuzzleMenu.SetVanish(true);

		// ゲーム始める.
		aWave.SetStop(false);
		aStroke.SetEnabled(true);
		aPuzzleManager.SetUpdateTime(true);
		aPuzzleManager.SetPlaying(true);

		// 終了結果メッセージ.
		Menu_Result aResultMenu = ST_Singleton<ST_UIManager>.GetInstance().GetMenu<Menu_Result>("Menu_Result", false);
		// Polls each frame until the result menu exists; while waiting, it also locks escape and
		// quit on the pause menu whenever that menu is present, since the pause menu can open at
		// any time during this free play.
		while (aResultMenu == null)
		{
			// ポーズメニュー取得.
			Menu_Pause aPauseMenu = ST_Singleton<ST_UIManager>.GetInstance().GetMenu<Menu_Pause>("Menu_Pause", false);
			if (aPauseMenu != null)
			{
				// 操作をロック.
				aPauseMenu.SetEscape(false);
				aPauseMenu.SetQuit(false);
			}

			yield return null;

			aResultMenu = ST_Singleton<ST_UIManager>.GetInstance().GetMenu<Menu_Result>("Menu_Result", false);
		}

		aResultMenu.SetEscape(false);
		aResultMenu.SetRetry(false);
		aResultMenu.SetStage(false);
		aResultMenu.SetFacebook(false);

		// 演出部分を再生させるために開始まで待つ.
		while (! aResultMenu.IsProduction())
		{
			// Two loops: the first waits for the result effect to start, so the second cannot pass
			// before it has begun, then the second waits for it to end.
			yield return null;
		}

		// 演出部分を終わるまで待つ.
		while (aResultMenu.IsProduction())
		{
			yield return null;
		}

		// メッセージを表示.
		yield return WaitDisplayMessage();
		yield return WaitDisplayMessage();

		// ステージボタンを反応させる.
		aResultMenu.SetStage(true);

		// ステージボタンのガイドを表示.
		aGuidePosition = aResultMenu.GetStagePosition();
		aGuidePosition.z -= 5f;	// 座標は手前気味にする.
		CreateTapGuide(aGuidePosition, Vector3.back + Vector3.up * 120f);

		// フィードバック待ち.
		yield return WaitFeedback();

		// ガイドの終了.
		RemoveGuide();

		// チュートリアル終了.
		mIsBoot = false;
		// Puzzle phase complete; the next boot looks at STAGE2 when a stage scene is requested.
		SetFinish(TutorialPhase.PUZZLE, true);
	}

	//==========================================
	// 実装(ステージ2).
	//==========================================
	IEnumerator Execute_Stage2()
	{
		// 宇宙メニューの取得.
		Menu_Universe aUniverseMenu = ST_Singleton<ST_UIManager>.GetInstance().GetMenu<Menu_Universe>("Menu_Universe", false);
		// Stage 2 repeats Stage 1's menu waiting and locking, including the one-frame delay before
		// the energy lock.
		while (! aUniverseMenu.IsBoot())
		{
			yield return null;
		}

		// 宇宙メニューの操作をロック.
		aUniverseMenu.SetEscape(false);
		aUniverseMenu.SetBack(false);
		aUniverseMenu.SetMessage(false);
		aUniverseMenu.SetStore(false);
		aUniverseMenu.SetUFO(false);

		// ステージメニューの取得.
		Menu_Stage aStageMenu = ST_Singleton<ST_UIManager>.GetInstance().GetMenu<Menu_Stage>("Menu_Stage", false);
		while (! aStageMenu.IsBoot())
		{
			yield return null;
		}

		// ステージメニューの操作をロック.
		aStageMenu.SetEscape(false);
		aStageMenu.SetPinch(false);
		aStageMenu.SetScroll(false);
		aStageMenu.SetStage(false);
		aStageMenu.SetLevel(false);
		// The energy UI is made in the stage menu's Start, which runs the frame after its boot.
		yield return null;
		aStageMenu.SetEnergy(false);

		// 演出待つ.
		while (aStageMenu.IsTerminate())
		{
			yield return null;
		}

		// ステージ解放待ち.
		while (aStageMenu.IsUnlocking())
		{
			yield return null;
		}

		// メッセージを表示.
		yield return WaitDisplayMessage();

		// アイテム配布.
		foreach (Item aItem in ST_Singleton<Items>.GetInstance().GetItems())
		{
			// Every item gains one, whatever it already holds.
			aItem.AddPossessCount(1);
		}

		// アイテムプレゼントのメッセージを表示.
		yield return WaitDisplayMessage();

		// Unlocks every control this tutorial locked, energy included, since no further tutorial
		// follows.
		aUniverseMenu.SetEscape(true);
		aUniverseMenu.SetBack(true);
		aUniverseMenu.SetMessage(true);
		aUniverseMenu.SetStore(true);
		aUniverseMenu.SetUFO(true);
		aStageMenu.SetEnergy(true);
		aStageMenu.SetEscape(true);
		aStageMenu.SetPinch(true);
		aStageMenu.SetScroll(true);
		aStageMenu.SetStage(true);
		aStageMenu.SetLevel(true);

		// チュートリアル終了.
		mIsBoot = false;
		SetFinish(TutorialPhase.STAGE2, true);
		// FINISH is set together with STAGE2, as the last phase this class marks.
		SetFinish(TutorialPhase.FINISH, true);
	}

	//==========================================
	// コルーチンを待つ.
	//==========================================
	/// <summary>
	/// 指定したメニューの取得コルーチンを待つ.
	/// </summary>
	YieldInstruction WaitGetMenu(string iName)
	{
		// The returned instruction completes once the named menu exists; it does not wait for the
		// menu to boot.
		return StartCoroutine(WaitGetMenuProcess(iName));
	}
	
	/// <summary>
	/// 指定したメニューの取得コルーチン.
	/// </summary>
	IEnumerator WaitGetMenuProcess(string iName)
	{
		STEZ_Menu aMenu = ST_Singleton<ST_UIManager>.GetInstance().GetMenu<STEZ_Menu>(iName, false);
		while (aMenu == null)
		{
			yield return null;

			aMenu = ST_Singleton<ST_UIManager>.GetInstance().GetMenu<STEZ_Menu>(iName, false);
		}
	}

	/// <summary>
	/// フィードバック待機.
	/// </summary>
	YieldInstruction WaitFeedback()
	{
		// Cleared before the wait starts, so Feedback calls made earlier are ignored.
		mIsFeedback = false;
		return StartCoroutine(WaitFeedbackProcess());
	}
	
	/// <summary>
	/// フィードバック待機コルーチン.
	/// </summary>
	IEnumerator WaitFeedbackProcess()
	{
		// フレーム遅延.
		yield return null;

		// After one skipped frame, polls every frame; a Feedback call at any point after
		// WaitFeedback cleared the flag ends the wait.
		while (! mIsFeedback)
		{
			yield return null;
		}
	}

	/// <summary>
	/// メッセージを表示待機.
	/// </summary>
	/// <param name="iImageID">
	/// 画像ID.
	/// (-1ならメッセージのみ.0以上なら表示した画像)
	/// </param>
	/// <param name="iWaitSeconds">メッセージ表示終了時の待機時間.</param>
	YieldInstruction WaitDisplayMessage(int iImageID = (-1), float iWaitSeconds = 0.5f)
	{
		// Set here, before the coroutine's 0.2-second delay, so the flag is already true when the
		// dialog for this message boots.
		mIsMessage = true;
		return StartCoroutine(DisplayMessageProcess(iImageID, iWaitSeconds));
	}

	/// <summary>
	/// メッセージを表示コルーチン.
	/// </summary>
	/// <param name="iImageID">
	/// 画像ID.
	/// (-1ならメッセージのみ.0以上なら表示した画像)
	/// </param>
	/// <param name="iWaitSeconds">メッセージ表示終了時の待機時間.</param>
	IEnumerator DisplayMessageProcess(int iImageID, float iWaitSeconds)
	{
		// 挙動を待つ.
		yield return new WaitForSeconds(0.2f);

		// メッセージ用文字列を取得.
		const string FORMAT_STRINGID = "Tutorial_{0}_Message{1:000}";
		// With mTutorialName "Puzzle" and mMessageIndex 3, the ID is "Tutorial_Puzzle_Message003",
		// and the index becomes 4 for the next message.
		string aStringID = string.Format(FORMAT_STRINGID, mTutorialName, mMessageIndex++);
		string aMessage = ST_Singleton<ST_GameStrings>.GetInstance().GetString(aStringID);

		// メッセージ表示.
		Dialog_Tutorial aDialog = ST_Singleton<ST_UIManager>.GetInstance().GetMenu<Dialog_Tutorial>(DIALOG_NAME, true);
		aDialog.SetUp(aMessage, iImageID, iWaitSeconds);
		// The dialog is fetched with true as the second argument, set up with the message text,
		// image ID and end wait, then booted with this manager's gameObject.
		aDialog.Boot(gameObject);
		yield return null;

		// メッセージ終了待ち.
		while (mIsMessage)
		{
			// Released only when OnDialogFinish clears mIsMessage.
			yield return null;
		}
	}

	void SkipMessage()
	{
		// メッセージ数を +1 すると、次に再生しようとしていたメッセージが再生されない.
		mMessageIndex++;
	}


	//==========================================
	// コールバック.
	//==========================================
	/// <summary>
	/// ダイアログ終了通知.
	/// </summary>
	/// <param name="iDialog">ダイアログ.</param>
	void OnDialogFinish(STEZ_Dialog iDialog)
	{
		// Only a dialog named "Dialog_Tutorial" ends the message wait; other dialogs finishing
		// leave the flag unchanged.
		if (iDialog.name == DIALOG_NAME)
		{
			mIsMessage = false;
		}
	}
}
