/*
 * Holds the player's persistent state: high score, item counts, the friend UFO, purchase flags for
 * the buyable UFOs, and per-slot UFO settings. GetMyself creates the single shared instance and
 * registers it with ST_GameData under "PR", which then drives Load and Save through ST_ISaveLoad.
 * Counts are clamped to 0..COUNT_MAX on every set. UFO unlock flags are not saved.
 * UpdateUnlockUFOs derives them from the invite count and purchases after a load, an invite change
 * or a purchase change.
 */
using UnityEngine;

using System;

[Serializable]
public class Player : ST_ISaveLoad
{
	// 保存上限値
	private const int COUNT_MAX = 999999999;

	// UFOのアンロックに必要な招待数
	private const int INVITE_COUN_PER_UFO = 5;

	// 購入可能UFO数
	// ※ Product.iapconf と対応してます！
	private static readonly string[] UFO_PRODUCT_IDS = new string[]
	{
		"millionasteroid_ufo_001",
		"millionasteroid_ufo_002",
	};

	// セーブ用
	private const string KEY = "PR";
	/// <summary>
	/// Top-level save keys; per-UFO values are stored as sub-keys under a formatted section name.
	/// </summary>
	private const string KEY_HIGH_SCORE = "HighScore";
	private const string KEY_METEOR_COUNT = "MeteorCount";
	private const string KEY_BOMB_COUNT = "BombCount";
	private const string KEY_BLACK_HOLE_COUNT = "BlackHoleCount";
	private const string KEY_DOUBLE_BLACK_HOLE_COUNT = "DoubleBlackHoleCount";
	private const string KEY_FRIEND_UFO = "FriendUFO";
	private const string KEY_INVITE_COUNT = "InviteCount";
	/// <summary>
	/// Formats to a section such as "BuyUFO_001" for index 1.
	/// </summary>
	private const string PREFIX_BUY_UFO = "BuyUFO_{0:000}";

	/// <summary>
	/// Formats to a section such as "UFO_000", holding the Active, Tracked, ID and Color sub-keys.
	/// </summary>
	private const string PREFIX_UFO = "UFO_{0:000}";
	private const string KEY_UNLOCKED = "Unlocked";
	private const string KEY_ACTIVE = "Active";
	private const string KEY_ID = "ID";
	private const string KEY_COLOR = "Color";
	private const string KEY_TRACKED = "Tracked";

	// この世界に一つだけ！
	private static Player sMyself = null;

	private int mHighScore;
	private int mMeteorCount;
	private int mBombCount;
	private int mBlackHoleCount;
	private int mDoubleBlackHoleCount;
	private UFOSettings mFriendUFO;
	private int mInviteCount;
	/// <summary>
	/// Indexed in parallel with UFO_PRODUCT_IDS.
	/// </summary>
	private bool[] mIsPurchaseUFOs;
	public class UFOSettings
	{
		public bool IsUnlocked;
		public bool IsActive;
		public bool IsTracked;
		public MeteorColor Color;
		public UFOLevel Level;

		/// <summary>
		/// Delegates to the assigned Level, passing this UFO's Color.
		/// </summary>
		public T_TYPE GetResource<T_TYPE>() where T_TYPE : Component
		{
			return Level.GetResource<T_TYPE>(Color);
		}
	}
	private UFOSettings[] mUFOs;

	public Player()
	{
		mHighScore = 0;

		mMeteorCount = 0;
		mBombCount = 0;
		mBlackHoleCount = 0;
		mDoubleBlackHoleCount = 0;

		mFriendUFO = new UFOSettings();
		mIsPurchaseUFOs = new bool[UFO_PRODUCT_IDS.Length];

		// UFO の生成
		mUFOs = new UFOSettings[Game.UFO_MAX];
		// Game.UFO_MAX slots; GetUFOCount also caps at 2, so these must stay in step.
		for (int i = 0; i < Game.UFO_MAX; ++ i)
		{
			mUFOs[i] = new UFOSettings();
		}
	}

	/// <summary>
	/// this() builds fresh arrays and settings objects first, so the copy shares no arrays or
	/// UFOSettings instances with the source, only their Level references.
	/// </summary>
	public Player(Player iSource) : this()
	{
		CopyFrom(iSource);
	}

