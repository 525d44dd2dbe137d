/*
 * Shows how many of a store product's item the player owns. SetUp only stores the product;
 * UpdateStatus writes the localized count text, or clears it when there is no product or item.
 */
using UnityEngine;

public class UI_Product : STEZ_ButtonGroup {
	//==================================================
	// 変数(SerializeField)
	//==================================================
	
	// 所持数.
	public SpriteText Count;

	//==================================================
	// 関数(Public)
	//==================================================

	/// <summary>
	/// セットアップする.
	/// </summary>
	/// <param name="iProduct">プロダクト</param>
	public void SetUp(Product iProduct) {
		base.SetParameter<Product>(iProduct);
	}
	/// <summary>
	/// ステータスを更新する.
	/// </summary>
	public void UpdateStatus() {
		Product aProduct = GetParameter<Product>();
		Item aItem = aProduct != null ? aProduct.GetItem() : null;
		if (aItem == null) {
			// Count is optional, so both branches skip the text when it is not assigned.
			if (Count != null) {
				Count.Text = string.Empty;
			}
			return;
		}

		if (Count != null) {
			Count.Text = ST_Singleton<ST_GameStrings>.GetInstance().GetString("Store_PossessCount", aItem.GetPossessCount());
		}
	}
}
