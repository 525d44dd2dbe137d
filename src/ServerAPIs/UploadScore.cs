/*
 * Uploads a score with a POST to "/score/upload", carrying the user ID, stage, level and score,
 * and optionally reports the result to a callback. The response body is not read beyond the status
 * and message.
 */
using System;
using UnityEngine;

namespace ServerAPIs
{
	/**
	 * スコア送信API.
	 */
	[System.Serializable]
	public class UploadScore : ServerAPI
	{
		private int mUserID;
		private int mStage;
		private int mLevel;
		private int mScore;

		/**
		 * コンストラクタ.
		 */
		public UploadScore(int iUserID, int iStage, int iLevel, int iScore) : this(iUserID, iStage, iLevel, iScore, null) {}
		public UploadScore(int iUserID, int iStage, int iLevel, int iScore, ST_Event<ServerAPI> iCallback)
			: base("ServerAPI.UploadScore", Method.POST, iCallback)
		{
			this.mUserID = iUserID;
			this.mStage  = iStage;
			this.mLevel  = iLevel;
			this.mScore  = iScore;
		}

		/**
		 * パスを取得する.
		 */
		protected override string GetPath()
		{
			return "/score/upload";
		}

		/**
		 * パラメータを取得する.
		 */
		protected override string GetParameters()
		{
			// For example, user 7, stage 2, level 1 and score 500 give
			// "uid=7&stage_id=2&level=1&score=500".
			return MakeParameters("uid={0}&stage_id={1}&level={2}&score={3}",this.mUserID, this.mStage, this.mLevel, this.mScore);
		}
	}
}
