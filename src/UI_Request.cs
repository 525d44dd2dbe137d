/*
 * Shows one friend row of an energy request list. The selection flag lives on the EnergyRequest
 * parameter itself, so it stays with the request object, and SetSelected and IsSelected need a
 * parameter to be set. UpdateStatus switches between the normal and selected backgrounds and shows
 * the friend's icon, full name and check mark.
 */
using UnityEngine;

public class UI_Request : STEZ_ButtonGroup {
	//==================================================
	// 変数(SerializeField)
	//==================================================

	// 通常時の背景.
	public GameObject Background_Normal;
	// 選択時の背景.
	public GameObject Background_Selected;
	// Facebookアイコン.
	public UI_FacebookIcon FaceIcon;
	// チェック.
	public GameObject Check;
	// Name.
	public TextMesh Name;

	//==================================================
	// 変数
	//==================================================

	// 選択中かどうか.
	private bool mIsSelected;

	//==================================================
	// 関数(Public)
	//==================================================

	/// <summary>
	/// セットアップをする.
	/// </summary>
	/// <param name="iRequest">エネルギーリクエスト</param>
	public void SetUp(EnergyRequest iRequest) {
		//----------------------------------------------------------------------.
		base.SetUp();
		base.SetParameter<EnergyRequest>(iRequest);

		//----------------------------------------------------------------------.
		UpdateStatus();	
	}
	/// <summary>
	/// 選択を設定する.
	/// </summary>
	/// <param name="iIs">選択中かどうか</param>
	public void SetSelected(bool iIs) {
		// Writes to the request object without redrawing; call UpdateStatus to show the change. A
		// parameter must already be set.
		GetParameter<EnergyRequest>().IsSelected = iIs;
	}
	/// <summary>
	/// 選択中か.
	/// </summary>
	/// <returns>true 選択中 / false ?</returns>
	public new bool IsSelected() {
		// Because this is declared new, a call through a STEZ_ButtonGroup reference reaches the
		// base IsSelected instead of this one.
		return GetParameter<EnergyRequest>().IsSelected;
	}
	/// <summary>
	/// ステータスを更新する.
	/// </summary>
	public void UpdateStatus() {
		//----------------------------------------------------------------------.
		EnergyRequest aParameter = GetParameter<EnergyRequest>();
		// With no request, the backgrounds are left as they were, while the icon, check and name
		// are cleared.
		if (aParameter == null) {
			FaceIcon.SetUser(null);
			Check.SetActive(false);
			Name.text = string.Empty;

			//----------------------------------------------------------------------.
			return;
		}

		//----------------------------------------------------------------------.
		Background_Normal.SetActive(!aParameter.IsSelected);
		Background_Selected.SetActive(aParameter.IsSelected);
		FaceIcon.SetUser(aParameter.User.GetID());
		// The full name is shown here, not just its first word.
		Name.text = aParameter.User.GetName();
		Check.SetActive(aParameter.IsSelected);
	}

	//==================================================
	// 関数(Private)
	//==================================================

	/// <summary>
	/// 覚醒.
	/// </summary>
	protected override void Awake() {
		//----------------------------------------------------------------------.
		base.Awake();

		//----------------------------------------------------------------------.
		mIsSelected = false;
	}
}
