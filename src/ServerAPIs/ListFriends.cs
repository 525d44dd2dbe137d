/*
 * Fetches a user's friend list with a GET to "/friend/list". Each entry of a non-null "content"
 * list becomes a Friend with its "id" and "name". GetFriends returns that array, which stays null
 * until such a response arrives.
 */
using System;
using UnityEngine;

namespace ServerAPIs
{
	/**
	 * フレンド一覧取得API.
	 */
	[System.Serializable]
	public class ListFriends : ServerAPI
	{
		/**
		 * フレンド.
		 */
		public struct Friend
		{
			public int    UserID; //!< ユーザーID.
			public string Name;   //!< 名前.
		}

		private int     mUserID;
		private Friend[] mFriends;

		/**
		 * コンストラクタ.
		 */
		public ListFriends(int iUserID)
			: base("ServerAPI.ListFriends", Method.GET)
		{
			this.mUserID  = iUserID;
			this.mFriends = null;
		}

		/**
		 * フレンド情報を取得する.
		 */
		public Friend[] GetFriends()
		{
			return this.mFriends;
		}

		/**
		 * パスを取得する.
		 */
		protected override string GetPath()
		{
			return "/friend/list";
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

				// Friend is a struct, so the new array already holds default elements that the
				// loop fills in place.
				this.mFriends = new Friend[aLength];

				for(int i=0; i<aLength; ++i)
				{
					// A friend as ST_JSONMap
					ST_JSONMap aFriend = aData.GetMap(i);

					// A missing "id" gives 0 and a missing "name" gives null.
					this.mFriends[i].UserID = aFriend.Is("id")   ? aFriend.GetInt   ("id")   : 0;
					this.mFriends[i].Name   = aFriend.Is("name") ? aFriend.GetString("name") : null;
				}
			}
		}
	}
}
