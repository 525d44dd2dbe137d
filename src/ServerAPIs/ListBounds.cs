/*
 * Lists the platform accounts linked to a user with a GET to "/user/bound". Each entry of a
 * non-null "content" list becomes a Bound holding its "platform" and "pid" strings, and GetBounds
 * returns that array. It stays null until such a response arrives.
 */
using System;
using UnityEngine;

namespace ServerAPIs
{
	/**
	 * ユーザー連携リスト取得API.
	 */
	[System.Serializable]
	public class ListBounds : ServerAPI
	{
		/**
		 * 連携.
		 */
		public struct Bound
		{
			public string Platform; //!< プラットフォーム.
			public string UserID; //!< ユーザーID.
		}

		private int      mUserID;
		private Bound[] mBounds;

		/**
		 * コンストラクタ.
		 */
		public ListBounds(int iUserID) : base("ServerAPI.ListBounds", Method.GET)
		{
			this.mUserID = iUserID;
			this.mBounds = null;
		}

		/**
		 * 連携情報を取得する.
		 */
		public Bound[] GetBounds()
		{
			return this.mBounds;
		}

		/**
		 * パスを取得する.
		 */
		protected override string GetPath()
		{
			return "/user/bound";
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
				// Data as ST_JSONList
				ST_JSONList aData = iParameters.GetList("content");

				int aLength = aData.GetCount();

				this.mBounds = new Bound[aLength];

				for(int i=0; i<aLength; ++i)
				{
					// A bound as ST_JSONMap
					ST_JSONMap aBound = aData.GetMap(i);

					this.mBounds[i].Platform = aBound.Is("platform") ? aBound.GetString("platform") : null;
					// The "pid" value is read as a string into UserID, with null when it is
					// missing.
					this.mBounds[i].UserID   = aBound.Is("pid")      ? aBound.GetString("pid")      : null;
				}
			}
		}
	}
}
