/*
 * Positions the top-anchored UI below the ad banner when ads are shown, shows a badge with the
 * message count, and sends button presses to menus such as message, store, UFO and energy
 * purchase. BringIn resets the per-visit flags, refreshes the layout and badge through
 * UpdateStatus, and then boots the stage sub-menu. Only one press is handled per frame: each
 * handled press sets mIsPressedInFrame, and LateUpdate clears it.
 */
using UnityEngine;

public class Menu_Universe : Menu_Shared
{
	public Transform[] AnchorTops;
	public Transform EnergyLocator;
	public SpriteText PinchMessage;
	public GameObject Back;
	public GameObject Message;
	public GameObject MessageCount;
	public SpriteText MessageCountValue;
	public GameObject Store;
	public GameObject UFO;

	// VALUE
	private bool mIsPressedInFrame;
	/// <summary>
	/// Written only by SetJumpUFO and reset in Awake and BringIn; it is read here only through
	/// IsJumpUFO.
	/// </summary>
	private bool mIsJumpUFO;

	public void SetBack(bool iIs)
	{
		TutorialManager.SetButtons(Back, iIs);
		return;
	}
	public void SetMessage(bool iIs)
	{
		TutorialManager.SetButtons(Message, iIs);
		return;
	}
	public void SetStore(bool iIs)
	{
		TutorialManager.SetButtons(Store, iIs);
		return;
	}
	public void SetUFO(bool iIs)
	{
		TutorialManager.SetButtons(UFO, iIs);
		return;
	}
	public void SetJumpUFO(bool iIs)
	{
		mIsJumpUFO = iIs;
		return;
	}
	public bool IsJumpUFO()
	{
		return mIsJumpUFO;
	}
	public override void UpdateStatus()
	{
		var uiManagerParameters = ST_Singleton<ST_Core>.GetInstance().UIManagerParameters;
		var isDisableAds = ST_Singleton<Game>.GetInstance().IsDisableAds();
		// The top edge is half the based height, lowered by the ad view height unless ads are
		// disabled; with a height of 960 and an ad height of 100, the anchors sit at y = 380, or
		// at 480 with ads off.
		var top = uiManagerParameters.BasedResolution.y * 0.5f;
		top -= (isDisableAds ? 0.0f : uiManagerParameters.AdViewSize.y);
		foreach (var anchor in AnchorTops)
		{
			var position = anchor.localPosition;
			position.y = top;
			anchor.localPosition = position;
		}

		var messageManager = ST_Singleton<MessageManager>.GetInstance();
		// With no MessageManager instance the count is taken as 0, so the badge is hidden.
		var messageCount = (messageManager != null ? messageManager.GetMessageCount() : 0);
		if (messageCount > 0)
		{
			MessageCount.SetActive(true);
			MessageCountValue.Text = messageCount.ToString();
		}
		else
		{
			MessageCount.SetActive(false);
		}

		return;
	}
	public override bool OnButtonPressed(STEZ_ButtonAction iButton)
	{
		var sceneManager = ST_Singleton<ST_SceneManager>.GetInstance();
		// A press is ignored during a scene change, after termination, while the menu is disabled,
		// or when a press was already handled this frame.
		if (sceneManager.IsChangeScene())
		{
			return false;
		}
		if (IsTerminate())
		{
			return false;
		}
		if (!IsEnable())
		{
			return false;
		}
		if (mIsPressedInFrame)
		{
			return false;
		}
		// The sub-menu gets the first chance at a press, and a press it takes still uses up this
		// frame.
		if (DispachToSubMenu(iButton))
		{
			mIsPressedInFrame = true;
			return true;
		}
		if (iButton.name == "Message")
		{
			ST_Singleton<ST_UIManager>.GetInstance().BootMenu("Menu_Message", this);
			mIsPressedInFrame = true;
			return true;
		}
		else if (iButton.name == "Store")
		{
			ST_Singleton<ST_UIManager>.GetInstance().BootMenu("Menu_Store", this);
			mIsPressedInFrame = true;
			return true;
		}
		else if (iButton.name == "UFO")
		{
			ST_Singleton<ST_UIManager>.GetInstance().BootMenu("Menu_UFO", this);
			mIsPressedInFrame = true;
			return true;
		}
		else if (iButton is UI_Energy)
		{
			var energyManager = ST_Singleton<EnergyManager>.GetInstance();
			// The purchase menu opens only when energy is exactly 0; otherwise the press is still
			// used up but does nothing.
			if (energyManager.GetEnergy() == 0)
			{
				ST_Singleton<ST_UIManager>.GetInstance().BootMenu("Menu_PurchaseEnergy", this);
			}
			mIsPressedInFrame = true;
			return true;
		}
		return base.OnButtonPressed(iButton);
	}
	protected override void OnBack()
	{
		// Back only sets the latch, so no other button press is handled until LateUpdate clears
		// it.
		mIsPressedInFrame = true;
		return;
	}
	protected override void Awake()
	{
		base.Awake();
		mIsPressedInFrame = false;
		mIsJumpUFO = false;
		return;
	}
	protected override void Start()
	{
		base.Start();
		return;
	}
	protected override void BringIn(GameObject iResumeObject)
	{
		base.BringIn(iResumeObject);
		mIsPressedInFrame = false;
		mIsJumpUFO = false;
		UpdateStatus();
		BootSubMenu("Menu_Stage", false);
		return;
	}
	void LateUpdate()
	{
		// Clears the one-press-per-frame latch once the frame's input has been handled.
		mIsPressedInFrame = false;

		return;
	}
}
