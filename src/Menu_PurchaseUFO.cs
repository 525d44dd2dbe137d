/*
 * Shows a confirmation screen for the player's next UFO product. BringIn captures the product ID
 * from Player.GetMyself().GetNextProductID(), and UpdateStatus shows that product's name with
 * fixed description and message strings. Yes requests the purchase, No goes back, and both are
 * refused while no ID was captured. Update terminates the menu once the captured ID is null or
 * differs from the player's current next product ID. mIsPressedInFrame lets only one press act per
 * frame.
 */
using UnityEngine;

/// <summary>
/// UFO購入画面クラス
/// </summary>
public class Menu_PurchaseUFO : Menu_Purchase
{
	/// <summary>
	/// Centerアンカー
	/// </summary>
	public Transform[] AnchorCenters;
	
	/// <summary>
	/// Labelテキスト
	/// </summary>
	public SpriteText Label;
	
	/// <summary>
	/// Descriptionテキスト
	/// </summary>
	public SpriteText Description;
	
	/// <summary>
	/// Messageテキスト
	/// </summary>
	public SpriteText Message;
	
	/// <summary>
	/// Captured once per BringIn and compared every frame in Update against the player's current
	/// next product.
	/// </summary>
	private string mProductID;		// 購入予定の商品ID
	private bool mIsPressedInFrame;	// フレーム中ボタンが押されたか
	
	/*
	 * ボタンの配置などを更新
	 */
	public override void UpdateStatus()
	{
		ST_UIManager.Parameters uiParam = ST_Singleton<ST_Core>.GetInstance().UIManagerParameters;
		bool isDisableAds = ST_Singleton<Game>.GetInstance().IsDisableAds();

		// Centre anchors move down by half the banner height, or stay at 0 when ads are disabled.
		float baseCenter = isDisableAds ? 0.0f : uiParam.AdViewSize.y;
		baseCenter *= -0.5f;
		foreach(Transform anchorCenter in AnchorCenters)
		{
			Vector3 position = anchorCenter.localPosition;
			position.y = baseCenter;
			anchorCenter.localPosition = position;
		}

		ST_GameStrings gameStrings = ST_Singleton<ST_GameStrings>.GetInstance();

		// A null ID skips the lookup and leaves the label empty.
		Product product = (mProductID != null) ? ST_Singleton<Products>.GetInstance().GetProduct(mProductID) : null;
		Label.Text = (product != null) ? product.GetName() : string.Empty;

		Description.Text = gameStrings.GetString("PurchaseUFO_Description");
		Message.Text = gameStrings.GetString("PurchaseUFO_Message");
	}
	
	/*
	 * ボタンが押された
	 * @param STEZ_ButtonAction iButton 押されたボタン
	 * @return bool 成功したか？
	 */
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

		// With no product ID, every button is refused, including those the base menu would handle.
		if(mProductID == null)
		{
			return false;
		}

		if(iButton.name == "Yes")
		{
			RequestPurchase(mProductID, true);
			mIsPressedInFrame = true;
			return true;
		}
		else if(iButton.name == "No")
		{
			OnBack();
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
		mIsPressedInFrame = true;
	}
	
	/*
	 * 入場
	 * @param GameObject 復帰する画面のオブジェクト
	 */
	protected override void BringIn(GameObject iResumeObject)
	{
		base.BringIn(iResumeObject);
		
		// Reading the ID before UpdateStatus lets the label show the product being offered right
		// away.
		mProductID = Player.GetMyself().GetNextProductID();
		mIsPressedInFrame = false;

		UpdateStatus();
	}
	
	/*
	 * 開始
	 */
	protected override void Awake()
	{
		base.Awake();
		mProductID = null;
		mIsPressedInFrame = false;
	}

	/*
	 * 更新
	 */
	protected override void Update()
	{
		base.Update();

		if(IsEnable())
		{
			// Checked only while the menu is enabled. A null or changed ID calls Terminate, so an
			// outdated product is never left on screen.
			if((mProductID == null) || (mProductID != Player.GetMyself().GetNextProductID()))
			{
				Terminate();
			}
		}
	}

	/*
	 * ボタンが押されたフラグをオフにする
	 */
	private void LateUpdate()
	{
		mIsPressedInFrame = false;
	}
}
