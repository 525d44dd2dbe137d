using UnityEngine;
using System.Collections;

/// <summary>
/// Result of a round, booted by PuzzleManager once the clear or failed production is over. It
/// records the round (PuzzleManager.SaveResult), counts the score up and lights the stars earned,
/// then offers a retry or the way back to the stage select. The friends' ranking of the level is
/// shown beside it.
/// </summary>
public class Menu_Result : STEZ_Menu
{
	// Seconds the score takes to count up
	private const float SCORE_SECONDS = 1.0f;
	// Seconds between the stars
	private const float STAR_SECONDS = 0.5f;

	public Transform[] AnchorTops;
	public Transform[] AnchorCenters;
	public GameObject Clear;
	public GameObject Failed;
	public SpriteText Score;
	public GameObject[] Stars;
	public UI_Missions Missions;
	public UI_Ranking Ranking;
	public GameObject RetryButton;
	public GameObject StageButton;

	// The production (score and stars) is running
	private bool mIsProduction;
	// The round has been recorded and played out for this boot
	private bool mIsResult;
	private bool mIsPressedInFrame;

	public void SetRetry(bool iIs)
	{
		TutorialManager.SetButtons(RetryButton, iIs);
	}

	public void SetStage(bool iIs)
	{
		TutorialManager.SetButtons(StageButton, iIs);
	}

	public void SetFacebook(bool iIs)
	{
		Ranking.SetFacebook(iIs);
	}

	public bool IsProduction()
	{
		return mIsProduction;
	}

	public Vector3 GetStagePosition()
	{
		return StageButton.transform.position;
	}

	/// <summary>
	/// Also called by PuzzleManager once the score upload has finished, so the ranking is
	/// fetched again on every refresh and then holds the new score.
	/// </summary>
	public override void UpdateStatus()
	{
		Vector3 aPosition;
		ST_UIManager.Parameters aUIManagerParameters = ST_Singleton<ST_Core>.GetInstance().UIManagerParameters;
		bool aDisableAds = ST_Singleton<Game>.GetInstance().IsDisableAds();

		// Top anchors sit at half the base height, below the ad banner when ads show.
		float aTop = aUIManagerParameters.BasedResolution.y * 0.5f;
		aTop -= aDisableAds ? 0.0f : aUIManagerParameters.AdViewSize.y;
		foreach (Transform aAnchor in AnchorTops)
		{
			aPosition = aAnchor.localPosition;
			aPosition.y = aTop;
			aAnchor.localPosition = aPosition;
		}

		// Center anchors move down by half the banner.
		float aCenter = (aDisableAds ? 0.0f : aUIManagerParameters.AdViewSize.y) * -0.5f;
		foreach (Transform aAnchor in AnchorCenters)
		{
			aPosition = aAnchor.localPosition;
			aPosition.y = aCenter;
			aAnchor.localPosition = aPosition;
		}

		Missions.UpdateStatus();

		// The panel has a level only while the menu is open.
		if (IsBoot() && !IsTerminate())
		{
			Ranking.UpdateRanking();
		}
		Ranking.UpdateStatus();
	}

	public override bool OnButtonPressed(STEZ_ButtonAction iButton)
	{
		ST_SceneManager aSceneManager = ST_Singleton<ST_SceneManager>.GetInstance();
		if (aSceneManager.IsChangeScene()) return false;
		if (IsTerminate()) return false;
		if (!IsEnable()) return false;
		if (mIsPressedInFrame) return false;
		// Buttons take effect once the production has finished.
		if (mIsProduction) return false;

		if (iButton.name == "Retry")
		{
			// Energy is spent only when a round is failed or quit. With none left no round starts,
			// and the energy purchase menu opens instead.
			if (ST_Singleton<EnergyManager>.GetInstance().GetEnergy() <= 0)
			{
				ST_Singleton<ST_UIManager>.GetInstance().BootMenu("Menu_PurchaseEnergy", this);
			}
			else
			{
				ST_Singleton<PuzzleManager>.GetInstance().Restart();
			}
			mIsPressedInFrame = true;
			return true;
		}
		if (iButton.name == "Stage")
		{
			ReturnToStage();
			mIsPressedInFrame = true;
			return true;
		}

		// The ranking panel handles its connect button and the rows' send buttons.
		if (Ranking.OnButtonPressed(iButton))
		{
			mIsPressedInFrame = true;
			return true;
		}

		return base.OnButtonPressed(iButton);
	}


