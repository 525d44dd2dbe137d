using UnityEngine;

using System;
using System.Collections.Generic;

/// <summary>
/// Holds all stage definitions from XML and saves and loads their progress under the "STG" key.
/// </summary>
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
		Stage[] stages = GetStages();
		foreach (Stage stage in stages)
		{
			string text = string.Format("Stage_{0:000}", stage.ID);
			stage.SetUnlockRequest(iGameData.GetBool(text, "UnlockRequest", false));
			stage.SetUnlocked(iGameData.GetBool(text, "Unlocked", false));
			Stage.Level[] levels = stage.Levels;
			foreach (Stage.Level level in levels)
			{
				// Sections are keyed by stage ID and 1-based level number, so changing IDs or
				// reordering levels moves saved progress to other levels.
				string iSection = string.Format("{0}_Level_{1:000}", text, level.GetLevel());
				level.SetUnlockRequest(iGameData.GetBool(iSection, "UnlockRequest", false));
				level.SetUnlocked(iGameData.GetBool(iSection, "Unlocked", false));
				level.SetClear(iGameData.GetBool(iSection, "Clear", false));
				level.SetReward(iGameData.GetBool(iSection, "Reward", false));
				level.SetScore(iGameData.GetInt(iSection, "Score", 0));
			}
		}
		// Falls back to the first stage and its first level when the saved stage or level is
		// missing, and forces both unlocked so play can resume. An empty List or a stage with no
		// levels throws here.
		mCurrent = GetStage(iGameData.GetInt("Current", 1));
		if (mCurrent != null)
		{
			mCurrent.SetCurrent(mCurrent.GetLevel(iGameData.GetInt("Level", 1)));
		}
		if (mCurrent == null)
		{
			mCurrent = List[0];
		}
		if (mCurrent.GetCurrent() == null)
		{
			mCurrent.SetCurrent(mCurrent.Levels[0]);
		}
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
		ST_DebugManager instance = ST_Singleton<ST_DebugManager>.GetInstance();
		bool isUnlockAll = instance.IsUnlockAll();
		// Unlock-all is turned off during saving so debug unlocking is not written as real
		// progress, then restored.
		instance.SetUnlockAll(false);
		Stage[] stages = GetStages();
		foreach (Stage stage in stages)
		{
			string iSection = string.Format("Stage_{0:000}", stage.ID);
			iGameData.SetBool(iSection, "UnlockRequest", stage.IsUnlockRequest());
			iGameData.SetBool(iSection, "Unlocked", stage.IsUnlocked());
			Stage.Level[] levels = stage.Levels;
			foreach (Stage.Level level in levels)
			{
				string iSection2 = string.Format("{0}_Level_{1:000}", iSection, level.GetLevel());
				iGameData.SetBool(iSection2, "UnlockRequest", level.IsUnlockRequest());
				iGameData.SetBool(iSection2, "Unlocked", level.IsUnlocked());
				iGameData.SetBool(iSection2, "Clear", level.IsClear());
				iGameData.SetBool(iSection2, "Reward", level.IsReward());
				iGameData.SetInt(iSection2, "Score", level.GetScore());
			}
		}
		iGameData.SetInt("Current", mCurrent.ID);
		iGameData.SetInt("Level", mCurrent.GetCurrent().GetLevel());
		instance.SetUnlockAll(isUnlockAll);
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
	/// Returns the last unlocked level in stage-then-level order, or null if none; unlock-all makes
	/// this the very last level.
	/// </summary>
	public Stage.Level GetLastUnlockedLevel()
	{
		Stage.Level result = null;
		Stage[] stages = GetStages();
		foreach (Stage stage in stages)
		{
			Stage.Level[] levels = stage.Levels;
			foreach (Stage.Level level in levels)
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
		mLast = null;
		mClearCount = 0;
		mStarCount = 0;
		// mLast ends up as the first uncleared stage, or the final stage when all are cleared.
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
			Stage.Level[] levels = stage.Levels;
			foreach (Stage.Level level in levels)
			{
				mStarCount += level.GetStar();
			}
		}
		if (mLast == null)
		{
			mLast = stages[stages.Length - 1];
		}
	}

	public static string GetName(int iID)
	{
		return ST_Singleton<ST_GameStrings>.GetInstance().GetString(string.Format("Stage_Name_{0:000}", iID));
	}

	public static string GetDescription(int iID)
	{
		return ST_Singleton<ST_GameStrings>.GetInstance().GetString(string.Format("Stage_Description_{0:000}", iID));
	}

	protected override void Initialize()
	{
		// Level numbers, back-references and stage indexes are assigned here; Load, GetPrevious
		// and GetNext depend on them.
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
				level.SetLevel(j + 1);
				level.Mission.SetUp();
			}
		}
		ST_Singleton<ST_GameData>.GetInstance().Register("STG", this);
	}
}