	void ST_ISaveLoad.Load(ST_GameData iGameData)
	{
		// スコア・アイテムの読み込み
		SetHighScore(iGameData.GetInt(KEY_HIGH_SCORE, 0));

		SetMeteorCount(iGameData.GetInt(KEY_METEOR_COUNT, 0));
		SetBombCount(iGameData.GetInt(KEY_BOMB_COUNT, 0));
		SetBlackHoleCount(iGameData.GetInt(KEY_BLACK_HOLE_COUNT, 0));
		SetDoubleBlackHoleCount(iGameData.GetInt(KEY_DOUBLE_BLACK_HOLE_COUNT, 0));

		// フレンドの読み込み
		mFriendUFO.IsUnlocked = true;
		mFriendUFO.IsActive = iGameData.GetBool(KEY_FRIEND_UFO, true);
		mFriendUFO.Level = UFOLevels.GetInstance().GetUFOLevel(Game.FRIEND_UFO_LEVEL);
		mFriendUFO.Color = MeteorColor.NONE;

		// 購入可能UFOの読み込み
		for (int i = 0; i < UFO_PRODUCT_IDS.Length; ++ i)
		{
			string aName = string.Format(PREFIX_BUY_UFO, i);
			mIsPurchaseUFOs[i] = iGameData.GetBool(aName, KEY_UNLOCKED, false);
		}

		// UFO の読み込み
		for (int i = 0; i < Game.UFO_MAX; ++ i)
		{
			UFOSettings aUFO = mUFOs[i];

			string aName = string.Format(PREFIX_UFO, i);
			aUFO.IsActive = iGameData.GetBool(aName, KEY_ACTIVE, true);
			aUFO.IsTracked = iGameData.GetBool(aName, KEY_TRACKED, false);
			// A missing entry reads ID 0, and an ID with no matching level falls back to the first
			// level in the list.
			aUFO.Level = UFOLevels.GetInstance().GetUFOLevel(iGameData.GetInt(aName, KEY_ID, 0));
			if (null == aUFO.Level)
			{
				aUFO.Level = UFOLevels.GetInstance().GetLevels()[0];
			}

			try
			{
				// A missing or invalid color string makes Enum.Parse throw, and the UFO then falls
				// back to RED.
				aUFO.Color = (MeteorColor)Enum.Parse(typeof(MeteorColor), iGameData.GetString(aName, KEY_COLOR, string.Empty));
			}
			catch (Exception)
			{
				aUFO.Color = MeteorColor.RED;
			}
		}

		// Unlock flags are recomputed from the loaded purchases and invite count.
		UpdateUnlockUFOs();
	}

	void ST_ISaveLoad.Save(ST_GameData iGameData)
	{
		// スコア・アイテムの保存
		iGameData.SetInt(KEY_HIGH_SCORE, GetHighScore());

		iGameData.SetInt(KEY_METEOR_COUNT, GetMeteorCount());
		iGameData.SetInt(KEY_BOMB_COUNT, GetBombCount());
		iGameData.SetInt(KEY_BLACK_HOLE_COUNT, GetBlackHoleCount());
		iGameData.SetInt(KEY_DOUBLE_BLACK_HOLE_COUNT, GetDoubleBlackHoleCount());

		// フレンドの保存
		iGameData.SetBool(KEY_FRIEND_UFO, mFriendUFO.IsActive);

		// 購入可能UFOの保存
		for (int i = 0; i < UFO_PRODUCT_IDS.Length; ++ i)
		{
			string aName = string.Format(PREFIX_BUY_UFO, i);
			iGameData.SetBool(aName, KEY_UNLOCKED, mIsPurchaseUFOs[i]);
		}

		// UFO の保存
		for (int i = 0; i < Game.UFO_MAX; ++ i)
		{
			UFOSettings aUFO = mUFOs[i];

			string aName = string.Format(PREFIX_UFO, i);
			iGameData.SetBool(aName, KEY_ACTIVE, aUFO.IsActive);
			iGameData.SetBool(aName, KEY_TRACKED, aUFO.IsTracked);
			// A null Level is saved as ID 0.
			iGameData.SetInt(aName, KEY_ID, (aUFO.Level != null) ? aUFO.Level.ID : 0);
			iGameData.SetString(aName, KEY_COLOR, aUFO.Color.ToString());
		}
	}

	void ST_ISaveLoad.ResetBegin(ST_GameData iGameData)
	{
	}

	void ST_ISaveLoad.ResetEnd(ST_GameData iGameData)
	{
	}

	public static Player GetMyself()
	{
		if (null == sMyself)
		{
			sMyself = new Player();
			// Only the first call creates and registers the instance.
			ST_GameData.GetInstance().Register(KEY, sMyself);
		}

		return sMyself;
	}

