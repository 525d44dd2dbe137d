/*
 * A help screen of paged UI_HelpPage items with a dot indicator. Its anchors are shifted to fit
 * the ad bar, the pages are built on the first BringIn and reused afterwards, and the dots follow
 * the current page every frame. Button presses are refused during a scene change, after
 * termination, while disabled, or later in the frame in which back was handled.
 */
using UnityEngine;

public class Menu_Help : STEZ_Menu
{
	public Transform[] AnchorTops;
	public Transform[] AnchorCenters;
	public int PageCount;
	public STEZ_PagingList PageList;
    public STEZ_PagingDots Dots;
	private bool mIsPressedInFrame;
	
    public override void UpdateStatus()
	{
		Vector3 aPosition;
        ST_UIManager.Parameters aUIManagerParameters = ST_Core.Instance.UIManagerParameters;
		bool 	aDisableAds = Game.Instance.IsDisableAds();

		float aTop;
		aTop = aUIManagerParameters.BasedResolution.y * 0.5f;
		aTop -= aDisableAds ? 0.0f : aUIManagerParameters.AdViewSize.y;
		foreach (Transform aAnchor in AnchorTops)
		{
			aPosition = aAnchor.localPosition;
			aPosition.y = aTop;
			aAnchor.localPosition = aPosition;
		}

		float aCenter;
		// Centered content moves down by half the ad height. A 100-unit ad view gives -50; with
		// ads disabled the shift is 0.
		aCenter = (aDisableAds ? 0.0f : aUIManagerParameters.AdViewSize.y) * -0.5f;
		foreach (Transform aAnchor in AnchorCenters)
		{
			aPosition = aAnchor.localPosition;
			aPosition.y = aCenter;
			aAnchor.localPosition = aPosition;
		}

		foreach (STEZ_ScrollListItem aListItem in PageList.GetItems())
		{
			// Every list item is expected to carry a UI_HelpPage component.
			UI_HelpPage aPage = aListItem.GetComponent<UI_HelpPage>();
			aPage.UpdateStatus();
		}
	}

	public override bool OnButtonPressed(STEZ_ButtonAction iButton)
	{
        {
            ST_SceneManager aSceneManager = ST_SceneManager.Instance;
            if (aSceneManager.IsChangeScene()){ return false; }
		}

		if (IsTerminate()) { return false; }
		if (!IsEnable()) return false;
		// Set by OnBack and cleared in LateUpdate, so presses later in the same frame as a back
		// are ignored.
		if (mIsPressedInFrame) return false;
		
		return base.OnButtonPressed(iButton);
	}
	
	protected override void OnBack()
	{
		// The base back action runs only if Menu_Option boots. The flag is set either way.
		if (ST_UIManager.Instance.BootMenu("Menu_Option"))
		{
        	base.OnBack();
		}
		mIsPressedInFrame = true;
	}
	
	protected override void BringIn(GameObject iResumeObject)
	{
		base.BringIn(iResumeObject);
		
		// Pages are built only while the list is empty, so later openings reuse them. Each page is
		// added first and then given its index, and the dots are sized from the real item count.
		if (PageList.GetItemCount() == 0)
		{
			ST_UIManager aUIManager = ST_UIManager.Instance;

			PageList.ClearItems(true);
			for (int i = 0; i < PageCount; ++i)
			{
				UI_HelpPage aPage = aUIManager.Create<UI_HelpPage>("UI_HelpPage");
				PageList.AddItem(aPage.GetComponent<STEZ_ScrollListItem>());
				aPage.SetUp(i);
			}
			Dots.SetUp(PageList.GetItemCount());

		}
		
		UpdateStatus();
	}
	
	protected override void Awake()
	{
		base.Awake();

		mIsPressedInFrame = false;
	}
	
	protected override void Update()
	{
		base.Update();

        Dots.SetIndex(PageList.GetCurrentPage());

		return;
	}

	private void LateUpdate()
	{
		mIsPressedInFrame = false;
	}
}
