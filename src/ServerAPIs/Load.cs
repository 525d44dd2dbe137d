/*
 * Loads a user's saved data with a GET to "/user/load", optionally reporting the result to a
 * callback. From a non-null "content" map it takes the "data" string and the "invited" count.
 * GetData and GetInvited return these values afterwards.
 */
using System;
using UnityEngine;

namespace ServerAPIs
{
	/**
	 * ユーザーデータ読込API.
	 */
	[System.Serializable]
	public class Load : ServerAPI
	{
		private int    mUserID;
		private string mData;
		private int    mInvited;

		/**
		 * コンストラクタ.
		 */
		public Load(int iUserID) : this(iUserID, null) {}
		public Load(int iUserID, ST_Event<ServerAPI> iCallback)
			: base("ServerAPI.Load", Method.GET, iCallback)
		{
			this.mUserID = iUserID;
		}

		/**
		 * ユーザーデータを取得する.
		 */
		public string GetData()
		{
			return this.mData;
		}

		/**
		 * 招待数を取得する.
		 */
		public int GetInvited()
		{
			return this.mInvited;
		}

		/**
		 * パスを取得する.
		 */
		protected override string GetPath()
		{
			return "/user/load";
		}

		/**
		 * パラメータを取得する.
		 */
		protected override string GetParameters()
		{
			return MakeParameters("uid={0}", this.mUserID);
		}

		/**
		 * レシーブデータから値を参照する.
		 */
		protected override void OnReceive(ST_JSONParameters iParameters)
		{
			if(iParameters.Is("content") && iParameters.Get("content") != null)
			{
				// Data as ST_JSONMap
				ST_JSONMap aData = iParameters.GetMap("content");

				// A missing "data" is stored as null and a missing "invited" as 0.
				this.mData    = aData.Is("data")    ? aData.GetString("data") : null;
				this.mInvited = aData.Is("invited") ? aData.GetInt   ("invited") : 0;
			}
		}
	}
}
