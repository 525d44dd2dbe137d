using UnityEngine;
using System.Collections;

/// <summary>
/// Daily bonus, booted by DailyBonuses.BootDailyBonusMenu: the cycle's days with today's marked,
/// and today's message. OK (or today's day, or back) pays the bonus; the menu closes once the
/// day's star has flashed, and Scene_Stage goes on from OnDismissFinish.
/// </summary>
public class Menu_DailyBonus : Menu_Shared
{
	public Transform[] AnchorCenters;
	public UI_DailyBonus[] DayUIs;
	public SpriteText Message;

	// Today's bonus index (paying moves the payable index on to the next day)
	private int mIndex;
	// The bonus has been paid and the menu is closing after the star
	private bool mIsReceive;
	private bool mIsPressedInFrame;

	public override void UpdateStatus()
	{
		Vector3 aPosition;
		ST_UIManager.Parameters aUIManagerParameters = ST_Singleton<ST_Core>.GetInstance().UIManagerParameters;
		bool aDisableAds = ST_Singleton<Game>.GetInstance().IsDisableAds();

		// Center anchors move down by half the ad banner.
		float aCenter = (aDisableAds ? 0.0f : aUIManagerParameters.AdViewSize.y) * -0.5f;
		foreach (Transform aAnchor in AnchorCenters)
		{
			aPosition = aAnchor.localPosition;
			aPosition.y = aCenter;
			aAnchor.localPosition = aPosition;
		}

		// Days up to today are lit, and today is marked.
		foreach (UI_DailyBonus aDayUI in DayUIs)
		{
			aDayUI.UpdateStatus(mIndex);
		}

		DailyBonus aBonus = ST_Singleton<DailyBonuses>.GetInstance().GetDailyBonus(mIndex);
		Message.Text = (aBonus != null) ? aBonus.GetMessage() : string.Empty;
	}

	public override bool OnButtonPressed(STEZ_ButtonAction iButton)
	{
		ST_SceneManager aSceneManager = ST_Singleton<ST_SceneManager>.GetInstance();
		if (aSceneManager.IsChangeScene()) return false;
		if (IsTerminate()) return false;
		if (!IsEnable()) return false;
		if (mIsPressedInFrame) return false;
		if (mIsReceive) return false;

		UI_DailyBonus aDayUI = iButton as UI_DailyBonus;
		if (aDayUI != null)
		{
			// Only today's day pays; the others just take the press.
			if (aDayUI.IsSelected())
			{
				StartCoroutine(Receive());
			}
			mIsPressedInFrame = true;
			return true;
		}

		if (iButton.name == "OK")
		{
			StartCoroutine(Receive());
			mIsPressedInFrame = true;
			return true;
		}

		return base.OnButtonPressed(iButton);
	}


	// Protected Methods ---------------------------------------------


	// The bonus is paid however the menu is left
	protected override void OnBack()
	{
		if (!mIsReceive)
		{
			StartCoroutine(Receive());
		}
		mIsPressedInFrame = true;
	}

	protected override void BringIn(GameObject iResumeObject)
	{
		base.BringIn(iResumeObject);

		mIsReceive = false;
		mIsPressedInFrame = false;

		mIndex = ST_Singleton<DailyBonuses>.GetInstance().GetPayableBonusIndex();
		for (int aIndex = 0; aIndex < DayUIs.Length; aIndex++)
		{
			DayUIs[aIndex].SetUp(aIndex);
		}

		UpdateStatus();
	}

	protected override void Awake()
	{
		base.Awake();

		mIndex = 0;
		mIsReceive = false;
		mIsPressedInFrame = false;
	}

	private void LateUpdate()
	{
		mIsPressedInFrame = false;
	}


	// Private Methods ---------------------------------------------


	private IEnumerator Receive()
	{
		mIsReceive = true;

		// Paid and saved at once, so the bonus is kept even if the game ends during the star.
		ST_Singleton<DailyBonuses>.GetInstance().PayDailyBonus();
		ST_Singleton<ST_GameData>.GetInstance().Save();
		ST_Singleton<ST_SoundManager>.GetInstance().PlaySE(SE.GET_DAILY_BONUS);

		// Today's star flashes; the menu closes once it has played out and destroyed itself.
		if (mIndex < DayUIs.Length)
		{
			UI_DailyBonus aDayUI = DayUIs[mIndex];
			aDayUI.Flash();
			while (aDayUI.IsFlash())
			{
				yield return null;
			}
		}

		Terminate();
	}
}
