/*
 * Serializable mission settings: a time limit, score targets, and per-colour and hard meteor
 * quotas, with queries for which goals are active. SetUp must run before IsKeepAlive, which
 * returns the flag it caches.
 */
using UnityEngine;

using System;

// ミッション
[Serializable]
public class Mission
{
	// 継続する秒数
	public	float	Seconds;
	// スコアの数
	public int[]	Scores;
	// 色ごとのカウント
	public int[]	MeteorCounts;
	// ハードのカウント
	public int		HardCount;

	// 継続時間はあるか
	private bool	mIsKeepAlive;

	// セットアップ.
	public void SetUp()
	{
		this.mIsKeepAlive = this.Seconds > 0.0f;
	}

	// コンティニュー
	public bool IsKeepAlive()
	{
		return this.mIsKeepAlive;
	}

	// スコアを作る？
	public bool IsMakeScore()
	{
		// Only the first score target is read; an empty Scores array fails with an index error.
		return Scores[0] > 0;
	}

	// 赤を消す？
	public bool IsRemoveRed()
	{
		return MeteorCounts[(int)MeteorColor.RED] > 0;
	}

	// 青を消す？
	public bool IsRemoveBlue()
	{
		return MeteorCounts[(int)MeteorColor.BLUE] > 0;
	}

	// 緑を消す？
	public bool IsRemoveGreen()
	{
		return MeteorCounts[(int)MeteorColor.GREEN] > 0;
	}

	// 黄色を消す？
	public bool IsRemoveYellow()
	{
		return MeteorCounts[(int)MeteorColor.YELLOW] > 0;
	}

    // 紫を消す？
    public bool IsRemovePurple()
    {
        return this.MeteorCounts[(int)MeteorColor.PURPLE] > 0;
    }

	// ハードを消す？
	public bool IsRemoveHard()
	{
		return this.HardCount > 0;
	}
}
