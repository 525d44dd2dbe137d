/*
 * Saves a user's data string with a POST to "/user/save", optionally reporting the result to a
 * callback. The response body is not read beyond the status and message.
 */
using System;
using UnityEngine;

namespace ServerAPIs
{
	/**
	 * ユーザーデータ保存API.
	 */
	[System.Serializable]
	public class Save : ServerAPI
	{
		private int    mUserID;
		private string mData;

		/**
		 * コンストラクタ.
		 */
		public Save(int iUserID, string iData) : this(iUserID, iData, null) {}
		public Save(int iUserID, string iData, ST_Event<ServerAPI> iCallback)
			: base("ServerAPI.Save", Method.POST, iCallback)
		{
			this.mUserID = iUserID;
			this.mData = iData;
		}

		/**
		 * パスを取得する.
		 */
		protected override string GetPath()
		{
			return "/user/save";
		}

		/**
		 * パラメータを取得する.
		 */
		protected override string GetParameters()
		{
			// The data is URL-escaped by MakeParameters; null data is sent as an empty value.
			return MakeParameters("uid={0}&data={1}", this.mUserID, this.mData);
		}
	}
}
