/*
 * Keeps the stage list as a singleton, links each stage and level to its position, and saves each
 * stage's and each level's progress through game data under KEY. Initialize must run before Load,
 * because Load relies on the level numbers and ID map that Initialize sets up. When Load finishes,
 * a current stage and level are set and unlocked, and the clear and star totals have been
 * recomputed; code that changes progress later refreshes those totals with UpdateClearAndStarCount
 * or GetClearAndStarCount.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class Stages : ST_XMLSingleton<Stages>, ST_ISaveLoad
{
	[Serializable]
	private class StageDictionary : ST_IdentifiableMap<int, Stage>
	{
		public StageDictionary(Stage[] iList, int iInvalidID)
			: base(iList, iInvalidID)
		{
		}
	}

	private const string NAME_FORMAT = "Stage_Name_{0:000}";

	private const string DESCRIPTION_FORMAT = "Stage_Description_{0:000}";

	private const string KEY = "STG";

	private const string KEY_CURRENT = "Current";

	private const string KEY_LEVEL = "Level";

	private const string FORMAT_STAGE_PREFIX = "Stage_{0:000}";

	private const string KEY_UNLOCK_REQUEST = "UnlockRequest";

	private const string KEY_UNLOCKED = "Unlocked";

	/// <summary>
	/// The level section is nested in the stage section: stage 7, level 2 becomes
	/// "Stage_007_Level_002".
	/// </summary>
	private const string FORMAT_LEVEL_PREFIX = "{0}_Level_{1:000}";

	private const string KEY_CLEAR = "Clear";

	private const string KEY_REWARD = "Reward";

	private const string KEY_SCORE = "Score";

	public Stage[] List;

	private StageDictionary mStageMap;

	private Stage mCurrent;

	private Stage mLast;

	private int mClearCount;

	private int mStarCount;

	void ST_ISaveLoad.Load(ST_GameData iGameData)
	{
		foreach (Stage stage in GetStages())
		{
			string stageSection = string.Format(FORMAT_STAGE_PREFIX, stage.ID);
			stage.SetUnlockRequest(iGameData.GetBool(stageSection, KEY_UNLOCK_REQUEST, false));
			stage.SetUnlocked(iGameData.GetBool(stageSection, KEY_UNLOCKED, false));
			foreach (Stage.Level level in stage.Levels)
			{
				string levelSection = string.Format(FORMAT_LEVEL_PREFIX, stageSection, level.GetLevel());
				level.SetUnlockRequest(iGameData.GetBool(levelSection, KEY_UNLOCK_REQUEST, false));
				level.SetUnlocked(iGameData.GetBool(levelSection, KEY_UNLOCKED, false));
				level.SetClear(iGameData.GetBool(levelSection, KEY_CLEAR, false));
				level.SetReward(iGameData.GetBool(levelSection, KEY_REWARD, false));
				level.SetScore(iGameData.GetInt(levelSection, KEY_SCORE, 0));
			}
		}
		// With no saved keys this picks stage ID 1, level 1; an unknown stage ID falls back to the
		// first listed stage, and an unknown level number to that stage's first level.
		mCurrent = GetStage(iGameData.GetInt(KEY_CURRENT, 1));
		if (mCurrent != null)
		{
			mCurrent.SetCurrent(mCurrent.GetLevel(iGameData.GetInt(KEY_LEVEL, 1)));
		}
		if (mCurrent == null)
		{
			mCurrent = List[0];
		}
		if (mCurrent.GetCurrent() == null)
		{
			mCurrent.SetCurrent(mCurrent.Levels[0]);
		}
		// The current stage and level are forced unlocked even if the save did not mark them so.
		if (!mCurrent.IsUnlocked())
		{
			mCurrent.SetUnlocked(true);
		}
		if (!mCurrent.GetCurrent().IsUnlocked())
		{
			mCurrent.GetCurrent().SetUnlocked(true);
		}
		UpdateClearAndStarCount();
	}

	void ST_ISaveLoad.Save(ST_GameData iGameData)
	{
		// Unlock-all is turned off during saving so IsUnlocked reports the stored flags and not
		// the debug override, then restored afterwards.
		ST_DebugManager debugManager = ST_Singleton<ST_DebugManager>.GetInstance();
		bool isUnlockAll = debugManager.IsUnlockAll();
		debugManager.SetUnlockAll(false);
		foreach (Stage stage in GetStages())
		{
			string stageSection = string.Format(FORMAT_STAGE_PREFIX, stage.ID);
			iGameData.SetBool(stageSection, KEY_UNLOCK_REQUEST, stage.IsUnlockRequest());
			iGameData.SetBool(stageSection, KEY_UNLOCKED, stage.IsUnlocked());
			foreach (Stage.Level level in stage.Levels)
			{
				string levelSection = string.Format(FORMAT_LEVEL_PREFIX, stageSection, level.GetLevel());
				iGameData.SetBool(levelSection, KEY_UNLOCK_REQUEST, level.IsUnlockRequest());
				iGameData.SetBool(levelSection, KEY_UNLOCKED, level.IsUnlocked());
				iGameData.SetBool(levelSection, KEY_CLEAR, level.IsClear());
				iGameData.SetBool(levelSection, KEY_REWARD, level.IsReward());
				iGameData.SetInt(levelSection, KEY_SCORE, level.GetScore());
			}
		}
		// Needs a current stage with a current level, which Load guarantees.
		iGameData.SetInt(KEY_CURRENT, mCurrent.ID);
		iGameData.SetInt(KEY_LEVEL, mCurrent.GetCurrent().GetLevel());
		debugManager.SetUnlockAll(isUnlockAll);
	}

	void ST_ISaveLoad.ResetBegin(ST_GameData iGameData)
	{
	}

	void ST_ISaveLoad.ResetEnd(ST_GameData iGameData)
	{
	}

	public Stage[] GetStages()
	{
		return List;
	}

	public Stage GetStage(int iID)
	{
		// An ID missing from the map returns null.
		return (!mStageMap.ContainsKey(iID)) ? null : mStageMap[iID];
	}

	public void SetCurrent(Stage iStage)
	{
		mCurrent = iStage;
	}

	public Stage GetCurrent()
	{
		return mCurrent;
	}

	public Stage GetLast()
	{
		return mLast;
	}

	public int GetClearCount()
	{
		return mClearCount;
	}

	public int GetStarCount()
	{
		return mStarCount;
	}

	/// <summary>
	/// Returns the last unlocked level in list order across all stages, or null if none is
	/// unlocked; with debug unlock-all this is the final level of the final stage.
	/// </summary>
	public Stage.Level GetLastUnlockedLevel()
	{
		Stage.Level result = null;
		foreach (Stage stage in GetStages())
		{
			foreach (Stage.Level level in stage.Levels)
			{
				if (level.IsUnlocked())
				{
					result = level;
				}
			}
		}
		return result;
	}

	public void GetClearAndStarCount(out int oClearCount, out int oStarCount)
	{
		UpdateClearAndStarCount();
		oClearCount = GetClearCount();
		oStarCount = GetStarCount();
	}

	public void UpdateClearAndStarCount()
	{
		// mLast becomes the first uncleared stage in list order, or the final stage when all are
		// cleared; stars are summed over all levels, with uncleared levels adding 0.
		mLast = null;
		mClearCount = 0;
		mStarCount = 0;
		Stage[] stages = ST_Singleton<Stages>.GetInstance().GetStages();
		foreach (Stage stage in stages)
		{
			if (stage.IsClear())
			{
				mClearCount++;
			}
			else if (mLast == null)
			{
				mLast = stage;
			}
			foreach (Stage.Level level in stage.Levels)
			{
				mStarCount += level.GetStar();
			}
		}
		if (mLast == null)
		{
			mLast = stages[stages.Length - 1];
		}
	}

	/// <summary>
	/// The ID is padded to three digits in the string key, so ID 5 looks up "Stage_Name_005".
	/// </summary>
	public static string GetName(int iID)
	{
		return ST_Singleton<ST_GameStrings>.GetInstance().GetString(string.Format(NAME_FORMAT, iID));
	}

	public static string GetDescription(int iID)
	{
		return ST_Singleton<ST_GameStrings>.GetInstance().GetString(string.Format(DESCRIPTION_FORMAT, iID));
	}

	protected override void Initialize()
	{
		// 0 is passed to the map as the invalid ID.
		mStageMap = new StageDictionary(List, 0);
		mCurrent = null;
		mLast = null;
		mClearCount = 0;
		mStarCount = 0;
		for (int i = 0; i < List.Length; i++)
		{
			Stage stage = List[i];
			stage.SetIndex(i);
			for (int j = 0; j < stage.Levels.Length; j++)
			{
				Stage.Level level = stage.Levels[j];
				level.SetStage(stage);
				// Level numbers start at 1 to match GetLevel and the save keys, and each mission
				// is set up here once.
				level.SetLevel(j + 1);
				level.Mission.SetUp();
			}
		}
		// Registers this object under KEY so game data calls Load and Save on it.
		ST_Singleton<ST_GameData>.GetInstance().Register(KEY, this);
	}
}
