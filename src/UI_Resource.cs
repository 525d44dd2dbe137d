/*
 * Keeps one instantiated icon prefab as a child of this object, chosen by an integer ID and the
 * ResourceType kind. Set replaces the current instance only when the ID changes, and Reset
 * destroys it; an mID of 0 means nothing is loaded.
 */
using UnityEngine;

public class UI_Resource : MonoBehaviour {
	public enum Type {
		ITEM_ICON,
		UFO_ICON
	}

	//==================================================
	// 変数(SerializeField)
	//==================================================
	public Type ResourceType;

	//==================================================
	// 変数
	//==================================================
	
	// ID.
	private int mID;
	// UI実体.
	private Transform mResource;

	//==================================================
	// 関数(Public)
	//==================================================

	/// <summary>
	/// Uiを設定する.
	/// </summary>
	/// <param name="iID">ID</param>
	public void Set(int iID) {
		//----------------------------------------------------------------------.
		if (iID == mID) {
			return;
		}
		// A matching ID returns early, so Set(0) on an empty instance does nothing. Otherwise the
		// old instance is destroyed before the new one is loaded.
		Reset();

		//----------------------------------------------------------------------.
		ST_Resources aResources = ST_Singleton<ST_Resources>.GetInstance();
		Transform aObject = null;
		switch (ResourceType) {
		// IDs are zero-padded to three digits, so 7 loads ItemIcons/Item_007 or UFOIcons/UFO_007.
		case Type.ITEM_ICON:	aObject = aResources.Get<Transform>(string.Format("ItemIcons/Item_{0:000}", iID));		break;
		case Type.UFO_ICON:		aObject = aResources.Get<Transform>(string.Format("UFOIcons/UFO_{0:000}", iID));		break;
		}
		
		//----------------------------------------------------------------------.
		if (aObject == null) {
			// If the prefab is missing, mID is not updated, so a later call with the same ID tries
			// to load it again.
			return;
		}
		mResource = ST_Unity.Instantiate(aObject, transform);
		mID = iID;

		// A button component on the icon prefab is set up right after instantiation.
		STEZ_ButtonAction aButtonAction = mResource.GetComponent<STEZ_ButtonAction>();
		if(aButtonAction != null){
			aButtonAction.SetUp();
		}
	}
	/// <summary>
	/// Uiを破棄する.
	/// </summary>
	public void Reset() {
		if (mResource != null) {
			ST_Unity.DestroyGameObject(ref mResource);
			mID = 0;
		}
	}

	//==================================================
	// 関数(Private)
	//==================================================

	/// <summary>
	/// 覚醒.
	/// </summary>
	private void Awake() {
		mID = 0;
		mResource = null;
	}
}
