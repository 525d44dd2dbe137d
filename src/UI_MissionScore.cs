/*
 * Shows the score target of a make-score mission and sizes its slot in the puzzle mission row from
 * the number of digits.
 */
using UnityEngine;

public class UI_MissionScore : UI_PuzzleMissions.MissionUI {
	//==================================================
	// 変数(SerializeField)
	//==================================================
	
	// スコア.
	public STEZ_String Score;
	
	//==================================================
	// 変数
	//==================================================

	// スコア.
	private int mScore;

	//==================================================
	// 関数(Public)
	//==================================================

	/// <summary>
	/// スコアを設定する.
	/// </summary>
	/// <param name="iScore">スコア</param>
	public void SetScore(int iScore) {
		if (iScore == mScore) {
			return;
		}
		mScore = iScore;
		// The width is 64 plus 16 per decimal digit. The do-while counts 0 as one digit, so 0
		// gives 80 and 12345 gives 144.
		float aWidth = 64.0f;
		do {
			aWidth += 16.0f;
			iScore /= 10;
		}
		while (iScore > 0);
		SetWidth(aWidth);
	}
	/// <summary>
	/// ステータスを更新する.
	/// </summary>
	public override void UpdateStatus() {
		Score.SetString(mScore.ToString());
	}

	//==================================================
	// 関数(Private)
	//==================================================

	/// <summary>
	/// 覚醒.
	/// </summary>
	protected override void Awake() {
		base.Awake();
		
		// Starting at -1 ensures SetScore(0) below is not skipped, so it sets the initial width of
		// 80.
		mScore = -1;
		SetType(MissionType.MAKE_SCORE);
		SetScore(0);
	}
}
