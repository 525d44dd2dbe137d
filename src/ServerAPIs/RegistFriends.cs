/*
 * Registers or updates a user's friends with a POST to "/friend/regist", carrying the user ID, a
 * platform and the friend IDs joined by commas. The response body is not read beyond the status
 * and message.
 */
using System;
using UnityEngine;

namespace ServerAPIs
{
	/**
	 * フレンド登録(更新)API.
	 */
	[System.Serializable]
	public class RegistFriends : ServerAPI
	{
		private int      mUserID;
		private string   mPlatform;
		private string[] mFriendIDs;

		/**
		 * コンストラクタ.
		 */
		public RegistFriends(int iUserID, string iPlatform, string[] iFriendIDs)
			: base("ServerAPI.RegistFriends", Method.POST)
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
			return "/friend/regist";
		}

		/**
		 * パラメータを取得する.
		 */
		protected override string GetParameters()
		{
			// The joined IDs are escaped as one value; a null array makes string.Join throw.
			return MakeParameters("uid={0}&platform={1}&friends={2}",
				this.mUserID,
				this.mPlatform,
				string.Join(",", this.mFriendIDs));
		}
	}
}
