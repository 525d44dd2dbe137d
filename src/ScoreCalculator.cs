/*
 * Keeps a running score, a chain count and a growing chain multiplier, and shows floating score
 * pop-ups. AddVanishScore adds a meteor type's base score from UnitScores. AddChainScore first
 * raises the multiplier by ChainRate, capped at 100, then adds the base score times that
 * multiplier. All additions go through AddScore, which keeps the total within 0 and
 * Game.SCORE_MAX.
 */
using System.Collections.Generic;

using UnityEngine;

public class ScoreCalculator : MonoBehaviour
{
	public int   [] UnitScores;
	public float    ChainRate;

	private int  mChain;
	private int  mCombo;
	private int  mScore;

	private float mChainRate;

	private HashSet<MeteorController> mMeteors;

	public int GetChain()
	{
		return mChain;
	}

	public int GetCombo()
	{
		return mCombo;
	}

	public int GetScore()
	{
		return mScore;
	}

	public bool IsMeteor(MeteorController iMeteor)
	{
		return mMeteors.Contains(iMeteor);
	}

	public void AddMeteor(MeteorController iMeteor)
	{
		mMeteors.Add(iMeteor);
	}

	public int AddVanishScore(MeteorType iType)
	{
		int aScore = CalculateVanishScore(iType);

		AddScore(aScore);

		return aScore;
	}

	public int AddChainScore(MeteorType iType)
	{
		++mChain;

		// The rate rises before the score is computed, so even the first chain is scaled: with
		// ChainRate 0.5 and a base score of 100, chains give 50, then 100, then 150.
		mChainRate = Mathf.Min(mChainRate + ChainRate, 100);

		int aScore = CalculateChainScore (iType);

		AddScore(aScore);

		return aScore;
	}

	/// <summary>
	/// (int)iType must be a valid index into UnitScores.
	/// </summary>
	public int CalculateVanishScore(MeteorType iType)
	{
		return UnitScores [(int)iType];
	}

	public int CalculateChainScore(MeteorType iType)
	{
		// The product is truncated toward zero by the int cast.
		return (int)(CalculateVanishScore (iType) * mChainRate);
	}

	public Transform PopUpScore(Vector3 iPosition, MeteorColor iColor, int iScore)
	{
		ST_UIManager aUIManager = ST_Singleton<ST_UIManager>.GetInstance();

		Vector3 aScreenPosition = Camera.main.WorldToScreenPoint(iPosition);

		Transform aScore = aUIManager.Create<Transform>("UI_Production_ScorePopUp");
		aScore.localPosition = (Vector2)aUIManager.ConvertPositionByAspect(aScreenPosition);
		aScore.GetComponentInChildren<STEZ_String>().SetString(iScore.ToString());

		aScore.animation.Play(string.Format("UI_Production_ScorePopUp_{0}", iColor));

		return aScore;
	}

	private void AddScore(int iScore)
	{
		// Besides clamping, this catches int wrap-around: if a positive add overflows to a
		// negative sum, Clamp gives 0, which is below the old score, so the score is set to
		// SCORE_MAX instead; the reverse check handles a negative add that wraps to a large
		// positive.
		bool aIsPlus = (iScore >= 0);

		int aPrescore = mScore;

		mScore = Mathf.Clamp(mScore + iScore, 0, Game.SCORE_MAX);

		if (aIsPlus)
		{
			if (mScore < aPrescore)
			{
				mScore = Game.SCORE_MAX;
			}
		}
		else
		{
			if (mScore > aPrescore)
			{
				mScore = 0;
			}
		}
	}

	private void Awake()
	{
		mChain     = 0;
		mCombo     = 0;
		mScore     = 0;
		mChainRate = 0;

		mMeteors = new HashSet<MeteorController>();
	}
}
