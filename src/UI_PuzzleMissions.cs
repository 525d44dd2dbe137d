/*
 * Arranges registered mission widgets in one horizontal row centered on this object's origin. Each
 * MissionUI subclass keeps its own MissionType and width. UpdateStatus refreshes every widget
 * first so the widths are current, then places them side by side in the order they were added.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_PuzzleMissions : MonoBehaviour {
	//==================================================
	// クラス変数
	//==================================================
	public class MissionUI : MonoBehaviour {
		private MissionType mType;
		private float mWidth;

		public void SetType(MissionType iType) {
			mType = iType;
		}
		/// <summary>
		/// Returns the stored MissionType, not the runtime System.Type that object.GetType gives.
		/// </summary>
		public MissionType GetType() {
			return mType;
		}
		public void SetWidth(float iWidth) {
			mWidth = iWidth;
		}
		public float GetWidth() {
			return mWidth;
		}
		public virtual void UpdateStatus() {
		}

		protected virtual void Awake() {
			mType = MissionType.NONE;
			mWidth = 0.0f;
		}
	}

	[System.Serializable]
	private class MissionUIList : List<MissionUI> {
	}

	//==================================================
	// 変数(SerializeField)
	//==================================================
	
	// 移動中心地点.
	public Transform Center;

	//==================================================
	// 変数
	//==================================================

	// ミッションUIリスト.
	private MissionUIList mMissionUIs;

	//==================================================
	// 関数(Public)
	//==================================================
	public void AddUI(MissionUI iUI) {
		mMissionUIs.Add(iUI);
	}
	public T_UI GetFromType<T_UI>(MissionType iType) where T_UI : MissionUI {
		foreach (MissionUI aUI in mMissionUIs) {
			if (aUI.GetType() == iType) {
				// Returns the first widget of that type, or null if none matches or the match is
				// not a T_UI.
				return aUI as T_UI;
			}
		}
		return default(T_UI);
	}
	public void RemoveFromType(MissionType iType) {
		// Only removes entries from the list; the widgets' GameObjects are left in the scene.
		mMissionUIs.RemoveAll((MissionUI iUI) => { return iUI.GetType() == iType; } );
	}
	public void UpdateStatus() {
		float aWidthSum = 0.0f;

		foreach (MissionUI aUI in mMissionUIs) {
			aUI.UpdateStatus();
			aWidthSum += aUI.GetWidth();
		}

		// Starts at minus half the total width and advances by half a width before and after each
		// widget. Widths of 128, 80 and 96 (sum 304) therefore get centers at -88, 16 and 104.
		Vector3 aPosition = Vector3.left * (aWidthSum * 0.5f);
		foreach (MissionUI aUI in mMissionUIs) {
			float aHalfWidth = aUI.GetWidth() * 0.5f;
			aPosition.x += aHalfWidth;
			aUI.transform.localPosition = aPosition;
			aPosition.x += aHalfWidth;
		}
	}

	//==================================================
	// 関数(Private)
	//==================================================

	/// <summary>
	/// 覚醒.
	/// </summary>
	private void Awake() {
		mMissionUIs = new MissionUIList();
	}
}
