/*
 * Shows the store: places anchors around the ad banner, fills the product slots, and opens
 * Menu_PurchaseItem for a product button. The restore button asks a yes/no question and sets
 * mRestoreRequest; OnDialogFinish calls RestoreTransactions only when that flag is set and YES was
 * chosen. mIsPressedInFrame starts true in Awake and BringIn, so presses in the frame the store
 * opens are ignored, and LateUpdate clears it.
 */
using UnityEngine;

/// <summary>
/// ストア
/// </summary>
public class Menu_Store : Menu_Purchase
{
	private const string PRODUCT_PREFIX = "Product_";

	public Transform[] AnchorTops;
	public Transform[] AnchorCenters;
	/// <summary>
	/// Paired by index with Products.GetProducts(); null slots are skipped.
	/// </summary>
	public UI_Product[] ProductArray;

	// 押されました
	private bool mIsPressedInFrame;

	// リストア状態
	private bool mRestoreRequest;


	// Public Methods ---------------------------------------------


	public override void UpdateStatus()
	{
		ST_UIManager.Parameters rParam = ST_Singleton<ST_Core>.GetInstance().UIManagerParameters;
		bool rIsDisable = ST_Singleton<Game>.GetInstance().IsDisableAds();

		float rAnchorY = rParam.BasedResolution.y * 0.5f;
		rAnchorY -= rIsDisable ? 0.0f : rParam.AdViewSize.y;

		foreach(Transform rAnchor in AnchorTops)
		{
			Vector3 rPosition = rAnchor.localPosition;
			rPosition.y = rAnchorY;
			rAnchor.localPosition = rPosition;
		}

		// Center anchors move down by half the banner height, so a banner of 100 gives -50, and 0
		// when ads are disabled.
		rAnchorY = (rIsDisable ? 0.0f : rParam.AdViewSize.y) * -0.5f;

		foreach (Transform rAnchor in AnchorCenters)
		{
			Vector3 rPosition = rAnchor.localPosition;
			rPosition.y = rAnchorY;
			rAnchor.localPosition = rPosition;
		}

		
		foreach (UI_Product rProduct in ProductArray)
		{
			if(rProduct != null)
			{
				rProduct.UpdateStatus();
			}
		}
	}

	public override bool OnButtonPressed(STEZ_ButtonAction iButton)
	{
		ST_SceneManager rSceneManager = ST_Singleton<ST_SceneManager>.GetInstance();
		ST_GameStrings rGameStrings = ST_Singleton<ST_GameStrings>.GetInstance();
		ST_UIManager rUIManager = ST_Singleton<ST_UIManager>.GetInstance();
		Products rProducts = ST_Singleton<Products>.GetInstance();

		if (rSceneManager.IsChangeScene()) return false;
		if (IsTerminate()) return false;
		if (!IsEnable()) return false;
		if (mIsPressedInFrame) return false;

		// 商品ボタン
		if(iButton.IsParameter<Product>())
		{
			Product rProduct = iButton.GetParameter<Product>();
			if (rProduct != null)
			{
				Menu_PurchaseItem rMenu = rUIManager.GetMenu<Menu_PurchaseItem>("Menu_PurchaseItem", true);
				rMenu.SetUp(rProduct.GetItem());
				rUIManager.BootMenu(rMenu.name, this);
			}
			mIsPressedInFrame = true;
			return true;
		}

		// リストア
		if (iButton.name == "Restore")
		{
			// Restore is refused with a message while purchasing is unavailable or a purchase is
			// in progress.
			if (rProducts.IsPurchase() == false)
			{
				rUIManager.BootCommonDialogOK(gameObject, rGameStrings.GetString("Store_PurchaseLimited"));
			}
			else if (rProducts.IsPurchaseProcess())
			{
				rUIManager.BootCommonDialogOK(gameObject, rGameStrings.GetString("Store_PurchaseProcess"));
			}
			else
			{
				rUIManager.BootCommonDialogYesNo(gameObject, rGameStrings.GetString("Store_RestoreQuestion"));
				
				mRestoreRequest = true;
			}
			mIsPressedInFrame = true;
			return true;
		}

		// Other buttons go to Menu_Purchase, and the frame flag is set only when that class
		// handled them.
		if(base.OnButtonPressed(iButton))
		{
			mIsPressedInFrame = true;
			return true;
		}

		return false;
	}


	// Protected Methods ---------------------------------------------

	
	protected override void OnBack()
	{
		base.OnBack();
		
		mIsPressedInFrame = true;
	}

	protected override void BringIn(GameObject iResumeObject)
	{
		base.BringIn(iResumeObject);

		mIsPressedInFrame = true;
		mRestoreRequest = false;

		// アイテムの内容でUIを初期化
		Product[] rProducts = ST_Singleton<Products>.GetInstance().GetProducts();
		for (int rIndex = 0; rIndex < ProductArray.Length; rIndex++)
		{
			if (ProductArray[rIndex] == null) continue;
			// Product slots are filled by index, so the products array must be at least as long as
			// ProductArray.
			ProductArray[rIndex].SetUp(rProducts[rIndex]);
		}

		UpdateStatus();
	}

	// Private Methods ---------------------------------------------
	
	
	protected override void Awake()
	{
		base.Awake();

		mIsPressedInFrame = true;
		mRestoreRequest = false;
	}

	void LateUpdate()
	{
		mIsPressedInFrame = false;
	}

	protected override void OnDialogFinish(STEZ_Dialog iDialog)
	{
		// リストア
		ST_UIManager.Parameters rParam = ST_Singleton<ST_Core>.GetInstance().UIManagerParameters;
		// Only the restore question opened above is handled; the flag is cleared whatever the
		// answer.
		if(iDialog.name == rParam.Name_CommonDialog && mRestoreRequest)
		{
			if (iDialog.GetResult() == STEZ_Dialog.Button.YES)
			{
				ST_Singleton<ST_PurchaseManager>.GetInstance().RestoreTransactions();
			}

			mRestoreRequest = false;
		}
	}
}
