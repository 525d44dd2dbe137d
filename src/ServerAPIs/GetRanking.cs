/*
 * Fetches a ranking with a GET to "/score/ranking" for a user, stage and level. A non-null
 * "content" list in the response becomes an array of HighScoreUser, one per entry, which GetUsers
 * returns. Until that happens the array stays null.
 */
using System;
using UnityEngine;

namespace ServerAPIs
{
	/**
	 * ランキング取得API.
	 */
	[System.Serializable]
	public class GetRanking : ServerAPI
	{
		private int mUserID;
		private int mStage;
		private int mLevel;
		private HighScoreUser[] mUsers;

		/**
		 * コンストラクタ.
		 */
		public GetRanking(int iUserID, int iStage, int iLevel) : base("ServerAPI.GetRanking", Method.GET)
		{
			this.mUserID = iUserID;
			this.mStage  = iStage;
			this.mLevel  = iLevel;

			this.mUsers = null;
		}

		/**
		 * ランキング情報を取得する.
		 */
		public HighScoreUser[] GetUsers()
		{
			return this.mUsers;
		}

		/**
		 * パスを取得する.
		 */
		protected override string GetPath()
		{
			return "/score/ranking";
		}

		/**
		 * パラメータを取得する.
		 */
		protected override string GetParameters()
		{
			return MakeParameters("uid={0}&stage_id={1}&level={2}",this.mUserID, this.mStage, this.mLevel);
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

				// An empty "content" list gives an empty array rather than null.
				this.mUsers = new HighScoreUser[aLength];

				for(int i=0; i<aLength; ++i)
				{
					// A user as ST_JSONMap
					ST_JSONMap aUser = aData.GetMap(i);

					HighScoreUser aHighScoreUser = new HighScoreUser();
					// A missing key falls back to 0 for numbers and null for the name, so one
					// incomplete entry does not stop the rest from being read; FacebookID is set
					// to null on every entry.
					aHighScoreUser.UserID = aUser.Is("id") ? aUser.GetInt("id") : 0;
					aHighScoreUser.FacebookID = null;
					aHighScoreUser.Name = aUser.Is("name") ? aUser.GetString("name") : null;
					aHighScoreUser.Rank = aUser.Is("rank") ? aUser.GetInt("rank") : 0;
					aHighScoreUser.Score = aUser.Is("score") ? aUser.GetInt("score") : 0;
					this.mUsers[i] = aHighScoreUser;
				}
			}
		}
	}
}
