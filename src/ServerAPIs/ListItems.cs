/*
 * Fetches a user's items with a GET to "/item/list". Each entry of a non-null "content" list
 * becomes an Item with its "id" and a localized name built from the "English", "Japanese" and
 * "Korean" keys of its "name" map. GetItems returns the array, which stays null until such a
 * response arrives.
 */
using System;
using UnityEngine;

namespace ServerAPIs
{
	/**
	 * アイテムリスト取得API.
	 */
	[System.Serializable]
	public class ListItems : ServerAPI
	{
		/**
		 * アイテム.
		 */
		public struct Item
		{
			public int             ID;   //!< ID.
			public ST_LocalizeString Name; //!< 名前.
		}

		private int     mUserID;
		private Item[] mItems;

		/**
		 * コンストラクタ.
		 */
		public ListItems(int iUserID) : base("ServerAPI.ListItems", Method.GET)
		{
			this.mUserID = iUserID;
			this.mItems  = null;
		}

		/**
		 * アイテムを取得する.
		 */
		public Item[] GetItems()
		{
			return this.mItems;
		}

		/**
		 * パスを取得する.
		 */
		protected override string GetPath()
		{
			return "/item/list";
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

				this.mItems = new Item[aLength];

				for(int i=0; i<aLength; ++i)
				{
					// An item as ST_JSONMap
					ST_JSONMap aItem = aData.GetMap(i);

					this.mItems[i].ID = aItem.Is("id") ? aItem.GetInt("id") : 0;

					// The name is built only when the entry has a "name" key; otherwise Name keeps
					// the element's default value.
					if(aItem.Is("name"))
					{
						ST_JSONMap aName = aItem.GetMap("name");

						this.mItems[i].Name = new ST_LocalizeString();
						// Each language missing from the map is left null, so a partly translated
						// name still loads.
						this.mItems[i].Name.English  = aName.Is("English")  ? aName.GetString("English")  : null;
						this.mItems[i].Name.Japanese = aName.Is("Japanese") ? aName.GetString("Japanese") : null;
						this.mItems[i].Name.Korean   = aName.Is("Korean")   ? aName.GetString("Korean")   : null;
					}
				}
			}
		}
	}
}