	// Protected Methods ---------------------------------------------


	// Back leaves for the stage select, like the Stage button
	protected override void OnBack()
	{
		if (mIsProduction) return;

		ReturnToStage();
		mIsPressedInFrame = true;
	}

	protected override void BringIn(GameObject iResumeObject)
	{
		base.BringIn(iResumeObject);

		mIsPressedInFrame = false;

		// BringIn runs again when a menu opened from here closes; the round is recorded and
		// played out only on the first.
		if (!mIsResult)
		{
			mIsResult = true;

			PuzzleManager aPuzzleManager = ST_Singleton<PuzzleManager>.GetInstance();
			Stage.Level aLevel = aPuzzleManager.GetLevel();
			MissionController aMission = aPuzzleManager.GetMission();
			bool aIsClear = aMission != null && aMission.IsClear();

			Clear.SetActive(aIsClear);
			Failed.SetActive(!aIsClear);
			Score.Text = "0";
			foreach (GameObject aStar in Stars)
			{
				aStar.SetActive(false);
			}

			Missions.SetMission(aLevel.Mission);
			Ranking.Terminate();
			Ranking.Initialize(this, aLevel);

			// Recorded at once, so leaving the menu early keeps the result.
			aPuzzleManager.SaveResult();

			mIsProduction = true;
			StartCoroutine(Production(aLevel, aIsClear, aPuzzleManager.GetScore()));
		}

		UpdateStatus();
	}

	protected override void OnTerminateFinish()
	{
		base.OnTerminateFinish();

		mIsResult = false;
		mIsProduction = false;
		// A ranking request still running is dropped.
		Ranking.Terminate();
	}

	protected override void Awake()
	{
		base.Awake();

		mIsProduction = false;
		mIsResult = false;
		mIsPressedInFrame = false;
	}

	private void LateUpdate()
	{
		mIsPressedInFrame = false;
	}


	// Private Methods ---------------------------------------------


	private void ReturnToStage()
	{
		ST_Singleton<PuzzleManager>.GetInstance().Finish(Scene.STAGE);
		// The puzzle tutorial waits for this press.
		ST_Singleton<TutorialManager>.GetInstance().Feedback();
	}

	// Counts the score up, then lights one star per threshold reached
	private IEnumerator Production(Stage.Level iLevel, bool iIsClear, int iScore)
	{
		float aSeconds = 0.0f;
		while (aSeconds < SCORE_SECONDS)
		{
			yield return null;
			aSeconds += Time.deltaTime;
			// For example, a score of 1000 shows 500 half way through.
			int aScore = (int)(iScore * Mathf.Min(aSeconds / SCORE_SECONDS, 1.0f));
			Score.Text = aScore.ToString();
		}
		Score.Text = iScore.ToString();

		// As Stage.Level.GetStar: a cleared round earns at least one star, a failed one none.
		int aStarCount = iIsClear ? Mathf.Max(iLevel.GetStar(iScore), 1) : 0;
		ST_UIManager aUIManager = ST_Singleton<ST_UIManager>.GetInstance();
		for (int aIndex = 0; aIndex < aStarCount && aIndex < Stars.Length; aIndex++)
		{
			yield return new WaitForSeconds(STAR_SECONDS);

			// The effect is moved to the star's parent so it does not follow the star on and off.
			Transform aEffect = aUIManager.Create<Transform>("UI_Production_StarEffect02", Stars[aIndex].transform);
			if (aEffect != null)
			{
				aEffect.parent = Stars[aIndex].transform.parent;
			}
			Stars[aIndex].SetActive(true);
			ST_Singleton<ST_SoundManager>.GetInstance().PlaySE(SE.RESULT_STAR);
		}

		mIsProduction = false;
	}
}
