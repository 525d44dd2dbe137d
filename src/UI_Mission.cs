/*
 * Draws one mission line. SetMission and SetType choose what to show, and UpdateStatus fills in
 * the localized text. If a Check object is assigned, it is ticked when the running puzzle's
 * MissionController reports that mission as cleared. With no mission, or with type NONE, the box
 * is hidden and the text emptied. GetWidth reports the text width plus a margin so a parent can
 * line up several lines.
 */
using UnityEngine;

public class UI_Mission : MonoBehaviour {
	//==================================================
	// 変数(SerializeField)
	//==================================================

	// 表示ボックス.
	public GameObject Box;
	// チェック.
	public GameObject Check;
	// テキスト.
	public SpriteText Text;

	//==================================================
	// 変数
	//==================================================

	// ミッション.
	private Mission mMission;
	// ミッションタイプ.
	private MissionType mType;

	//==================================================
	// 関数(Public)
	//==================================================

	/// <summary>
	/// ミッションを設定する.
	/// </summary>
	/// <param name="iMission">ミッション</param>
	public void SetMission(Mission iMission) {
		mMission = iMission;
	}
	/// <summary>
	/// タイプを設定する.
	/// </summary>
	/// <param name="iType">ミッションタイプ</param>
	public void SetType(MissionType iType) {
		mType = iType;
	}
	/// <summary>
	/// Uiの幅を取得する.
	/// </summary>
	/// <returns>Uiの幅</returns>
	public float GetWidth() {
		// Adds a 16-unit margin to the rendered text width; the result is only current after
		// UpdateStatus has set the text.
		return Text.TotalWidth + 16.0f;
	}
	/// <summary>
	/// ステータスを更新する.
	/// </summary>
	public void UpdateStatus() {
		//----------------------------------------------------------------------.
		if (mMission == null || mType == MissionType.NONE) {
			Box.SetActive(false);

			// Check is optional in this component, so it is null-tested every time it is touched.
			if (Check != null) {
				Check.SetActive(false);
			}

			Text.Text = string.Empty;

			//----------------------------------------------------------------------.
			return;
		}

		//----------------------------------------------------------------------.
		Box.SetActive(true);
		
		//----------------------------------------------------------------------.
		int aSeconds = (int)mMission.Seconds;
		// The time limit is shown as minutes and zero-padded seconds: 125.7 seconds truncates to
		// 125 and shows as 2:05.
		string aTimeString = string.Format("{0}:{1:00}", aSeconds / 60, aSeconds % 60);
		ST_GameStrings aStrings = ST_Singleton<ST_GameStrings>.GetInstance();
		PuzzleManager aPuzzleManager = ST_Singleton<PuzzleManager>.GetInstance();
		// Outside a running puzzle there may be no PuzzleManager or mission controller. In that
		// case aIsClear starts false, and the && in each branch then skips the controller call.
		MissionController aMission = aPuzzleManager != null ? aPuzzleManager.GetMission() : null;
		bool aIsClear = aMission != null;
		switch (mType) {
		case MissionType.KEEP_ALIVE:
			Text.Text = aStrings.GetString("MissionText_KeepAlive", aTimeString);
			aIsClear = aIsClear && aMission.IsClearKeepAlive();
			break;
		case MissionType.MAKE_SCORE:
			Text.Text = aStrings.GetString("MissionText_MakeScore", aTimeString, mMission.Scores[0]);
			aIsClear = aIsClear && aMission.IsClearMakeScore();
			break;
		case MissionType.REMOVE_RED:
			// MeteorCounts is read by color in the order red 0, blue 1, green 2, yellow 3, purple
			// 4, matching the branches here.
			Text.Text = aStrings.GetString("MissionText_RemoveRed", aTimeString, mMission.MeteorCounts[0]);
			aIsClear = aIsClear && aMission.IsClearRemove(MeteorType.NORMAL, MeteorColor.RED);
			break;
		case MissionType.REMOVE_BLUE:
			Text.Text = aStrings.GetString("MissionText_RemoveBlue", aTimeString, mMission.MeteorCounts[1]);
			aIsClear = aIsClear && aMission.IsClearRemove(MeteorType.NORMAL, MeteorColor.BLUE);
			break;
		case MissionType.REMOVE_GREEN:
			Text.Text = aStrings.GetString("MissionText_RemoveGreen", aTimeString, mMission.MeteorCounts[2]);
			aIsClear = aIsClear && aMission.IsClearRemove(MeteorType.NORMAL, MeteorColor.GREEN);
			break;
		case MissionType.REMOVE_YELLOW:
			Text.Text = aStrings.GetString("MissionText_RemoveYellow", aTimeString, mMission.MeteorCounts[3]);
			aIsClear = aIsClear && aMission.IsClearRemove(MeteorType.NORMAL, MeteorColor.YELLOW);
			break;
		case MissionType.REMOVE_PURPLE:
			Text.Text = aStrings.GetString("MissionText_RemovePurple", aTimeString, mMission.MeteorCounts[4]);
			aIsClear = aIsClear && aMission.IsClearRemove(MeteorType.NORMAL, MeteorColor.PURPLE);
			break;
		case MissionType.REMOVE_HARD:
			// This is the only message with no time limit; it shows the hard meteor count alone.
			Text.Text = aStrings.GetString("MissionText_RemoveHard", mMission.HardCount);
			aIsClear = aIsClear && aMission.IsClearRemove(MeteorType.HARD, MeteorColor.NONE);
			break;
		}

		if (Check != null) {
			Check.SetActive(aIsClear);
		}
	}

	//==================================================
	// 関数(Private)
	//==================================================

	/// <summary>
	/// 覚醒.
	/// </summary>
	private void Awake() {
		mMission = null;
		mType = MissionType.NONE;
	}
}
