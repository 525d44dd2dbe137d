using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Asks friends for energy, booted from Menu_PurchaseEnergy: lists the friends that can be asked,
/// lets the player pick them and sends them an energy request, then closes. When not logged in,
/// a Facebook login comes first.
/// </summary>
public class Menu_Request : Menu_Shared
{
	public Transform[] AnchorCenters;
	public GameObject CheckAll;
	public STEZ_Button OK;
	public STEZ_ScrollList RequestList;

	// The friend list request still running
	private SocialAPIs.GetRequestTargets mGetRequestTargets;
	private bool mIsSelectedAll;
	private bool mIsSending;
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

		int aCount = 0;
		int aSelectedCount = 0;
		foreach (STEZ_ScrollListItem aItem in RequestList.GetItems())
		{
			UI_Request aRequestUI = aItem.GetComponent<UI_Request>();
			aRequestUI.UpdateStatus();

			aCount++;
			if (aRequestUI.IsSelected())
			{
				aSelectedCount++;
			}
		}

		// An empty list counts as not all selected.
		mIsSelectedAll = aCount > 0 && aSelectedCount == aCount;
		CheckAll.SetActive(mIsSelectedAll);
		// OK sends only with at least one friend picked, and not twice.
		OK.SetEnable(aSelectedCount > 0 && !mIsSending);
	}

	public override bool OnButtonPressed(STEZ_ButtonAction iButton)
	{
		ST_SceneManager aSceneManager = ST_Singleton<ST_SceneManager>.GetInstance();
		if (aSceneManager.IsChangeScene()) return false;
		if (IsTerminate()) return false;
		if (!IsEnable()) return false;
		if (mIsPressedInFrame) return false;
		// The selection stays as it is while the requests are sent.
		if (mIsSending) return false;

		UI_Request aRequestUI = iButton as UI_Request;
		if (aRequestUI != null)
		{
			aRequestUI.SetSelected(!aRequestUI.IsSelected());
			UpdateStatus();
			mIsPressedInFrame = true;
			return true;
		}

		if (iButton.name == "All")
		{
			SetSelectedAll(!mIsSelectedAll);
			UpdateStatus();
			mIsPressedInFrame = true;
			return true;
		}

		if (iButton.name == "OK")
		{
			SendRequests();
			mIsPressedInFrame = true;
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

		mIsSelectedAll = false;
		mIsSending = false;
		mIsPressedInFrame = false;

		SocialManager aSocialManager = ST_Singleton<SocialManager>.GetInstance();
		if (aSocialManager.IsConnected())
		{
			RequestTargets();
		}
		else
		{
			// The login runs under the Facebook dialog; the friends are listed once it has
			// connected.
			RequestList.ClearItems(true);

			ST_UIManager aUIManager = ST_Singleton<ST_UIManager>.GetInstance();
			SocialAPIs.FacebookLogin aLogin = new SocialAPIs.FacebookLogin(OnFacebookLogin);
			aSocialManager.Request(aLogin);
			Dialog_Facebook aDialog = aUIManager.GetMenu<Dialog_Facebook>("Dialog_Facebook", true);
			aDialog.SetUp(aLogin);
			aUIManager.BootMenu(aDialog.name, this);
		}

		UpdateStatus();
	}

	protected override void OnTerminateFinish()
	{
		base.OnTerminateFinish();

		// A friend list still on its way is dropped.
		if (mGetRequestTargets != null)
		{
			mGetRequestTargets.Cancel();
			mGetRequestTargets = null;
		}
	}

	protected override void Awake()
	{
		base.Awake();

		mGetRequestTargets = null;
		mIsSelectedAll = false;
		mIsSending = false;
		mIsPressedInFrame = false;
	}

	private void LateUpdate()
	{
		mIsPressedInFrame = false;
	}


	// Private Methods ---------------------------------------------


	// Fetches the friends that can be asked, replacing the list
	private void RequestTargets()
	{
		RequestList.ClearItems(true);

		if (mGetRequestTargets != null)
		{
			mGetRequestTargets.Cancel();
		}
		mGetRequestTargets = new SocialAPIs.GetRequestTargets(OnGetRequestTargets);
		ST_Singleton<SocialManager>.GetInstance().Request(mGetRequestTargets);
	}

	private void SetSelectedAll(bool iIsSelected)
	{
		foreach (STEZ_ScrollListItem aItem in RequestList.GetItems())
		{
			aItem.GetComponent<UI_Request>().SetSelected(iIsSelected);
		}
	}

	// Sends one energy request to every friend picked
	private void SendRequests()
	{
		List<string> aIDs = new List<string>();
		foreach (STEZ_ScrollListItem aItem in RequestList.GetItems())
		{
			UI_Request aRequestUI = aItem.GetComponent<UI_Request>();
			if (aRequestUI.IsSelected())
			{
				aIDs.Add(aRequestUI.GetParameter<EnergyRequest>().User.GetID());
			}
		}
		if (aIDs.Count == 0) return;

		mIsSending = true;
		UpdateStatus();

		ST_Singleton<SocialManager>.GetInstance().Request(new SocialAPIs.SendEnergyRequests(aIDs.ToArray(), OnSendEnergyRequests));
	}

	// Called after the login API has finished
	private void OnFacebookLogin(SocialAPI iAPI)
	{
		if (!IsBoot() || IsTerminate()) return;

		// A failed login leaves the list empty; the dialog has told the player.
		if (ST_Singleton<SocialManager>.GetInstance().IsConnected())
		{
			RequestTargets();
		}
	}

	// Called after the friend list API has finished
	private void OnGetRequestTargets(SocialAPI iAPI)
	{
		// Only the latest request fills the list.
		if (iAPI != mGetRequestTargets) return;

		SocialAPIs.GetRequestTargets aGetRequestTargets = mGetRequestTargets;
		mGetRequestTargets = null;

		if (aGetRequestTargets.IsCancel() || aGetRequestTargets.IsError()) return;
		if (!IsBoot() || IsTerminate()) return;

		EnergyRequest[] aRequests = aGetRequestTargets.GetUsers();
		if (aRequests == null) return;

		ST_UIManager aUIManager = ST_Singleton<ST_UIManager>.GetInstance();
		foreach (EnergyRequest aRequest in aRequests)
		{
			UI_Request aRequestUI = aUIManager.Create<UI_Request>("UI_Request");
			// The row is put in the list before SetUp binds its button.
			RequestList.AddItem(aRequestUI.GetComponent<STEZ_ScrollListItem>());
			aRequestUI.SetUp(aRequest);
		}

		UpdateStatus();
	}

	// Called after the send API has finished; the menu closes once the requests went out
	private void OnSendEnergyRequests(SocialAPI iAPI)
	{
		mIsSending = false;

		if (!IsBoot() || IsTerminate()) return;

		if (iAPI.IsCancel() || iAPI.IsError())
		{
			UpdateStatus();
			return;
		}

		Terminate();
	}
}
