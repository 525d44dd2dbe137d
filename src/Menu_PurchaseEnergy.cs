/*
 * Shows the energy purchase screen, laid out around the ad banner, with the current energy, a heal
 * countdown, a purchase offer and a Facebook offer. UpdateStatus positions the anchors and fills
 * the texts from game strings, the product and the energy manager, then chooses which offer groups
 * to show. Pressing Purchase opens a yes/no common dialog and sets mIsPurchaseQuestion, and
 * OnDialogFinish turns a YES on that dialog into RequestPurchase for ProductID. Update polls the
 * energy manager each frame and redraws the countdown only when its whole-second value changes.
 * mIsPressedInFrame is set by handled presses and OnBack and cleared in LateUpdate, so only one
 * press acts per frame.
 */
using UnityEngine;

/// <summary>
/// エネルギー購入画面クラス
/// </summary>
public class Menu_PurchaseEnergy : Menu_Purchase
{
	/// <summary>
	/// 商品のID
	/// </summary>
	public string ProductID;

	/// <summary>
	/// Topアンカー
	/// </summary>
	public Transform[] AnchorTops;
	
	/// <summary>
	/// Centerアンカー
	/// </summary>
	public Transform[] AnchorCenters;
	
	/// <summary>
	/// Labelテキスト
	/// </summary>
	public SpriteText Label;

	/// <summary>
	/// Nameテキスト
	/// </summary>
	public SpriteText Name;
	
	/// <summary>
	/// CountLabelテキスト
	/// </summary>
	public SpriteText CountLabel;

	/// <summary>
	/// Countテキスト
	/// </summary>
	public SpriteText Count;
	
	/// <summary>
	/// HealTimeLabelテキスト
	/// </summary>
	public SpriteText HealTimeLabel;

	/// <summary>
	/// HealTimeテキスト
	/// </summary>
	public SpriteText Center;

	/// <summary>
	/// 時間テキスト
	/// </summary>
	public SpriteText Minutes;
	
	/// <summary>
	/// 秒テキスト
	/// </summary>
	public SpriteText Seconds;

	/// <summary>
	/// 購入グループ
	/// </summary>
	public GameObject PurchaseGroup;

	/// <summary>
	/// 購入ラベル
	/// </summary>
	public SpriteText PurchaseLabel;

	/// <summary>
	/// 購入メッセージ
	/// </summary>
	public SpriteText PurchaseMessage;
	
	/// <summary>
	/// facebookグループ
	/// </summary>
	public GameObject FacebookGroup;

	/// <summary>
	/// facebookラベル
	/// </summary>
	public SpriteText FacebookLabel;
	
	/// <summary>
	/// facebookメッセージ
	/// </summary>
	public SpriteText FacebookMessage;

	/// <summary>
	/// Set by each handled press and by OnBack, and cleared in LateUpdate, so OnButtonPressed
	/// refuses any later button event in the same frame.
	/// </summary>
	private bool mIsPressedInFrame;	// フレーム中ボタンが押されたか

	/// <summary>
	/// True only from opening the purchase yes/no dialog until its OnDialogFinish, so a common
	/// dialog opened for any other reason never triggers a purchase.
	/// </summary>
	private bool mIsPurchaseQuestion;	// 購入確認中か

	/// <summary>
	/// Last countdown value drawn by Update, or -1 when no heal is running; the texts are rewritten
	/// only when the live value differs from it.
	/// </summary>
	private int mSeconds;	// 残り秒

	public override void UpdateStatus()
	{
		ST_UIManager.Parameters uiParam = ST_Singleton<ST_Core>.GetInstance().UIManagerParameters;
		bool isDisableAds = ST_Singleton<Game>.GetInstance().IsDisableAds();

		// Top anchors sit at half the based height, lowered by the banner height when ads are
		// shown. For example, height 960 and banner 100 give 480 - 100 = 380, or 480 with ads
		// disabled.
		float baseTop = uiParam.BasedResolution.y * 0.5f;
		baseTop -= isDisableAds ? 0.0f : uiParam.AdViewSize.y;
		foreach(Transform anchorTop in AnchorTops)
		{
			Vector3 position = anchorTop.localPosition;
			position.y = baseTop;
			anchorTop.localPosition = position;
		}

		// Center anchors move down by half the banner height, so banner 100 gives -50 and 0 with
		// ads disabled.
		float baseCenter = isDisableAds ? 0.0f : uiParam.AdViewSize.y;
		baseCenter *= -0.5f;
		foreach(Transform anchorCenter in AnchorCenters)
		{
			Vector3 position = anchorCenter.localPosition;
			position.y = baseCenter;
			anchorCenter.localPosition = position;
		}

		EnergyManager energyManager = ST_Singleton<EnergyManager>.GetInstance();
		// Without an energy manager, every label is blanked and both offer groups are hidden.
		if(energyManager == null)
		{
			Label.Text = string.Empty;
			Name.Text = string.Empty;
			CountLabel.Text = string.Empty;
			Count.Text = string.Empty;
			HealTimeLabel.Text = string.Empty;
			Center.Text = string.Empty;
			Minutes.Text = string.Empty;
			Seconds.Text = string.Empty;
			
			PurchaseGroup.SetActive(false);;
			FacebookGroup.SetActive(false);;
		}
		else
		{
			ST_GameStrings gameStrings = ST_Singleton<ST_GameStrings>.GetInstance();
			Product product = ST_Singleton<Products>.GetInstance().GetProduct(ProductID);
			
			Label.Text = gameStrings.GetString("PurchaseEnergy_Label");
			Name.Text = product.GetName();
			CountLabel.Text = gameStrings.GetString("PurchaseEnergy_CountLabel");
			Count.Text = energyManager.GetEnergy().ToString();
			HealTimeLabel.Text = gameStrings.GetString("PurchaseEnergy_HealTimeLabel");
			
			PurchaseLabel.Text = gameStrings.GetString("PurchaseEnergy_PurchaseLabel");
			PurchaseMessage.Text = gameStrings.GetString("PurchaseEnergy_PurchaseMessage");
			
			FacebookLabel.Text = gameStrings.GetString("PurchaseEnergy_FacebookLabel");
			FacebookMessage.Text = gameStrings.GetString("PurchaseEnergy_FacebookMessage");
			
			// The purchase offer appears only when energy is exactly 0.
			PurchaseGroup.SetActive(energyManager.GetEnergy() == 0);
			// Friend requests are offered while energy is below the cap.
			FacebookGroup.SetActive(energyManager.GetEnergy() < Game.ENERGY_MAX);
		}
	}
	
