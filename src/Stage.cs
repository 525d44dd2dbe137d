/*
 * Holds a stage's serialized definition and its levels, plus the player's progress for each level:
 * unlock flags, clear, reward and score. Stages.Initialize links each Level back to its owning
 * Stage and gives it a one-based number, and Level uses these to find its neighbours in the
 * stage's Levels array. Stars are computed from the stored score against the mission's score
 * thresholds, and a stage counts as clear or perfect only when all its levels do. Stage navigation
 * uses the stage's index in the shared Stages list, and unlock queries also pass while the debug
 * unlock-all flag is set.
 */
using UnityEngine;

using System;

[Serializable]
public class Stage : ST_IIdentifiable<int>
{
	[Serializable]
	public class Level
	{
		public const int REWARD_COUNT = 3;

		public bool IsMeteorStream;

		public int ColorCount;

		public ItemID RewardID;

		public int[] MeteorCounts;

		public int HardCount;

		public float VirusSeconds;

		public int UFOCount;

		public Wave Wave;

		public Mission Mission;

		public Vector3 Axis;

		public Rotation[] Rotations;

		public Volcano[] Volcanos;

		/// <summary>
		/// Excluded from serialization because it points back to the owning Stage; it must be set
		/// with SetStage before GetPrevious or GetNext, which read mStage.Levels.
		/// </summary>
		[NonSerialized]
		private Stage mStage;

		/// <summary>
		/// One-based position in the owning stage's Levels, so GetPrevious and GetNext subtract 1
		/// to get an array index.
		/// </summary>
		private int mLevel;

		private bool mIsUnlockRequest;

		private bool mIsUnlocked;

		private bool mIsClear;

		private bool mIsReward;

		private int mScore;

		public void SetStage(Stage iStage)
		{
			mStage = iStage;
		}

		public Stage GetStage()
		{
			return mStage;
		}

		public void SetLevel(int iLevel)
		{
			mLevel = iLevel;
		}

		public int GetLevel()
		{
			return mLevel;
		}

		public void SetUnlockRequest(bool iIs)
		{
			mIsUnlockRequest = iIs;
		}

		public bool IsUnlockRequest()
		{
			return mIsUnlockRequest;
		}

		public void SetUnlocked(bool iIs)
		{
			mIsUnlocked = iIs;
		}

		public bool IsUnlocked()
		{
			// Returns true whenever debug unlock-all is on, whatever the stored flag is;
			// Stages.Save turns that flag off while writing so the real value is saved.
			return mIsUnlocked || ST_Singleton<ST_DebugManager>.GetInstance().IsUnlockAll();
		}

		public void SetClear(bool iIs)
		{
			mIsClear = iIs;
		}

		public bool IsClear()
		{
			return mIsClear;
		}

		public void SetReward(bool iIs)
		{
			mIsReward = iIs;
		}

		public bool IsReward()
		{
			return mIsReward;
		}

		public void SetScore(int iScore)
		{
			mScore = iScore;
		}

		public int GetScore()
		{
			return mScore;
		}

		public int GetStar()
		{
			// An uncleared level always has 0 stars, and a cleared level has at least 1 even if
			// its score misses the first threshold: a cleared score below Scores[0] gives
			// GetStar(score) 0, raised to 1 by Mathf.Max.
			return (!IsClear()) ? 0 : Mathf.Max(GetStar(mScore), (!IsClear()) ? 0 : 1);
		}

		/// <summary>
		/// Counts thresholds met in order and stops at the first one missed, so Mission.Scores must
		/// be ascending and hold at least STAR_MAX entries; with thresholds 100, 200, 300 a score
		/// of 250 gives 2.
		/// </summary>
		public int GetStar(int iScore)
		{
			int result = 0;
			for (int i = 0; i < Game.STAR_MAX; i++)
			{
				if (iScore < Mission.Scores[i])
				{
					break;
				}
				result++;
			}
			return result;
		}

		/// <summary>
		/// Stores the lowest score that earns iCount stars, i.e. the threshold of the iCount-th
		/// star, capped at STAR_MAX; iCount 0 or less stores 0, and iCount 2 stores Scores[1].
		/// </summary>
		public void SetStar(int iCount)
		{
			int score = 0;
			for (int i = 0; i < Game.STAR_MAX && i < iCount; i++)
			{
				score = Mission.Scores[i];
			}
			SetScore(score);
		}

		/// <summary>
		/// index is this level's zero-based slot, so level 1 (index 0) has no previous level, and
		/// level 3 returns levels[1].
		/// </summary>
		public Level GetPrevious()
		{
			Level[] levels = mStage.Levels;
			int index = mLevel - 1;
			return (index <= 0) ? null : levels[index - 1];
		}

		/// <summary>
		/// The last level of the stage returns null, otherwise the level at the next array slot is
		/// returned.
		/// </summary>
		public Level GetNext()
		{
			Level[] levels = mStage.Levels;
			int index = mLevel - 1;
			return (index >= levels.Length - 1) ? null : levels[index + 1];
		}
	}

	public int ID;

	public Level[] Levels;

	/// <summary>
	/// Position in the Stages list, set by Stages.Initialize, and used by GetPrevious and GetNext
	/// to step through that list.
	/// </summary>
	private int mIndex;

	private bool mIsUnlockRequest;

	private bool mIsUnlocked;

	/// <summary>
	/// The level currently selected in this stage, restored by Stages Load and written back by
	/// Save.
	/// </summary>
	private Level mCurrent;

	public int GetID()
	{
		return ID;
	}

	public void SetIndex(int iIndex)
	{
		mIndex = iIndex;
	}

	public int GetIndex()
	{
		return mIndex;
	}

	public void SetUnlockRequest(bool iIs)
	{
		mIsUnlockRequest = iIs;
	}

	public bool IsUnlockRequest()
	{
		return mIsUnlockRequest;
	}

	public void SetUnlocked(bool iIs)
	{
		mIsUnlocked = iIs;
	}

	public bool IsUnlocked()
	{
		return mIsUnlocked || ST_Singleton<ST_DebugManager>.GetInstance().IsUnlockAll();
	}

	public void SetCurrent(Level iLevel)
	{
		mCurrent = iLevel;
	}

	public Level GetCurrent()
	{
		return mCurrent;
	}

	/// <summary>
	/// Takes a one-based level number; 0 or any number past Levels.Length returns null instead of
	/// throwing.
	/// </summary>
	public Level GetLevel(int iLevel)
	{
		int index = iLevel - 1;
		if (0 <= index && index < Levels.Length)
		{
			return Levels[index];
		}
		return null;
	}

	public Stage GetPrevious()
	{
		Stage[] stages = ST_Singleton<Stages>.GetInstance().GetStages();
		return (mIndex <= 0) ? null : stages[mIndex - 1];
	}

	public Stage GetNext()
	{
		Stage[] stages = ST_Singleton<Stages>.GetInstance().GetStages();
		return (mIndex >= stages.Length - 1) ? null : stages[mIndex + 1];
	}

	/// <summary>
	/// An empty Levels array counts as clear.
	/// </summary>
	public bool IsClear()
	{
		bool result = true;
		foreach (Level level in Levels)
		{
			if (!level.IsClear())
			{
				result = false;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Requires the full STAR_MAX stars on every level; any uncleared level has 0 stars, so such a
	/// stage is never perfect unless Levels is empty.
	/// </summary>
	public bool IsPerfect()
	{
		bool result = true;
		foreach (Level level in Levels)
		{
			if (level.GetStar() < Game.STAR_MAX)
			{
				result = false;
				break;
			}
		}
		return result;
	}
}
