/*
 * Draws one stage-select button from the Stage stored by SetUp. It shows a one-based number, a
 * perfect or normal background, and a lock overlay when the stage is not unlocked. A null stage
 * shows a blank, unlocked, normal button.
 */
using UnityEngine;

public class UI_Stage : STEZ_ButtonGroup {
	//==================================================
	// 変数(SerializeField)
	//==================================================
	
	// 番号.
	public SpriteText Number;
	// 通常時の背景.
	public GameObject BackgroundNormal;
	// パーフェクト時の背景.
	public GameObject BackgroundPerfect;
	// ロック時.
	public GameObject Locked;

	//==================================================
	// 関数(Public)
	//==================================================

	/// <summary>
	/// セットアップをする.
	/// </summary>
	/// <param name="iStage">ステージ</param>
	public void SetUp(Stage iStage) {
		//----------------------------------------------------------------------.
		base.SetUp();
		// The base setup runs first, then the stage is stored so UpdateStatus can read it.
		base.SetParameter<Stage>(iStage);

		//----------------------------------------------------------------------.
		UpdateStatus();	
	}
	/// <summary>
	/// ステータスを更新する.
	/// </summary>
	public void UpdateStatus() {
		//----------------------------------------------------------------------.
		Stage aStage = GetParameter<Stage>();
		if (aStage == null) {
			Number.Text = string.Empty;
			BackgroundNormal.SetActive(true);
			BackgroundPerfect.SetActive(false);
			Locked.SetActive(false);

			//----------------------------------------------------------------------.
			return;
		}

		//----------------------------------------------------------------------.
		bool aIsPerfect = aStage.IsPerfect();
		// GetIndex is zero-based, so index 0 shows as 1.
		Number.Text = (aStage.GetIndex() + 1).ToString();
		// Exactly one background is active at a time.
		BackgroundNormal.SetActive(!aIsPerfect);
		BackgroundPerfect.SetActive(aIsPerfect);
		Locked.SetActive(!aStage.IsUnlocked());
	}
}