	/// <summary>
	/// ボタンが押された
	/// </summary>
	/// <param name="iButton">押されたボタン</param>
	/// <returns>bool値</returns>
	public override bool OnButtonPressed(STEZ_ButtonAction iButton)
	{
		ST_SceneManager sceneManager = ST_Singleton<ST_SceneManager>.GetInstance();
		if(sceneManager.IsChangeScene())
		{
			return false;
		}
		
		if(IsTerminate())
		{
			return false;
		}
		
		if(!IsEnable())
		{
			return false;
		}
		
		if(mIsPressedInFrame)
		{
			return false;
		}
		
		ST_UIManager uiManager = ST_Singleton<ST_UIManager>.GetInstance();
		ST_GameStrings gameStrings = ST_Singleton<ST_GameStrings>.GetInstance();
		
		// Purchase does not buy anything here. It opens a yes/no dialog owned by this menu, and
		// the purchase is requested in OnDialogFinish.
		if(iButton.name == "Purchase")
		{
			uiManager.BootCommonDialogYesNo(gameObject, gameStrings.GetString("PurchaseEnergy_Message"));
			mIsPurchaseQuestion = true;
			mIsPressedInFrame = true;
			return true;
		}
		else if(iButton.name == "Facebook")
		{
			// Boots the request menu and passes this menu as the one it was booted from.
			uiManager.BootMenu("Menu_Request", this);
			mIsPressedInFrame = true;
			return true;
		}
		
		return base.OnButtonPressed(iButton);
	}
	
	/*
	 * 現在の画面を終了し戻る
	 */
	protected override void OnBack()
	{
		base.OnBack();
		// Marking the frame after leaving stops a second event in the same frame from acting on
		// this closing menu.
		mIsPressedInFrame = true;
	}

	/*
	 * 入場
	 * @param GameObject 復帰する画面のオブジェクト
	 */
	protected override void BringIn(GameObject iResumeObject)
	{
		base.BringIn(iResumeObject);
		
		mIsPressedInFrame = false;
		mIsPurchaseQuestion = false;

		// Seeding mSeconds with a value other than -1 makes the first Update draw the "--"
		// placeholders when no heal is running.
		mSeconds = 6039;
		UpdateStatus();
	}
	
	/*
	 * 開始
	 */
	protected override void Awake()
	{
		base.Awake();
		mIsPressedInFrame = false;
		mIsPurchaseQuestion = false;
		mSeconds = 0;
	}

	/*
	 * 更新
	 */
	protected override void Update()
	{
		base.Update();

		EnergyManager energyManager = ST_Singleton<EnergyManager>.GetInstance();
		// -1 marks that no heal is running. The float from GetSeconds is truncated to whole
		// seconds, so the texts change at most once per second.
		int seconds = energyManager.IsHealing() ? (int)energyManager.GetSeconds() : -1;
		if(seconds != mSeconds)
		{
			mSeconds = seconds;

			Center.Text = ":";
			// For example, 125 seconds shows 2 : 05. Minutes are not padded, but seconds always
			// use two digits.
			Minutes.Text = (mSeconds == -1) ? "--" : (mSeconds / 60).ToString();
			Seconds.Text = (mSeconds == -1) ? "--" : string.Format("{0:00}", mSeconds % 60);
		}
	}

	/*
	 * ボタンが押されたフラグをオフにする
	 */
	private void LateUpdate()
	{
		mIsPressedInFrame = false;
	}

	/*
	 * ダイアログが終了したときに呼ばれる
	 * @param STEZ_Dialog iDialog 終了したダイアログ
	 */
	protected override void OnDialogFinish(STEZ_Dialog iDialog)
	{
		ST_UIManager.Parameters parameters = ST_Singleton<ST_Core>.GetInstance().UIManagerParameters;
		// Only the common dialog counts, and only while mIsPurchaseQuestion is set. The flag is
		// cleared on any result, so a NO leaves no purchase pending.
		if(iDialog.name == parameters.Name_CommonDialog)
		{
			// 自分が産んだダイアログだったなら
			if(mIsPurchaseQuestion)
			{
				// 購入確認中
				if(iDialog.GetResult() == Button.YES)
				{
					//購入
					RequestPurchase(ProductID, true);
				}
				mIsPurchaseQuestion = false;
			}
		}
		// The base handler runs for every dialog, after any purchase request made here.
		base.OnDialogFinish(iDialog);
	}
}
