/*
 * Shows a confirmation screen for buying one Item. SetUp stores the item, and BringIn then calls
 * UpdateStatus, which centres the anchors below the ad banner and fills the icon, name, pack
 * count, description and message from that item and its product. Yes calls RequestPurchase with
 * the item's product ID, No goes back, and other buttons fall through to the base menu.
 * mIsPressedInFrame is set on each handled press and cleared in LateUpdate, so only one press acts
 * per frame.
 */
using UnityEngine;

/// <summary>
/// アイテム購入画面クラス
/// </summary>
public class Menu_PurchaseItem : Menu_Purchase
{
	/// <summary>
	/// Centerアンカー
	/// </summary>
	public Transform[] AnchorCenters;
	
	/// <summary>
	/// Iconリソース
	/// </summary>
	public UI_Resource Icon;
	
	/// <summary>
	/// Nameテキスト
	/// </summary>
	public SpriteText Name;
	
	/// <summary>
	/// Countテキスト
	/// </summary>
	public SpriteText Count;
	
	/// <summary>
	/// Descriptionテキスト
	/// </summary>
	public SpriteText Description;
	
	/// <summary>
	/// Messageテキスト
	/// </summary>
	public SpriteText Message;

	private Item mItem;				// 購入予定のアイテム
	private bool mIsPressedInFrame;	// フレーム中ボタンが押されたか
	
	/*
	 * セットアップ
	 * @param Item iItem アイテム
	 */
	public void SetUp(Item iItem)
	{
		// Must be called before the menu is booted, because BringIn reads mItem through
		// UpdateStatus. Menu_Puzzle calls it just before BootMenu.
		mItem = iItem;
	}
	
	/*
	 * ボタンの配置などを更新
	 */
	public override void UpdateStatus()
	{
		ST_UIManager.Parameters uiParam = ST_Singleton<ST_Core>.GetInstance().UIManagerParameters;
		bool isDisableAds = ST_Singleton<Game>.GetInstance().IsDisableAds();

		// The centre offset is half the banner height, moved downward, or 0 when ads are disabled.
		float baseCenter = isDisableAds ? 0.0f : uiParam.AdViewSize.y;
		baseCenter *= -0.5f;
		foreach(Transform anchorCenter in AnchorCenters)
		{
			Vector3 position = anchorCenter.localPosition;
			position.y = baseCenter;
			anchorCenter.localPosition = position;
		}
		
		// With no item set, as after Awake, every text is cleared and the icon is reset.
		if(mItem == null)
		{
			Icon.Reset();
			Name.Text = string.Empty;
			Count.Text = string.Empty;
			Description.Text = string.Empty;
			Message.Text = string.Empty;
			return;
		}

		Product product = ST_Singleton<Products>.GetInstance().GetProduct(mItem.ProductID);
		Icon.Set((int)mItem.ID);
		Name.Text = mItem.GetName();
		// The count shown is the product's Count, not how many of the item the player owns.
		Count.Text = product.Count.ToString();
		Description.Text = mItem.GetDescription();
		Message.Text = mItem.GetPurchaseMessage();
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

		if(iButton.name == "Yes")
		{
			RequestPurchase(mItem.ProductID, true);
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
		// Marks the frame so a second event in the same frame cannot act on this closing menu.
		mIsPressedInFrame = true;
	}
	
	/*
	 * 入場
	 * @param GameObject 復帰する画面のオブジェクト
	 */
	protected override void BringIn(GameObject iResumeObject)
	{
		base.BringIn(iResumeObject);
		
		// Awake clears mItem only once. BringIn keeps whatever SetUp stored last.
		mIsPressedInFrame = false;

		UpdateStatus();
	}
	
	/*
	 * 開始
	 */
	protected override void Awake()
	{
		base.Awake();
		mItem = null;
		mIsPressedInFrame = false;
	}
	
	/*
	 * ボタンが押されたフラグをオフにする
	 */
	private void LateUpdate()
	{
		mIsPressedInFrame = false;
	}
}