	/// <summary>
	/// Copies values into this instance's existing objects field by field. Both players come from
	/// the constructor, so their arrays have matching lengths.
	/// </summary>
	public Player CopyFrom(Player iSource)
	{
		mHighScore = iSource.mHighScore;

		mMeteorCount = iSource.mMeteorCount;
		mBombCount = iSource.mBombCount;
		mBlackHoleCount = iSource.mBlackHoleCount;
		mDoubleBlackHoleCount = iSource.mDoubleBlackHoleCount;

		mFriendUFO.IsUnlocked = iSource.mFriendUFO.IsUnlocked;
		mFriendUFO.IsActive = iSource.mFriendUFO.IsActive;
		mFriendUFO.Level = iSource.mFriendUFO.Level;
		mFriendUFO.Color = iSource.mFriendUFO.Color;

		mInviteCount = iSource.mInviteCount;
		Array.Copy(iSource.mIsPurchaseUFOs, mIsPurchaseUFOs, mIsPurchaseUFOs.Length);

		for (int i = 0; i < Game.UFO_MAX; ++ i)
		{
			mUFOs[i].IsUnlocked = iSource.mUFOs[i].IsUnlocked;
			mUFOs[i].IsActive = iSource.mUFOs[i].IsActive;
			mUFOs[i].IsTracked = iSource.mUFOs[i].IsTracked;
			mUFOs[i].Level = iSource.mUFOs[i].Level;
			mUFOs[i].Color = iSource.mUFOs[i].Color;
		}

		return this;
	}

	public void SetHighScore(int iScore)
	{
		mHighScore = Mathf.Clamp(iScore, 0, COUNT_MAX);
	}

	public int GetHighScore()
	{
		return mHighScore;
	}

	public void SetMeteorCount(int iCount)
	{
		mMeteorCount = Mathf.Clamp(iCount, 0, COUNT_MAX);
	}

	public int GetMeteorCount()
	{
		return mMeteorCount;
	}

	/// <summary>
	/// Returns the change actually applied after clamping. For example, 10 plus -20 clamps to 0 and
	/// returns -10. If int addition wraps, an increase could turn into a drop; the result is then
	/// forced to COUNT_MAX, and a decrease that yields a gain is forced to 0.
	/// </summary>
	public int AddMeteorCount(int iCount)
	{
		bool aIsAdd = (iCount > 0);

		int aPrevCount = GetMeteorCount();

		SetMeteorCount(aPrevCount + iCount);

		int aTotalCount = GetMeteorCount() - aPrevCount;

		if (aIsAdd)
		{
			if (aTotalCount < 0)
			{
				SetMeteorCount(COUNT_MAX);
			}
		}
		else
		{
			if(aTotalCount > 0)
			{
				SetMeteorCount(0);
			}
		}

		return GetMeteorCount() - aPrevCount;
	}

	public void SetBombCount(int iCount)
	{
		mBombCount = Mathf.Clamp(iCount, 0, COUNT_MAX);
	}

	public int GetBombCount()
	{
		return mBombCount;
	}

	/// <summary>
	/// Same clamping and return rule as AddMeteorCount, applied to bombs.
	/// </summary>
	public int AddBombCount(int iCount)
	{
		bool aIsAdd = (iCount > 0);

		int aPrevCount = GetBombCount();

		SetBombCount(aPrevCount + iCount);

		int aTotalCount = GetBombCount() - aPrevCount;

		if (aIsAdd)
		{
			if (aTotalCount < 0)
			{
				SetBombCount(COUNT_MAX);
			}
		}
		else
		{
			if(aTotalCount > 0)
			{
				SetBombCount(0);
			}
		}

		return GetBombCount() - aPrevCount;
	}

	public void SetBlackHoleCount(int iCount)
	{
		mBlackHoleCount = Mathf.Clamp(iCount, 0, COUNT_MAX);
	}

	public int GetBlackHoleCount()
	{
		return mBlackHoleCount;
	}

	/// <summary>
	/// Same clamping and return rule as AddMeteorCount, applied to black holes.
	/// </summary>
	public int AddBlackHoleCount(int iCount)
	{
		bool aIsAdd = (iCount > 0);

		int aPrevCount = GetBlackHoleCount();

		SetBlackHoleCount(aPrevCount + iCount);

		int aTotalCount = GetBlackHoleCount() - aPrevCount;

		if (aIsAdd)
		{
			if (aTotalCount < 0)
			{
				SetBlackHoleCount(COUNT_MAX);
			}
		}
		else
		{
			if(aTotalCount > 0)
			{
				SetBlackHoleCount(0);
			}
		}

		return GetBlackHoleCount() - aPrevCount;
	}

	public void SetDoubleBlackHoleCount(int iCount)
	{
		mDoubleBlackHoleCount = Mathf.Clamp(iCount, 0, COUNT_MAX);
	}

