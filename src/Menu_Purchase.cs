/*
 * Provides the shared purchase checks for store menus. On boot it shows a dialog when purchasing
 * is not allowed, and OnDialogFinish closes the menu after that dialog if purchasing is still
 * unavailable. RequestPurchase runs its refusal checks in a fixed order and shows a message dialog
 * for the first one that fails. Only when every check passes does it ask ST_PurchaseManager to
 * buy.
 */
using UnityEngine;
using System.Collections;

//! 購入
public class Menu_Purchase : Menu_Shared {
	protected override void OnBootFinish() {
		base.OnBootFinish();

		ST_PurchaseManager aPurchaseManager = ST_Singleton<ST_PurchaseManager>.GetInstance();
		if (!aPurchaseManager.IsPurchase()) {			
			ST_UIManager aUIManager = ST_Singleton<ST_UIManager>.GetInstance();
			string lMessage = ST_Singleton<ST_GameStrings>.GetInstance().GetString("Store_PurchaseLimited");
			aUIManager.BootCommonDialogOK(gameObject, lMessage);
		}
	}

	protected virtual void OnDialogFinish(STEZ_Dialog iDialog) {
		ST_PurchaseManager aPurchaseManager = ST_Singleton<ST_PurchaseManager>.GetInstance();
		if (!aPurchaseManager.IsPurchase()) {
			Terminate();
		}
	}

	protected bool RequestPurchase(string iProductID, bool iIsRequestPurchase) {
		ST_PurchaseManager aPurchaseManager = ST_Singleton<ST_PurchaseManager>.GetInstance();

		ST_GameStrings aGameStrings = ST_Singleton<ST_GameStrings>.GetInstance();

		if (!aPurchaseManager.IsPurchase()) {
			BootCommonDialogOK(aGameStrings.GetString("Store_PurchaseLimited"));
			return false;
		}

		if (aPurchaseManager.IsPurchasingProcess()) {
			BootCommonDialogOK(aGameStrings.GetString("Store_PurchaseProcess"));
			return false;
		}

		Product lProduct = ST_Singleton<Products>.GetInstance().GetProduct(iProductID);
		
		// Ad removal is refused once ads are already disabled.
		if (lProduct.Type == ProductType.DISABLE_ADS) {
			if (ST_Singleton<Game>.GetInstance().IsDisableAds()) {
				BootCommonDialogOK(aGameStrings.GetString("Store_AlreadyPurchased"));
				return false;
			}
		}

		// Energy refills are allowed only while energy is 0 or below.
		if (lProduct.Type == ProductType.HEAL_ENERGY) {
			if (ST_Singleton<EnergyManager>.GetInstance().GetEnergy() > 0) {
				BootCommonDialogOK(aGameStrings.GetString("Store_EnergyNotEmpty"));
				return false;
			}
		}

		Item lItem = lProduct.GetItem();
		if (lItem != null) {
			// The held count plus the product's count may not exceed 9: holding 7 and buying 3
			// gives 10 and is refused, while 6 plus 3 is allowed.
			int lPossessItemCount = lItem.GetPossessCount() + lProduct.Count;
			if (lPossessItemCount > 9) {
				BootCommonDialogOK(aGameStrings.GetString("Store_TooManyPocket"));
				return false;
			}
		}

		// With iIsRequestPurchase false, only the checks run, and passing them returns true.
		bool lIsResult = iIsRequestPurchase ? aPurchaseManager.RequestPurchase(iProductID) : true;
		return lIsResult;
	}

	//! 簡単なメッセージダイアログを起動する（OK）
	private void BootCommonDialogOK(string iMessage) {
		StartCoroutine(BootCommonDialogOK_Process(iMessage));
	}

	//! @cond
	private IEnumerator BootCommonDialogOK_Process(string iMessage) {
		// Waits one frame, so the dialog boots on the next frame rather than inside the current
		// call.
		yield return null;

		ST_UIManager aUIManager = ST_Singleton<ST_UIManager>.GetInstance();
		aUIManager.BootCommonDialogOK(gameObject, iMessage);
	}
	//! @endcond
}
