/*
 * Displays the keep-alive mission's remaining time in a puzzle mission row with a fixed width of
 * 128. SetSeconds stores the value, and UpdateStatus formats it as minutes and two-digit seconds.
 */
using UnityEngine;

public class UI_MissionKeep : UI_PuzzleMissions.MissionUI {
	//==================================================
	// 変数(SerializeField)
	//==================================================
	
	// 残り時間.
	public STEZ_String KeepTime;
	
	//==================================================
	// 変数
	//==================================================

	// 秒数.
	private float mSeconds;

	//==================================================
	// 関数(Public)
	//==================================================

	/// <summary>
	/// 秒数を設定する.
	/// </summary>
	/// <param name="iSeconds">秒数</param>
	public void SetSeconds(float iSeconds) {
		if (iSeconds == mSeconds) {
			return;
		}
		mSeconds = iSeconds;
	}
	/// <summary>
	/// ステータスを更新する.
	/// </summary>
	public override void UpdateStatus() {
		int aMinutes = 0;
		int aSeconds = 0;
		ST_Time.SplitSeconds(ref aMinutes, ref aSeconds, mSeconds);
		// Seconds are zero-padded, so 2 minutes and 5 seconds reads 2:05.
		KeepTime.SetString(string.Format("{0}:{1:00}", aMinutes, aSeconds));
	}

	//==================================================
	// 関数(Private)
	//==================================================

	/// <summary>
	/// 覚醒.
	/// </summary>
	protected override void Awake() {
		base.Awake();

		// Starting at -1 makes the SetSeconds(0) call below differ from the stored value, so 0 is
		// actually stored rather than skipped.
		mSeconds = -1.0f;
		SetType(MissionType.KEEP_ALIVE);
		SetWidth(128.0f);
		SetSeconds(0.0f);
	}
}
