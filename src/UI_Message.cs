/*
 * Shows one row of an energy message list. SetUp stores a Message as the button group's parameter
 * and draws it. The selected and submitted flags are kept here and only reach the screen on the
 * next UpdateStatus call. A null parameter clears the row to a blank, normal background. Otherwise
 * the sender's icon, the check mark, the localized text and one of two backgrounds are chosen from
 * the message kind and the submitted flag.
 */
using UnityEngine;

public class UI_Message : STEZ_ButtonGroup {
	//==================================================
	// 変数(SerializeField)
	//==================================================

	// Facebookアイコン.
	public UI_FacebookIcon FaceIcon;
	// チェックボックス.
	public GameObject CheckBox;
	// チェック.
	public GameObject Check;
	// メッセージ.
	public TextMesh Message;
	// 背景 通常.
	public GameObject Background001;
	// 背景 パーフェクト時.
	public GameObject Background002;
	// エネルギーチェック.
	public GameObject EnergyCheck;
	
	//==================================================
	// 変数
	//==================================================

	// 選択中かどうか.
	private bool mIsSelected;
	// 送信済みかどうか.
	private bool mIsSubmitted;

	//==================================================
	// 関数(Public)
	//==================================================

	/// <summary>
	/// セットアップをする.
	/// </summary>
	/// <param name="iMessage">Message</param>
	public void SetUp(Message iMessage) {
		//----------------------------------------------------------------------.
		base.SetUp();
		// The base setup runs first, and the parameter must be stored before UpdateStatus reads it
		// back through GetParameter.
		base.SetParameter<Message>(iMessage);

		//----------------------------------------------------------------------.
		UpdateStatus();	
	}
	/// <summary>
	/// 選択を設定する.
	/// </summary>
	/// <param name="iIs">選択中かどうか</param>
	public void SetSelected(bool iIs) {
		// This only stores the flag; the check mark changes when UpdateStatus is next called.
		mIsSelected = iIs;
	}
	/// <summary>
	/// 選択中か.
	/// </summary>
	/// <returns>true 選択中 / false ?</returns>
	public new bool IsSelected() {
		return mIsSelected;
	}
	/// <summary>
	/// 送信済みを設定する.
	/// </summary>
	/// <param name="iIs">送信済みかどうか</param>
	public void SetSubmitted(bool iIs) {
		mIsSubmitted = iIs;
	}
	/// <summary>
	/// 送信済みか.
	/// </summary>
	/// <returns>true 送信済み / false ?</returns>
	public bool IsSubmitted() {
		return mIsSubmitted;
	}
	/// <summary>
	/// ステータスを更新する.
	/// </summary>
	public void UpdateStatus() {
		//----------------------------------------------------------------------.
		Message aParameter = GetParameter<Message>();
		if (aParameter == null) {
			FaceIcon.SetUser(null);
			CheckBox.SetActive(false);
			Check.SetActive(false);
			Message.text = string.Empty;
			Background001.SetActive(true);
			Background002.SetActive(false);
			EnergyCheck.SetActive(false);

			//----------------------------------------------------------------------.
			return;
		}

		//----------------------------------------------------------------------.
		TutorialManager.SetButtons(gameObject, !mIsSubmitted);
		CheckBox.SetActive(!mIsSubmitted);
		FaceIcon.SetUser(aParameter.From.GetID());
		Check.SetActive(mIsSelected);
		ST_GameStrings aStrings = ST_Singleton<ST_GameStrings>.GetInstance();
		switch (aParameter.Kind) {
		case RequestKind.ENERGY_REQUEST:
			// The string key gets an "ed" suffix once submitted, so Message_EnergyRequest becomes
			// Message_EnergyRequested. Only the text before the first space of the sender's name
			// is passed, so "First Last" shows as "First".
			Message.text = aStrings.GetString("Message_EnergyRequest" + (mIsSubmitted ? "ed" : string.Empty), aParameter.From.GetName().Split(' ')[0]);
			Background001.SetActive(true);
			Background002.SetActive(false);
			EnergyCheck.SetActive(mIsSubmitted);
			break;

		// Presents use the second background. For any kind other than these two cases, the text,
		// backgrounds and energy check keep whatever the previous update set.
		case RequestKind.ENERGY_PRESENT:
			Message.text = aStrings.GetString("Message_EnergyPresent" + (mIsSubmitted ? "ed" : string.Empty), aParameter.From.GetName().Split(' ')[0]);
			Background001.SetActive(false);
			Background002.SetActive(true);
			EnergyCheck.SetActive(mIsSubmitted);
			break;
		}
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
		mIsSubmitted = false;
	}
}
