/*
 * Shows a meteor-removal mission in the puzzle mission row as a meteor icon plus a count. SetType
 * marks the icon for rebuilding, and SetCount stores the number. The icon prefab is only replaced
 * on the next UpdateStatus, which also writes the count on every call.
 */
using UnityEngine;

public class UI_MissionMeteor : UI_PuzzleMissions.MissionUI {
	//==================================================
	// 変数(SerializeField)
	//==================================================
	
	// アイコン配置場所.
	public Transform IconLocator;
	// 数.
	public STEZ_String Count;
	
	//==================================================
	// 変数
	//==================================================

	// 再構築しなければならないかどうか.
	private bool mIsDirty;
	// 数.
	private int mCount;

	//==================================================
	// 関数(Public)
	//==================================================

	/// <summary>
	/// ミッションの隕石情報からタイプを取得する.
	/// </summary>
	/// <param name="iType">隕石タイプ</param>
	/// <param name="iColor">隕石色</param>
	/// <returns>ミッションタイプ</returns>
	public static MissionType GetMissionType(MeteorType iType, MeteorColor iColor) {
		// Maps a meteor to its removal mission. Any HARD meteor gives REMOVE_HARD regardless of
		// color. A NORMAL meteor of an unlisted color, or any other meteor type, gives NONE.
		MissionType aType = MissionType.NONE;
		if (iType == MeteorType.NORMAL) {
			switch (iColor) {
			case MeteorColor.RED:		aType = MissionType.REMOVE_RED;		break;
			case MeteorColor.BLUE:		aType = MissionType.REMOVE_BLUE;	break;
			case MeteorColor.GREEN:		aType = MissionType.REMOVE_GREEN;	break;
			case MeteorColor.YELLOW:	aType = MissionType.REMOVE_YELLOW;	break;
			case MeteorColor.PURPLE:	aType = MissionType.REMOVE_PURPLE;	break;
			}
		}
		else if (iType == MeteorType.HARD) {
			aType = MissionType.REMOVE_HARD;
		}

		//----------------------------------------------------------------------.
		return aType;
	}
	/// <summary>
	/// タイプを設定する.
	/// </summary>
	/// <param name="iType">タイプ</param>
	public new void SetType(MissionType iType) {
		// Repeated calls with the current type do nothing, so the icon is not rebuilt. Because
		// this is declared new, it runs only through a UI_MissionMeteor reference; a call through
		// a MissionUI reference sets the type without marking the icon dirty.
		if (iType == GetType()) {
			return;
		}
		base.SetType(iType);
		SetWidth(96.0f);
		mIsDirty = true;
	}
	/// <summary>
	/// 数を設定する.
	/// </summary>
	/// <param name="iCount">数</param>
	public void SetCount(int iCount) {
		if (iCount == mCount) {
			return;
		}
		mCount = iCount;
	}
	/// <summary>
	/// ステータスを更新する.
	/// </summary>
	public override void UpdateStatus() {
		if (mIsDirty) {
			ST_Unity.DestroyChildren(IconLocator);
			// Strips the REMOVE_ prefix from the type name to get the icon key, so REMOVE_BLUE
			// gives BLUE. The type must therefore be one of the REMOVE_ values whenever the icon
			// is rebuilt.
			string aPath = MeteorManager.GetIconPath(GetType().ToString().Substring("REMOVE_".Length));
			ST_Singleton<ST_UIManager>.GetInstance().Create<Transform>(aPath, IconLocator);
			mIsDirty = false;
		}

		Count.SetString(mCount.ToString());
	}

	//==================================================
	// 関数(Private)
	//==================================================

	/// <summary>
	/// 覚醒.
	/// </summary>
	protected override void Awake() {
		base.Awake();
		
		mIsDirty = false;
		mCount = -1;
	}
}
