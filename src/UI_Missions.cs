/*
 * Lays out a set of UI_Mission lines for one Mission. SetMission hands the mission to every line,
 * clears their types, then fills slots from the first one in a fixed order for each mission kind
 * the mission has. UpdateStatus refreshes each line, then gives them all the same x so their left
 * edges sit half the widest line's width to the left.
 */
using UnityEngine;

public class UI_Missions : MonoBehaviour {
	//==================================================
	// 変数(SerializeField)
	//==================================================
	
	// ミッションUI.
	public UI_Mission[] MissionUIs;

	//==================================================
	// 変数
	//==================================================

	// ミッション.
	private Mission mMission;

	//==================================================
	// 関数(Public)
	//==================================================

	/// <summary>
	/// ミッションを設定する.
	/// </summary>
	/// <param name="iMission">ミッション</param>
	public void SetMission(Mission iMission) {
		//----------------------------------------------------------------------.
		if (iMission == mMission) {
			// Setting the same mission again keeps the current slot assignment.
			return;
		}
		mMission = iMission;

		//----------------------------------------------------------------------.
		foreach (UI_Mission aUI in MissionUIs) {
			aUI.SetMission(mMission);
			aUI.SetType(MissionType.NONE);
		}
		int aIndex = 0;
		// Slots are filled in this order: keep alive, score, red, blue, green, yellow, purple,
		// hard. MissionUIs needs at least as many entries as the mission has kinds, and unused
		// slots stay NONE.
		if (mMission.IsKeepAlive()) {
			MissionUIs[aIndex++].SetType(MissionType.KEEP_ALIVE);
		}
		if (mMission.IsMakeScore()) {
			MissionUIs[aIndex++].SetType(MissionType.MAKE_SCORE);
		}
		if (mMission.IsRemoveRed()) {
			MissionUIs[aIndex++].SetType(MissionType.REMOVE_RED);
		}
		if (mMission.IsRemoveBlue()) {
			MissionUIs[aIndex++].SetType(MissionType.REMOVE_BLUE);
		}
		if (mMission.IsRemoveGreen()) {
			MissionUIs[aIndex++].SetType(MissionType.REMOVE_GREEN);
		}
		if (mMission.IsRemoveYellow()) {
			MissionUIs[aIndex++].SetType(MissionType.REMOVE_YELLOW);
		}
		if (mMission.IsRemovePurple()) {
			MissionUIs[aIndex++].SetType(MissionType.REMOVE_PURPLE);
		}
		if (mMission.IsRemoveHard()) {
			MissionUIs[aIndex++].SetType(MissionType.REMOVE_HARD);
		}
	}
	/// <summary>
	/// ステータスを更新する.
	/// </summary>
	public void UpdateStatus() {
		float aWidth = 0.0f;

		foreach (UI_Mission aUI in MissionUIs) {
			aUI.UpdateStatus();

			float aUIWidth = aUI.GetWidth();
			if (aUIWidth > aWidth) {
				aWidth = aUIWidth;
			}
		}

		Vector3 aPosition;
		foreach (UI_Mission aUI in MissionUIs) {
			aPosition = aUI.transform.localPosition;
			// Every line gets the same x, so widths of 100 and 140 put all lines at x = -70.
			aPosition.x = aWidth * -0.5f;
			aUI.transform.localPosition = aPosition;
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
	}
}
