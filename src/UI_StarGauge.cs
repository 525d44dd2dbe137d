/*
 * Drives the score gauge and its star markers each frame from the running puzzle. UpdateStatus
 * bails out until the gauge, puzzle manager, puzzle menu and level all exist, and it redraws only
 * when the score or the top target changes. mIsOKs remembers which star targets were already
 * reached, so the star effect coroutine starts once per crossing.
 */
using UnityEngine;
using System.Collections;

public class UI_StarGauge : MonoBehaviour {
	//==================================================
	// 変数(SerializeField)
	//==================================================

	// ゲージ.
	public STEZ_Gauge Gauge;
	// スター.
	public Transform[] Stars;
	// スターアイコン.
	public GameObject[] Icons;
	// ライン.
	public GameObject[] Lines;

	//==================================================
	// 変数
	//==================================================

	// スコア最大値.
	private int mScoreMax;
	// スコア.
	private int mScore;
	// ライン条件.
	private bool[] mIsOKs;
	
	//==================================================
	// 関数(Public)
	//==================================================
	
	/// <summary>
	/// ステータスを更新する.<br />
	/// Updateから毎フレーム呼び出す.
	/// </summary>
	public void UpdateStatus() {
		//----------------------------------------------------------------------.
		if (!Gauge.IsSetUp()) {
			return;
		}
		PuzzleManager aPuzzleManager = ST_Singleton<PuzzleManager>.GetInstance();
		if (aPuzzleManager == null) {
			return;
		}
		
		//----------------------------------------------------------------------.
		Menu_Puzzle aPuzzleMenu = aPuzzleManager.GetPuzzleMenu();
		if (aPuzzleMenu == null) {
			return;
		}

		//----------------------------------------------------------------------.
		Stage.Level aLevel = aPuzzleManager.GetLevel();
		if (aLevel == null) {
			return;
		}

		//----------------------------------------------------------------------.
		int aScoreMax = aLevel.Mission.Scores[2];
		int aScore = aPuzzleMenu.GetScore();
		if (aScoreMax == mScoreMax && aScore == mScore) {
			return;
		}
	
		//----------------------------------------------------------------------.
		mScoreMax = aScoreMax;
		mScore = aScore;
		float aScoreMaxF = mScoreMax;
		float aCurrent = Mathf.Min(mScore / aScoreMaxF, 1.0f);

		//----------------------------------------------------------------------.
		Gauge.SetValue(aCurrent);

		//----------------------------------------------------------------------.
		for (int i = 0; i < Game.STAR_MAX; i++) {
			aScore = aLevel.Mission.Scores[i];
			// 見えないアイコンは取得できない.
			if (aScore > mScore) {
				Icons[i].SetActive(false);
			}
			// Divider lines appear only for targets strictly between 0 and the top target, so the
			// top target itself gets no line.
			Lines[i].SetActive(0 < aScore && aScore < mScoreMax);
			// Each star sits at its target's fraction along the gauge, with z set to -2.
			Vector3 aPosition = Gauge.GetEnd(aScore / aScoreMaxF);
			aPosition.z = -2.0f;
			Stars[i].localPosition = aPosition;
			if (aScore > 0) {
				if (aScore <= mScore) {
					// Only the change from not reached to reached starts the effect. Dropping
					// below a target clears its flag, so a later crossing fires the effect again.
					if (!mIsOKs[i]) {
						StartCoroutine(SetStar(Icons[i]));
					}
					mIsOKs[i] = true;
				}
				else {
					mIsOKs[i] = false;
				}
			}
		}
	}

	private IEnumerator SetStar(GameObject iStar) {
		// The effect is created under the star one frame later, then moved to the star's parent,
		// so it does not inherit the star icon's inactive state. The icon itself appears half a
		// second after that.
		yield return null;
		Transform aEffect = ST_Singleton<ST_UIManager>.GetInstance().Create<Transform>("UI_Production_StarEffect02", iStar.transform);
		aEffect.parent = iStar.transform.parent;
		yield return new WaitForSeconds(0.5f);
		iStar.SetActive(true);
	}

	//==================================================
	// 関数(Private)
	//==================================================

	/// <summary>
	/// 覚醒.
	/// </summary>
	private void Awake() {

		mScoreMax = 0;
		mScore = 0;
		mIsOKs = new bool[Game.STAR_MAX];
		for (int i = 0; i < Game.STAR_MAX; i++) {
			mIsOKs[i] = false;
		}
	}
}
