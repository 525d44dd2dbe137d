/*
 * An item selection menu. UpdateStatus shifts the center anchors to fit the ad bar and refreshes
 * each UI_Item. Pressing a button whose parameter is an Item toggles that item's use flag if at
 * least one is owned; otherwise it opens Menu_PurchaseItem set up for that item, with this menu
 * passed to BootMenu. SetItems and SetItem forward item buttons to TutorialManager.SetButtons.
 * Presses are ignored later in the frame in which back was handled.
 */
using UnityEngine;

public class Menu_ItemSelect : Menu_Shared
{
	public Transform[] AnchorCenters;
	public UI_Item[] ItemUIs;
	
	private bool mIsPressedInFrame;
	
	public void SetItems(bool iIs)
	{
		TutorialManager.SetButtons<UI_Item>(ItemUIs, iIs);
	}

	public void SetItem(int iIndex, bool iIs)
	{
		TutorialManager.SetButtons(ItemUIs[iIndex], iIs);
	}
	
	public Vector3 GetItemPosition(int iIndex)
	{
		return ItemUIs[iIndex].transform.position;
	}
	
    public override void UpdateStatus()
	{
		Vector3 aPosition;
        ST_UIManager.Parameters aUIManagerParameters = ST_Core.Instance.UIManagerParameters;
		bool 	aDisableAds = Game.Instance.IsDisableAds();

		float aCenter;
		aCenter = (aDisableAds ? 0.0f : aUIManagerParameters.AdViewSize.y) * -0.5f;
		foreach (Transform aAnchor in AnchorCenters)
		{
			aPosition = aAnchor.localPosition;
			aPosition.y = aCenter;
			aAnchor.localPosition = aPosition;
		}
		
		foreach (UI_Item aItem in ItemUIs)
		{
			aItem.UpdateStatus();
		}
	}
	
	public override bool OnButtonPressed(STEZ_ButtonAction iButton)
	{
        {
            ST_SceneManager aSceneManager = ST_SceneManager.Instance;
            if (aSceneManager.IsChangeScene()){ return false; }
		}

		if (IsTerminate()) return false;

		if (!IsEnable()) return false;
		if (mIsPressedInFrame) return false;
		
        ST_UIManager aUIManager = ST_UIManager.Instance;

		if (iButton.IsParameter<Item>())
		{
			Item aItem = iButton.GetParameter<Item>();
			// A count of 0 or less opens the purchase menu instead of toggling.
			if (aItem.GetPossessCount() > 0)
			{
				aItem.SetUse(!aItem.IsUse());
				UpdateStatus();
			}
			else
			{
				Menu_PurchaseItem aMenu = aUIManager.GetMenu<Menu_PurchaseItem>("Menu_PurchaseItem", true);
				aMenu.SetUp(aItem);
				aUIManager.BootMenu(aMenu.name, this);
			}
			return true;
		}

		return base.OnButtonPressed(iButton);
	}
	
	protected override void OnBack()
	{
		base.OnBack();
		mIsPressedInFrame = true;
	}
	
	protected override void BringIn(GameObject iResumeObject)
	{
		base.BringIn(iResumeObject);
		
		// Cleared on every open, so presses work at once when this menu is brought back in.
		mIsPressedInFrame = false;
		UpdateStatus();
	}
	
	protected override void Awake()
	{
		base.Awake();

		mIsPressedInFrame = false;
	}
	
	private void LateUpdate()
	{
		// Runs at the end of each frame and re-opens button handling for the next frame.
		mIsPressedInFrame = false;
	}
}
