/*
 * Shows the player's received messages as a selectable scroll list and processes the chosen ones.
 * BringIn rebuilds the list from MessageManager. Button presses toggle single items or all items,
 * then re-run UpdateStatus, which lays out the anchors and syncs the OK button and the
 * all-selected mark. OK starts the SubmitMessages coroutine, which deletes each selected request
 * through FacebookManager one at a time, answers energy requests with one batched energy present
 * and grants energy for received presents. While that coroutine runs, mIsSubmitting blocks input
 * and selection changes; mIsPressedInFrame, cleared in LateUpdate, lets at most one press act per
 * frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//! 贈り物一覧
public class Menu_Message : Menu_Shared {
	public Transform[]				AnchorTops				= null;
	public Transform[]				AnchorCenters			= null;
	public GameObject				CheckAll				= null;
	public STEZ_Button				OK						= null;
	public STEZ_ScrollList			MessageList				= null;

	/// <summary>
	/// Mirrors whether every list item was selected at the last UpdateStatus or SetSelectedAll; the
	/// All button toggles against it.
	/// </summary>
	private bool					mIsSelectedAll			= false;
	/// <summary>
	/// Set true in Awake; SetEnable uses it so the list scrolls only while the menu is enabled.
	/// </summary>
	private bool					mIsScroll				= false;

	private bool					mIsPressedInFrame		= false;
	private bool					mIsSubmitting			= false;

	public override void Terminate() {
		base.Terminate();

		// Asks the message manager to refresh its messages once the menu closes, and skips this
		// when no instance exists.
		MessageManager aMessageManager = ST_Singleton<MessageManager>.GetInstance();
		if (aMessageManager != null) {
			aMessageManager.UpdateMessages();
		}
	}

	//! コンポーネントを有効にするのかを設定する
	public override void SetEnable(bool iEnable, bool iIsBlind) {
		base.SetEnable(iEnable, iIsBlind);

		MessageList.SetEnabled(iEnable ? mIsScroll : false);
	}

	//! 表記を更新する
	public override void UpdateStatus() {
		ST_UIManager.Parameters aUIParameters = ST_Singleton<ST_Core>.GetInstance().UIManagerParameters;		
		bool aIsDisableAds = ST_Singleton<Game>.GetInstance().IsDisableAds();
		// Top anchors sit at half the base height, lowered by the ad view height while ads show:
		// with a base height of 960 and an ad height of 100, Y = 480 - 100 = 380.
		float lAnchorTopY = aUIParameters.BasedResolution.y * 0.5f;
		lAnchorTopY -= aIsDisableAds ? 0 : aUIParameters.AdViewSize.y;
		foreach(Transform lAnchorTop in AnchorTops) {
			Vector3 lPosition = lAnchorTop.localPosition;
			lPosition.y = lAnchorTopY;
			lAnchorTop.localPosition = lPosition;
		}
		// Centre anchors shift down by half the ad height, for example -50 for an ad height of
		// 100, and sit at 0 once ads are disabled.
		float lAnchorCenterY = (aIsDisableAds ? 0 : aUIParameters.AdViewSize.y) * -0.5f;
		foreach(Transform lAnchorCenter in AnchorCenters) {
			Vector3 lPosition = lAnchorCenter.localPosition;
			lPosition.y = lAnchorCenterY;
			lAnchorCenter.localPosition = lPosition;
		}

		// Starts true and turns false at the first unselected item; with an empty list it stays
		// true, so CheckAll shows while OK stays disabled.
		bool lIsSelectedAll = true;
		// lIsSelectedNone stays true only while nothing is selected, so OK is enabled once at
		// least one item is picked.
		bool lIsSelectedNone = true;
		foreach(STEZ_ScrollListItem aItem in MessageList.GetItems()) {
			UI_Message lMessageUI = aItem.GetComponent<UI_Message>();
			lMessageUI.UpdateStatus();

			if (lMessageUI.IsSelected()) {
				lIsSelectedNone = false;
			}
			else {
				lIsSelectedAll = false;
			}
		}
		
		mIsSelectedAll = lIsSelectedAll;
		OK.SetEnable(!lIsSelectedNone);
		CheckAll.SetActive(mIsSelectedAll);
	}

	//! ボタンが押された時の挙動
	public override bool OnButtonPressed(STEZ_ButtonAction iButton) {
		ST_SceneManager aSceneManager = ST_Singleton<ST_SceneManager>.GetInstance();
		if (aSceneManager.IsChangeScene()) {
			return false;
		}
		if (IsTerminate()) {
			return false;
		}
		if (!IsEnable()) {
			return false;
		}
		// Only the first handled press in a frame acts, because LateUpdate is what clears this
		// flag.
		if (mIsPressedInFrame) {
			return false;
		}
		// No input is accepted while SubmitMessages is running.
		if (mIsSubmitting) {
			return false;
		}

		UI_Message aMessageUI = iButton as UI_Message;
		if (aMessageUI != null) {
			// A list item toggles its own selection, and UpdateStatus then recomputes the
			// all-selected and none-selected states.
			aMessageUI.SetSelected(!aMessageUI.IsSelected());
			UpdateStatus();

			mIsPressedInFrame = true;
			return true;
		}

		if (iButton.name == "All") {
			// Sets every item to the opposite of the current all-selected state, so a partial
			// selection becomes fully selected.
			SetSelectedAll(!mIsSelectedAll);
			UpdateStatus();

			mIsPressedInFrame = true;
			return true;
		}

		if (iButton.name == "OK") {
			// SubmitMessages returns at once if a submission is already running.
			StartCoroutine(SubmitMessages());
			mIsPressedInFrame = true;
			return true;
		}

		return base.OnButtonPressed(iButton);
	}

	//! 戻るボタンが押された時の挙動
	protected override void OnBack() {
		base.OnBack();

		mIsPressedInFrame = true;
	}

	protected override void BringIn(GameObject iResumeObject) {
		base.BringIn(iResumeObject);

		mIsSelectedAll = false;
		mIsPressedInFrame = false;

		ST_UIManager aUIManager = ST_Singleton<ST_UIManager>.GetInstance();
		MessageManager aMessageManager = ST_Singleton<MessageManager>.GetInstance();

		STEZ_ScrollList lMessageList = MessageList;
		// Existing items are cleared first; the loop then creates one UI_Message per message held
		// by MessageManager.
		lMessageList.ClearItems(true);

		foreach(Message aMessage in aMessageManager.GetMessages()) {
			UI_Message lMessageUI = aUIManager.Create<UI_Message>("UI_Message");
			lMessageList.AddItem(lMessageUI.GetComponent<STEZ_ScrollListItem>());
			lMessageUI.SetUp(aMessage);
		}

		UpdateStatus();
	}

    ///@cond
    // ==============================
    // MonoBehaviourMethod
    // ==============================
	protected override void Awake() {
		base.Awake();

		mIsSelectedAll = false;
		mIsScroll = true;
		mIsPressedInFrame = false;
		mIsSubmitting = false;
	}

	void LateUpdate() {
		mIsPressedInFrame = false;
	}
    ///@endcond

	private void SetSelectedAll(bool iIsSelected) {
		// Selection changes are ignored while a submission runs.
		if (mIsSubmitting) {
			return;
		}

		mIsSelectedAll = iIsSelected;
		foreach(STEZ_ScrollListItem aItem in MessageList.GetItems()) {
			UI_Message lMessageUI = aItem.GetComponent<UI_Message>();
			lMessageUI.SetSelected(mIsSelectedAll);
		}
	}

	private IEnumerator SubmitMessages() {
		if (mIsSubmitting) {
			yield break;
		}

		FacebookManager aFacebookManager = ST_Singleton<FacebookManager>.GetInstance();
		if (aFacebookManager == null) {
			yield break;
		}

		RequestManager aRequestManager = ST_Singleton<RequestManager>.GetInstance();
		if (aRequestManager == null) {
			yield break;
		}

		mIsSubmitting = true;
		
		// Groups the selected items by request kind; unselected items are skipped, and each kind
		// gets its list the first time it appears.
		var aMap = new Dictionary<RequestKind, List<UI_Message> >();
		foreach(STEZ_ScrollListItem aItem in MessageList.GetItems()) {
			UI_Message aMessageUI = aItem.GetComponent<UI_Message>();
			if (!aMessageUI.IsSelected()) {
				continue;
			}

			Message aMessage = aMessageUI.GetParameter<Message>();

			List<UI_Message> aList = null;
			if (aMap.ContainsKey(aMessage.Kind)) {
				aList = aMap[aMessage.Kind];
			}
			else {
				aList = new List<UI_Message>();
				aMap.Add(aMessage.Kind, aList);
			}

			aList.Add(aMessageUI);
		}

		if (aMap.ContainsKey(RequestKind.ENERGY_REQUEST)) {
			var aSendIDs = new List<string>();

			List<UI_Message> aList = aMap[RequestKind.ENERGY_REQUEST];
			int aUserCount = aList.Count;
			for(int aIndex=0; aIndex<aUserCount; aIndex++) {
				UI_Message aMessageUI = aList[aIndex];
				Message aMessage = aMessageUI.GetParameter<Message>();

				// Requests are deleted one at a time, and the coroutine yields a frame at a time
				// until each call is done before starting the next.
				FacebookAPIs.DeleteRequest aDeleteRequest = new FacebookAPIs.DeleteRequest(aMessage.RequestID);
				aFacebookManager.Request(aDeleteRequest);
				while(!aDeleteRequest.IsDone()) {
					yield return null;
				}
				if (!aDeleteRequest.IsError()) {
					aMessageUI.SetSubmitted(true);

					// A sender gets a present only if no ENERGY_PRESENT is already recorded for
					// them in RequestManager, so two requests from the same sender yield one
					// present; the IDs are collected for a single batched send.
					if (!aRequestManager.IsRequest(aMessage.From.GetID(), RequestKind.ENERGY_PRESENT)) {
						aRequestManager.AddRequest(aMessage.From.GetID(), RequestKind.ENERGY_PRESENT);
						aSendIDs.Add(aMessage.From.GetID());
					}
				}
			}

			// The send is skipped when every sender had already been answered or every deletion
			// failed.
			if (aSendIDs.Count > 0) {
				FacebookAPIs.SendRequest aSendRequest = Request.MakeSendRequest(RequestKind.ENERGY_PRESENT, aSendIDs.ToArray());
				aFacebookManager.Request(aSendRequest);
				while(!aSendRequest.IsDone()) {
					yield return null;
				}
			}

			// Game data is saved once the energy-request pass finishes, whether or not a send
			// happened.
			ST_Singleton<ST_GameData>.GetInstance().Save(new string[]{"RM"});
		}

		if (aMap.ContainsKey(RequestKind.ENERGY_PRESENT)) {
			EnergyManager aEnergyManager = ST_Singleton<EnergyManager>.GetInstance();

			List<UI_Message> aList = aMap[RequestKind.ENERGY_PRESENT];
			foreach(UI_Message aMessageUI in aList) {				
				Message aMessage = aMessageUI.GetParameter<Message>();
				
				FacebookAPIs.DeleteRequest aDeleteRequest = new FacebookAPIs.DeleteRequest(aMessage.RequestID);
				aFacebookManager.Request(aDeleteRequest);
				while(!aDeleteRequest.IsDone()) {
					yield return null;
				}
				if (!aDeleteRequest.IsError()) {
					// Each received present whose deletion succeeds adds one energy; a failed
					// deletion grants nothing and leaves the item unsubmitted.
					aEnergyManager.AddEnergy(1);
					aMessageUI.SetSubmitted(true);
				}
			}
		}

		// Cleared before SetSelectedAll, which returns early while this flag is set and would
		// otherwise leave the items selected.
		mIsSubmitting = false;

		SetSelectedAll(false);
		UpdateStatus();
	}
}
