using UnityEngine;

/// <summary>
/// Shows the item that a cleared level gives as its reward. Menu_Stage sets the level up, boots
/// this menu and adds the items once it has closed.
/// </summary>
public class Menu_ClearReward : Menu_Shared
{
	public Transform[] AnchorCenters;
	public Transform RewardLocator;
	public UI_Resource Icon;
	public SpriteText Name;
	public SpriteText Count;

	private Stage.Level mLevel;
	private bool mIsPressedInFrame;

	public void SetUp(Stage.Level iLevel)
	{
		mLevel = iLevel;
	}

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

		Item aItem = (mLevel != null) ? ST_Singleton<Items>.GetInstance().GetItem(mLevel.RewardID) : null;
		if (aItem == null)
		{
			Icon.Reset();
			Name.Text = string.Empty;
			Count.Text = string.Empty;
			return;
		}

		Icon.Set((int)aItem.ID);
		Name.Text = aItem.GetName();
		// Menu_Stage gives this many of the item once the menu has closed.
		Count.Text = Stage.Level.REWARD_COUNT.ToString();
	}

	public override bool OnButtonPressed(STEZ_ButtonAction iButton)
	{
		ST_SceneManager aSceneManager = ST_Singleton<ST_SceneManager>.GetInstance();
		if (aSceneManager.IsChangeScene()) return false;
		if (IsTerminate()) return false;
		if (!IsEnable()) return false;
		if (mIsPressedInFrame) return false;

		if (iButton.name == "OK")
		{
			OnBack();
			return true;
		}

		return base.OnButtonPressed(iButton);
	}


	// Protected Methods ---------------------------------------------


	protected override void OnBack()
	{
		base.OnBack();
		mIsPressedInFrame = true;
	}

	protected override void BringIn(GameObject iResumeObject)
	{
		base.BringIn(iResumeObject);

		mIsPressedInFrame = false;

		// The reward picture that the level button showed ("UI_Production_ClearBonus_" and the
		// ItemID name).
		ST_Unity.DestroyChildren(RewardLocator);
		if (mLevel != null && mLevel.RewardID != ItemID.NONE)
		{
			ST_Singleton<ST_UIManager>.GetInstance().Create<Transform>("UI_Production_ClearBonus_" + mLevel.RewardID, RewardLocator);
		}

		UpdateStatus();
	}

	protected override void Awake()
	{
		base.Awake();

		mLevel = null;
		mIsPressedInFrame = false;
	}

	private void LateUpdate()
	{
		mIsPressedInFrame = false;
	}
}
