/*
 * Registers or updates a platform account link by sending a POST to "/user/bind" with the
 * platform, platform ID and name. The user ID is added to the request only when it is nonzero. If
 * the response has a non-null "content", its value replaces the stored user ID, which GetUserID
 * returns afterwards.
 */
using System;
using UnityEngine;

namespace ServerAPIs
{
	/**
	 * ユーザー連携(登録・更新)API.
	 */
	[System.Serializable]
	public class Bind : ServerAPI
	{
		private string mPlatform;
		private string mID;
		private string mName;
		private int    mUserID;

		/**
		 * コンストラクタ.
		 */
		public Bind(string iPlatform, string iID, string iName) : this(iPlatform, iID, iName, 0) {}
		public Bind(string iPlatform, string iID, string iName, int iUserID)
			: base("ServerAPI.Bind", Method.POST)
		{
			this.mPlatform = iPlatform;
			this.mID       = iID;
			this.mName     = iName;
			this.mUserID   = iUserID;
		}

		/**
		 * ユーザーIDを取得する.
		 */
		public int GetUserID()
		{
			return this.mUserID;
		}

		/**
		 * パスを取得する.
		 */
		protected override string GetPath()
		{
			return "/user/bind";
		}

		/**
		 * パラメータを取得する.
		 */
		protected override string GetParameters()
		{
			string aParameters = MakeParameters("platform={0}&pid={1}&name={2}", this.mPlatform, this.mID, this.mName);
			{
				// With a user ID of 0 the request carries only platform, pid and name; otherwise
				// "&uid=…" is appended, giving for example "…&name=x&uid=42".
				if(this.mUserID != 0)
				{
					aParameters += MakeParameters("&uid={0}", this.mUserID);
				}
			}
			return aParameters;
		}

		/**
		 * レシーブデータから値を参照する.
		 */
		protected override void OnReceive(ST_JSONParameters iParameters)
		{
			// Without a non-null "content", GetUserID keeps returning the ID given to the
			// constructor.
			if(iParameters.Is("content") && iParameters.Get("content") != null)
			{
				// ユーザーIDが入る.
				this.mUserID = iParameters.GetInt("content");
			}
		}
	}
}
