/*
 * Shows the confirmation screen for the product that disables ads, building on Menu_Purchase.
 * UpdateStatus re-centres the anchors and fills in the product name and message. Yes runs
 * RequestPurchase for ProductID, and No goes back. Update closes the menu as soon as ads are
 * reported disabled.
 */
using UnityEngine;

//! 購入（広告を非表示にする）
public class Menu_PurchaseDisableAds : Menu_Purchase {
	public string 				ProductID				= null;
					
	public Transform[]			AnchorCenters			= null;
					
	public SpriteText			Name					= null;
	public SpriteText			Message					= null;
	
	private bool				mIsPressedInFrame		= false;
	
	public override void UpdateStatus() {
		ST_UIManager.Parameters aUIParameters = ST_Singleton<ST_Core>.GetInstance().UIManagerParameters;
		bool aIsDisableAds = ST_Singleton<Game>.GetInstance().IsDisableAds();
		// Centre anchors move down by half the ad height while ads show, and sit at 0 once ads are
		// disabled.
		float lAnchorCenterY = (aIsDisableAds ? 0 : aUIParameters.AdViewSize.y) * -0.5f;
		foreach(Transform lAnchorCenter in AnchorCenters) {
			Vector3 lPosition = lAnchorCenter.localPosition;
			lPosition.y = lAnchorCenterY;
			lAnchorCenter.localPosition = lPosition;
		}
		
		ST_GameStrings aGameStrings = ST_Singleton<ST_GameStrings>.GetInstance();
		
		// The name is looked up from the product catalogue by ProductID on every status update.
		Product lProduct = ST_Singleton<Products>.GetInstance().GetProduct(ProductID);
		Name.Text = lProduct.GetName();
		Message.Text = aGameStrings.GetString("PurchaseDisableAds_Message");
	}
	
	public override bool OnButtonPressed(STEZ_ButtonAction iButton) {
		ST_SceneManager aSceneManager = ST_Singleton<ST_SceneManager>.GetInstance();
		if (aSceneManager.IsChangeScene()) {
			return false;
		}
		if (IsTerminate()) {
			return false;
		}
		if (!IsEnable()) {
			return false;
		}
		if (mIsPressedInFrame) {
			return false;
		}

		if (iButton.name == "Yes") {
			// The result is not used; any refusal is shown through a dialog inside
			// RequestPurchase.
			RequestPurchase(ProductID, true);
			
			mIsPressedInFrame = true;
			return true;
		}

		if (iButton.name == "No") { 
			// Routes through OnBack, so No and the back button share the same exit and both mark
			// the press.
			OnBack();
			
			mIsPressedInFrame = true;
			return true;
		}
		
		return base.OnButtonPressed(iButton);
	}
	
	protected override void OnBack() {
		base.OnBack();
		mIsPressedInFrame = true;
	}
	
	protected override void BringIn(GameObject iResumeObject) {
		base.BringIn(iResumeObject);
		
		mIsPressedInFrame = false;
		
		UpdateStatus();
	}

	///@cond
	// ==============================
	// MonoBehaviourMethod
	// ==============================
	protected override void Awake() {
		base.Awake();
		
		mIsPressedInFrame = false;
	}

	//! @cond
	protected override void Update() {
		base.Update();
		
		if (ST_Singleton<Game>.GetInstance().IsDisableAds()) {
			// Also marks this frame as pressed, so no button acts in the frame the menu starts
			// closing.
			Terminate();
			
			mIsPressedInFrame = true;
			return;
		}
	}

	void LateUpdate() {
		mIsPressedInFrame = false;
	}
	//! @endcond
	///@endcond
}
