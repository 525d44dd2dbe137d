using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// In-app purchases through the platform store. Products are registered between
/// RegisterProductBegin and RegisterProductEnd; RequestPurchase and RestoreTransactions start a
/// request, and the store's answers come on later frames as the static events, only while the
/// manager is enabled (answers wait in the store otherwise).
/// </summary>
public class ST_PurchaseManager : ST_Singleton<ST_PurchaseManager> {
    public static event ST_Event<string> PurchaseSucceededEvent;
    public static event ST_Event<string> PurchaseCancelledEvent;
    public static event ST_Event<string> PurchaseRefundedEvent;
    public static event ST_Event<string> PurchaseFailedEvent;
    public static event ST_Event<string> PurchaseRestoredEvent;
    public static event ST_Event RestoreTransactionSucceededEvent;
    public static event ST_Event RestoreTransactionFailedEvent;
    /// <summary>
    /// Registered products: true for consumable.
    /// </summary>
    private Dictionary<string, bool> mProducts;
    private bool mIsEnabled;
    private bool mIsRegistering;
    private bool mIsRegistered;
    /// <summary>
    /// The product whose purchase awaits its answer, or null.
    /// </summary>
    private string mPurchasing;
    private bool mIsRestoring;
    /// <summary>
    /// A restore that could not start; reported as failed on the next update.
    /// </summary>
    private bool mIsRestoreRefused;

    /// <summary>
    /// Whether purchases can be made: enabled, products registered and the store available.
    /// </summary>
    public bool IsPurchase() {
        return mIsEnabled && mIsRegistered && Store.IsAvailable();
    }

    /// <summary>
    /// Whether a purchase or restore awaits the store's answer.
    /// </summary>
    public bool IsPurchasingProcess() {
        return mPurchasing != null || mIsRestoring;
    }

    /// <summary>
    /// Starts buying a registered product. False when purchases are off, another request runs, or
    /// the product is unknown.
    /// </summary>
    public bool RequestPurchase(string iProductID) {
        if (!IsPurchase() || IsPurchasingProcess() || iProductID == null || !mProducts.ContainsKey(iProductID)) {
            return false;
        }
        mPurchasing = iProductID;
        Store.Purchase(iProductID, mProducts[iProductID]);
        return true;
    }

    /// <summary>
    /// Asks the store for owned products: PurchaseRestoredEvent for each, then
    /// RestoreTransactionSucceededEvent; RestoreTransactionFailedEvent if it cannot start.
    /// </summary>
    public void RestoreTransactions() {
        if (mIsRestoring) {
            return;
        }
        mIsRestoring = true;
        if (IsPurchase() && mPurchasing == null) {
            Store.Restore();
        } else {
            mIsRestoreRefused = true;
        }
    }

    public void SetEnabled(bool iIsEnabled) {
        mIsEnabled = iIsEnabled;
    }

    /// <summary>
    /// Opens a new product list; false while one is open or without a store.
    /// </summary>
    public bool RegisterProductBegin() {
        if (mIsRegistering || !Store.IsAvailable()) {
            return false;
        }
        mIsRegistering = true;
        mIsRegistered = false;
        mProducts.Clear();
        return true;
    }

    public void RegisterProduct_Consumable(string iProductID) {
        RegisterProduct(iProductID, true);
    }

    public void RegisterProduct_NonConsumable(string iProductID) {
        RegisterProduct(iProductID, false);
    }

    public void RegisterProductEnd() {
        if (!mIsRegistering) {
            return;
        }
        mIsRegistering = false;
        mIsRegistered = true;
    }

    protected override void Initialize() {
        mProducts = new Dictionary<string, bool>();
        mIsEnabled = false;
        mIsRegistering = false;
        mIsRegistered = false;
        mPurchasing = null;
        mIsRestoring = false;
        mIsRestoreRefused = false;
    }

    private void Update() {
        if (!mIsEnabled) {
            return;
        }
        if (mIsRestoreRefused) {
            mIsRestoreRefused = false;
            mIsRestoring = false;
            Raise(RestoreTransactionFailedEvent);
        }
        Store.Answer aAnswer;
        while (mIsEnabled && Store.TakeAnswer(out aAnswer)) {
            Dispatch(aAnswer);
        }
    }

    private void Dispatch(Store.Answer iAnswer) {
        string aProductID = iAnswer.ProductID;
        switch (iAnswer.Result) {
        case Store.Result.PAID:
            EndPurchase(aProductID);
            Raise(PurchaseSucceededEvent, aProductID);
            break;
        case Store.Result.UNPAID:
            EndPurchase(aProductID);
            Raise(PurchaseCancelledEvent, aProductID);
            break;
        case Store.Result.FAILED:
            EndPurchase(aProductID);
            Raise(PurchaseFailedEvent, aProductID);
            break;
        case Store.Result.REFUNDED:
            Raise(PurchaseRefundedEvent, aProductID);
            break;
        case Store.Result.RESTORED:
            Raise(PurchaseRestoredEvent, aProductID);
            break;
        case Store.Result.RESTORE_FINISHED:
            mIsRestoring = false;
            Raise(RestoreTransactionSucceededEvent);
            break;
        }
    }

    private void EndPurchase(string iProductID) {
        if (mPurchasing == iProductID) {
            mPurchasing = null;
        }
    }

    private void RegisterProduct(string iProductID, bool iIsConsumable) {
        if (!mIsRegistering) {
            Debug.LogWarning("ST_PurchaseManager: " + iProductID + " registered outside RegisterProductBegin/End.");
            return;
        }
        mProducts[iProductID] = iIsConsumable;
    }

    private static void Raise(ST_Event<string> iEvent, string iProductID) {
        if (iEvent != null) {
            iEvent(iProductID);
        }
    }

    private static void Raise(ST_Event iEvent) {
        if (iEvent != null) {
            iEvent();
        }
    }
}
