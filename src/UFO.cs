using UnityEngine;

/// <summary>
/// Holds a UFO's unlock state, level and colour. Star count, attack span and shot count come from
/// the UFOLevels entry for the level.
/// </summary>
public class UFO
{
	bool mIsUnlocked;	// 解放フラグ.

	int mLevel;				// レベル.
	MeteorColor mColor;		// 星色.
	int mStarCount;			// 輝星数.
	float mAttackSpan;		// 攻撃間隔.
	int mShotCount;			// ショット数.

	public UFO()
	{
		mIsUnlocked = false;
		// The stats stay zero until UpdateStatus is called, even though the level starts at 1.
		mLevel = 1;
		mColor = MeteorColor.RED;
		mStarCount = 0;
		mAttackSpan = 0;
		mShotCount = 0;
	}

	public UFO(UFO iSource) : this()
	{
		CopyFrom(iSource);
	}

	//==========================================
	// copy.
	//==========================================
	/// <summary>
	/// 指定したオブジェクトからコピー.
	/// </summary>
	public UFO CopyFrom(UFO iSource)
	{
		mIsUnlocked = iSource.mIsUnlocked;
		mLevel = iSource.mLevel;
		mColor = iSource.mColor;
		mStarCount = iSource.mStarCount;
		mAttackSpan = iSource.mAttackSpan;
		mShotCount = iSource.mShotCount;

		// The copied stats are replaced from the level table whenever an entry exists for the
		// copied level.
		UpdateStatus();
		return this;
	}

	//==========================================
	// セッター・ゲッター.
	//==========================================
	/// <summary>
	/// Sets the unlocked.
	/// </summary>
	/// <param name="iIs">If set to <c>true</c> i is.</param>
	public void SetUnlocked(bool iIs)
	{
		mIsUnlocked = iIs;
	}
	
	/// <summary>
	/// Determines whether this instance is unlocked.
	/// </summary>
	/// <returns><c>true</c> if this instance is unlocked; otherwise, <c>false</c>.</returns>
	public bool IsUnlocked()
	{
		return mIsUnlocked;
	}

	/// <summary>
	/// Sets the level.
	/// </summary>
	/// <param name="iLevel">Level.</param>
	public void SetLevel(int iLevel)
	{
		// Clamped to 0..max, e.g. with max 5, 7 gives 5 and -1 gives 0. The stats are not
		// refreshed here, so UpdateStatus must be called afterward.
		mLevel = Mathf.Clamp(iLevel, 0, ST_Singleton<UFOLevels>.GetInstance().GetMaxLevel());
	}

	/// <summary>
	/// Gets the level.
	/// </summary>
	/// <returns>The level.</returns>
	public int GetLevel()
	{
		return mLevel;
	}

	/// <summary>
	/// 星色の設定.
	/// </summary>
	/// <param name="iColor">星色.</param>
	public void SetColor(MeteorColor iColor)
	{
		mColor = iColor;
	}

	/// <summary>
	/// 星色の取得.
	/// </summary>
	/// <returns>星色.</returns>
	public MeteorColor GetColor()
	{
		return mColor;
	}

	/// <summary>
	/// Gets the star count.
	/// </summary>
	/// <returns>The star count.</returns>
	public int GetStarCount()
	{
		return mStarCount;
	}

	/// <summary>
	/// 攻撃間隔の取得.
	/// </summary>
	/// <returns>攻撃間隔</returns>
	public float GetAttackSpan()
	{
		return mAttackSpan;
	}

	/// <summary>
	/// Gets the shot count.
	/// </summary>
	/// <returns>The shot count.</returns>
	public int GetShotCount()
	{
		return mShotCount;
	}

	//==========================================
	// 補助.
	//==========================================
	/// <summary>
	/// 状態を更新.
	/// </summary>
	public void UpdateStatus()
	{
		// データ更新.
		UFOLevel aLevel = ST_Singleton<UFOLevels>.GetInstance().GetUFOLevel(mLevel);
		// With no entry for the level, the previous stats are kept.
		if (aLevel == null)
		{
			return;
		}

		// ステータスの反映.
		mStarCount = aLevel.StarCount;
		mAttackSpan = aLevel.AttackSpan;
		mShotCount = aLevel.ShotCount;
	}
}
