/*
 * Keeps the Facebook requests that are shown as messages, holding only the energy request and
 * energy present kinds. UpdateMessages clears the list and, when the user is logged in, sends an
 * asynchronous GetRequests call. mIsRunning blocks further updates until OnGetRequests has filled
 * the list and asked every menu to refresh its status, which updates counts such as the universe
 * menu badge. Initialize creates the list, so it must run before the count or the list is read.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Message
{
	public RequestKind Kind;
	public FacebookUser From;
	public string RequestID;
}

public class MessageManager : ST_Singleton<MessageManager>
{
	List<Message> mMessages;
	bool mIsRunning;
	/*==============================================================
	==============================================================*/
	public bool IsRunning()
	{
		return mIsRunning;
	}
	// 件数を取得する
	public int GetMessageCount()
	{
		return mMessages.Count;
	}
	// メッセージリストを取得する
	public List<Message> GetMessages()
	{
		return mMessages;
	}
	/*==============================================================
	==============================================================*/
	// メッセージを更新する
	public void UpdateMessages()
	{
		if (IsRunning())
		{
			return;
		}
		// The list is cleared before the login checks, so with no Facebook manager or no login it
		// stays empty instead of keeping old entries.
		mMessages.Clear();
		var facebookManager = ST_Singleton<FacebookManager>.GetInstance();
		if (facebookManager == null)
		{
			return;
		}
		if (!FB.IsLoggedIn)
		{
			return;
		}
		facebookManager.Request(new FacebookAPIs.GetRequests<Request>(new ST_Event<FacebookAPI>(OnGetRequests)));
		mIsRunning = true;
		return;
	}
	/*==============================================================
	==============================================================*/
	protected override void Initialize()
	{
		mMessages = new List<Message>();
		mIsRunning = false;
		return;
	}
	void OnGetRequests(FacebookAPI iAPI)
	{
		var getRequests = iAPI as FacebookAPIs.GetRequests<Request>;
		if (getRequests == null)
		{
			return;
		}
		foreach (var request in getRequests.GetFacebookRequests())
		{
			var kind = request.GetKind();
			switch (kind)
			{
			case RequestKind.ENERGY_REQUEST:
			case RequestKind.ENERGY_PRESENT:
				break;
			default:
				continue;
			}
			var message = new Message();
			message.Kind = kind;
			message.From = request.GetFrom();
			message.RequestID = request.GetID();
			mMessages.Add(message);
		}
		// The latch opens only after the list is filled, so the status refresh below sees the
		// complete count.
		mIsRunning = false;
		var uiManager = ST_Singleton<ST_UIManager>.GetInstance();
		if (uiManager != null)
		{
			uiManager.UpdateStatusAll();
		}
		return;
	}
}
