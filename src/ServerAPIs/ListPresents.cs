/*
 * Fetches a user's presents with a GET to "/item/present". Each entry of a non-null "content" list
 * becomes a Present with its "id", "amount" and a localized message from the "English", "Japanese"
 * and "Korean" keys of its "message" map. GetPresents returns the array, which stays null until
 * such a response arrives.
 */
using System;
using UnityEngine;

namespace ServerAPIs
{
	/**
	 * プレゼントリスト取得API.
	 */
	[System.Serializable]
	public class ListPresents : ServerAPI
	{
		/**
		 * プレゼント.
		 */
		public struct Present
		{
			public int             ID;      //!< ID.
			public int             Amount;  //!< 連携数.
			public ST_LocalizeString Message; //!< メッセージ.
		}

		private int      mUserID;
		private Present[] mPresents;

		/**
		 * コンストラクタ.
		 */
		public ListPresents(int iUserID) : base("ServerAPI.ListPresents", Method.GET)
		{
			this.mUserID   = iUserID;
			this.mPresents = null;
		}

		/**
		 * プレゼントを取得する.
		 */
		public Present[] GetPresents()
		{
			return this.mPresents;
		}

		/**
		 * パスを取得する.
		 */
		protected override string GetPath()
		{
			return "/item/present";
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

				// Present is a struct, so each element is filled in place in the loop below.
				this.mPresents = new Present[aLength];

				for(int i=0; i<aLength; ++i)
				{
					// A present as ST_JSONMap
					ST_JSONMap aPresent = aData.GetMap(i);

					this.mPresents[i].ID     = aPresent.Is("id")     ? aPresent.GetInt("id")     : 0;
					// A missing "id" or "amount" is read as 0.
					this.mPresents[i].Amount = aPresent.Is("amount") ? aPresent.GetInt("amount") : 0;

					// The message is built only when the entry has a "message" key; otherwise it
					// keeps the element's default value.
					if(aPresent.Is("message"))
					{
						ST_JSONMap aMessage = aPresent.GetMap("message");

						this.mPresents[i].Message = new ST_LocalizeString();
						// A language missing from the message map is left null.
						this.mPresents[i].Message.English  = aMessage.Is("English")  ? aMessage.GetString("English")  : null;
						this.mPresents[i].Message.Japanese = aMessage.Is("Japanese") ? aMessage.GetString("Japanese") : null;
						this.mPresents[i].Message.Korean   = aMessage.Is("Korean")   ? aMessage.GetString("Korean")   : null;
					}
				}
			}
		}
	}
}