	public int GetDoubleBlackHoleCount()
	{
		return mDoubleBlackHoleCount;
	}

	/// <summary>
	/// Same clamping and return rule as AddMeteorCount, applied to double black holes.
	/// </summary>
	public int AddDoubleBlackHoleCount(int iCount)
	{
		bool aIsAdd = (iCount > 0);

		int aPrevCount = GetDoubleBlackHoleCount();

		SetDoubleBlackHoleCount(aPrevCount + iCount);

		int aTotalCount = GetDoubleBlackHoleCount() - aPrevCount;

		if (aIsAdd)
		{
			if (aTotalCount < 0)
			{
				SetDoubleBlackHoleCount(COUNT_MAX);
			}
		}
		else
		{
			if(aTotalCount > 0)
			{
				SetDoubleBlackHoleCount(0);
			}
		}

		return GetDoubleBlackHoleCount() - aPrevCount;
	}

	public UFOSettings GetFriendUFO()
	{
		return mFriendUFO;
	}

	public void SetInviteCount(int iCount)
	{
		// Stored without clamping; unlocks are re-evaluated immediately.
		mInviteCount = iCount;
		UpdateUnlockUFOs();
	}

	public int GetInviteCount()
	{
		return mInviteCount;
	}

	public UFOSettings GetUFO(int iIndex)
	{
		return mUFOs[iIndex];
	}

	/// <summary>
	/// Total invites needed for slot iIndex after subtracting purchases, not the invites still
	/// missing. For example, slot 1 with one purchase needs 5 × (2 − 1) = 5, and with two purchases
	/// it needs 0.
	/// </summary>
	public int GetNeedInviteCount(int iIndex)
	{
		int aPurchaseUFOCount = GetPurchasedUFOCount();
		return Mathf.Max(INVITE_COUN_PER_UFO * ((iIndex + 1) - aPurchaseUFOCount), 0);
	}

	public int GetUFOCount()
	{
		// For example, 7 invites earn 1 UFO, one purchase adds 1 more, and the result is capped at
		// 2.
		int aUFOCount = mInviteCount / INVITE_COUN_PER_UFO;	// 招待数で獲得可能な数
		aUFOCount += GetPurchasedUFOCount();	// 購入済み UFO の数
		return Mathf.Min(aUFOCount, 2);	// MAX：2 
	}

	public void UpdateUnlockUFOs()
	{
		int aUFOCount = GetUFOCount();
		// Only the first two slots are updated; any other slots keep their IsUnlocked value.
		for (int i = 0; i < 2; ++ i)
		{
			mUFOs[i].IsUnlocked = (i < aUFOCount);
			if (mUFOs[i].IsUnlocked && (!mUFOs[i].IsTracked))
			{
				// 計測がまだなら送信する
				Native.GetInstance().EventTracking("GameStatus", "UnlockUFO", "UFO_" + (i + 1));
				// IsTracked is saved, so the unlock event is sent once per slot across restarts.
				mUFOs[i].IsTracked = true;
			}
		}
	}

	public static string[] GetUFOProductIDs()
	{
		return UFO_PRODUCT_IDS;
	}

	/// <summary>
	/// An unknown product ID changes nothing; the loop stops at the first match.
	/// </summary>
	public void SetPurchaseUFO(string iProductID, bool iIs)
	{
		for (int i = 0; i < UFO_PRODUCT_IDS.Length; ++ i)
		{
			if (UFO_PRODUCT_IDS[i] == iProductID)
			{
				mIsPurchaseUFOs[i] = iIs;
				UpdateUnlockUFOs();
				break;
			}
		}
	}

	public bool IsPurchaseUFO(string iProductID)
	{
		for (int i = 0; i < UFO_PRODUCT_IDS.Length; ++ i)
		{
			if (UFO_PRODUCT_IDS[i] == iProductID)
			{
				return mIsPurchaseUFOs[i];
			}
		}

		return false;
	}

	public string GetNextProductID()
	{
		// Returns the first unpurchased ID in array order, or null once every product is bought.
		for (int i = 0; i < UFO_PRODUCT_IDS.Length; ++ i)
		{
			if (!mIsPurchaseUFOs[i])
			{
				return UFO_PRODUCT_IDS[i];
			}
		}

		return null;
	}

	public int GetPurchasedUFOCount()
	{
		int aCount = 0;
		for (int i = 0; i < UFO_PRODUCT_IDS.Length; ++ i)
		{
			if (mIsPurchaseUFOs[i])
			{
				++ aCount;
			}
		}

		return aCount;
	}
}
