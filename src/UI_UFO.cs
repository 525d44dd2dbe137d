/*
 * Displays one UFO level button. SetUp stores a UFOLevel and draws it with the cursor animation
 * stopped. The selected and needed flags are kept here and only shown by the next UpdateStatus,
 * whose argument decides whether the selection animation plays.
 */
using UnityEngine;

public class UI_UFO : STEZ_ButtonGroup {
	//==================================================
	// 変数(SerializeField)
	//==================================================
	
	// アイコン.
	public UI_Resource Icon;
	// レベル.
	public SpriteText Level;
	// 選択時.
	public GameObject Selected;
	// 選択時アニメーション.
	public Animation SelectedAnimation;
	// 必要時.
	public GameObject Needed;

	//==================================================
	// 変数
	//==================================================

	// 選択中かどうか.
	private bool mIsSelected;
	// 必要としているかどうか.
	private bool mIsNeeded;

	//==================================================
	// 関数(Public)
	//==================================================

	/// <summary>
	/// セットアップをする.
	/// </summary>
	/// <param name="iLevel">UFOレベル</param>
	public void SetUp(UFOLevel iLevel) {
		//----------------------------------------------------------------------.
		base.SetUp();
		// SetUp always draws with iIsCursor false, so the animation stays stopped until a caller
		// redraws with true.
		base.SetParameter<UFOLevel>(iLevel);

		//----------------------------------------------------------------------.
		UpdateStatus(false);	
	}
	/// <summary>
	/// 選択を設定する.
	/// </summary>
	/// <param name="iIs">選択中かどうか</param>
	public void SetSelected(bool iIs) {
		mIsSelected = iIs;
	}
	/// <summary>
	/// 選択中か.
	/// </summary>
	/// <returns>true 選択中 / false ?</returns>
	public new bool IsSelected() {
		// Because this is declared new, only calls through a UI_UFO reference return this flag.
		return mIsSelected;
	}
	/// <summary>
	/// 必要を設定する.
	/// </summary>
	/// <param name="iIs">必要としているかどうか</param>
	public void SetNeeded(bool iIs) {
		mIsNeeded = iIs;
	}
	/// <summary>
	/// 必要としているか.
	/// </summary>
	/// <returns>true 必要としている / false 必要としていない</returns>
	public bool IsNeeded() {
		return mIsNeeded;
	}
	/// <summary>
	/// ステータスを更新する.
	/// </summary>
	public void UpdateStatus(bool iIsCursor) {
		//----------------------------------------------------------------------.
		UFOLevel aParameter = GetParameter<UFOLevel>();
		// With no level, the icon instance is destroyed, the text is cleared and both markers are
		// hidden.
		if (aParameter == null) {
			Icon.Reset();
			Level.Text = string.Empty;
			Selected.SetActive(false);
			Needed.SetActive(false);
			SelectedAnimation.Stop();

			//----------------------------------------------------------------------.
			return;
		}

		//----------------------------------------------------------------------.
		Icon.Set(aParameter.GetLevel());
		// Reads, for example, "Level 3"; this text comes from a fixed format string, not a
		// localized key.
		Level.Text = string.Format("Level {0}", aParameter.GetLevel());
		Selected.SetActive(mIsSelected);
		Needed.SetActive(mIsNeeded);

		// Play or Stop is called on every redraw, so a later UpdateStatus(false) stops an
		// animation started with true.
		if(iIsCursor){
			SelectedAnimation.Play();
		} else {
			SelectedAnimation.Stop();
		}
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
		mIsSelected = false;
		mIsNeeded = false;
	}
}
