/*
 * Sends friend invitations with a POST to "/friend/invite", carrying the user ID, a platform and
 * friend IDs joined by commas. The response body is not read beyond the status and message.
 */
using System;
using UnityEngine;

namespace ServerAPIs
{
	/**
	 * フレンド招待API.
	 */
	[System.Serializable]
	public class InviteFriends : ServerAPI
	{
		private int      mUserID;
		private string   mPlatform;
		private string[] mFriendIDs;

		/**
		 * コンストラクタ.
		 */
		public InviteFriends(int iUserID, string iPlatform, string[] iFriendIDs)
			: base("ServerAPI.InviteFriends", Method.POST)
		{
			this.mUserID    = iUserID;
			this.mPlatform  = iPlatform;
			this.mFriendIDs = iFriendIDs;
		}

		/**
		 * パスを取得する.
		 */
		protected override string GetPath()
		{
			return "/friend/invite";
		}

		/**
		 * パラメータを取得する.
		 */
		protected override string GetParameters()
		{
			// The IDs are joined first and the whole string is then escaped as one value; a null
			// ID array makes string.Join throw.
			return MakeParameters("uid={0}&platform={1}&friends={2}",
				this.mUserID,
				this.mPlatform,
				string.Join(",", this.mFriendIDs));
		}
	}
}
