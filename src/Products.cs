/*
 * Keeps the in-app product catalog and turns purchase-manager outcomes into queued records that
 * are saved and shown one at a time in a dialog. Initialize builds an ID lookup from the
 * serialized List, registers with game data under one key and subscribes a handler to each
 * purchase-manager event; Start then registers each product as consumable or non-consumable. Each
 * handler enqueues an ID/state pair, saves and tries to open a dialog. OpenPurchaseDialog, also
 * polled by Update while the queue is non-empty, dequeues one record, grants or reverses its
 * effect, saves and shows a localized message. Save and Load persist the queue, so records not yet
 * shown come back after a restart.
 */
using UnityEngine;

public class Products : ST_XMLSingleton<Products>, ST_ISaveLoad {
    /// <summary>
    /// GetName passes a string ID, and strings take no numeric format, so the 000 part is ignored
    /// and the ID goes in as written: ID "abc" gives "Product_Name_abc".
    /// </summary>
    private const string NAME_FORMAT = "Product_Name_{0:000}";

    /// <summary>
    /// Serialized product array; it feeds the ID map in Initialize and product registration in
    /// Start, and GetProducts returns this same array.
    /// </summary>
    public Product[] List;

    /// <summary>
    /// Built in Initialize with string.Empty as the invalid ID; GetProduct checks ContainsKey
    /// before indexing it.
    /// </summary>
    private ProductDictionary mProductMap;

    //---

    private const string KEY = "PRODUCT";

    /// <summary>
    /// Holds how many records Save wrote; each record sits under its own indexed key built from
    /// FORMAT_PURCHASE_PREFIX.
    /// </summary>
    private const string KEY_PURCHASE_COUNT = "PurchaseCount";

    /// <summary>
    /// One queued outcome; ProductID is empty for restore-transaction records, which carry no
    /// product.
    /// </summary>
    [System.Serializable]
    private class Purchase {
        public string ProductID;
        public string State;
    }

    [System.Serializable]
    private class ProductDictionary :
        ST_IdentifiableMap<string, Product> {
        public ProductDictionary(Product[] iList, string iInvalidID) :
            base(iList, iInvalidID) {
        }
    }

    [System.Serializable]
    private class PurchaseQueue : System.Collections.Generic.Queue<Purchase> {
    }

    /// <summary>
    /// Filled with the queue index: 0 gives "Purchase_000", 12 gives "Purchase_012"; indices above
    /// 999 simply grow to four digits.
    /// </summary>
    private const string FORMAT_PURCHASE_PREFIX = "Purchase_{0:000}";

    private const string KEY_PRODUCT_ID = "ID";
    private const string KEY_STATE = "State";

    /// <summary>
    /// These values are saved as record states and also appended to "Products_PurchaseMessage_" to
    /// pick the dialog text, so renaming one changes both the save data and the string key.
    /// </summary>
    private const string PURCHASE_STATE_SUCCEEDED = "Succeeded";
    private const string PURCHASE_STATE_CANCELLED = "Cancelled";
    private const string PURCHASE_STATE_REFUNDED = "Refunded";
    private const string PURCHASE_STATE_FAILED = "Failed";
    private const string PURCHASE_STATE_RESTORED = "Restored";
    private const string PURCHASE_STATE_RESTORE_SUCCEEDED = "RestoredSucceeded";
    private const string PURCHASE_STATE_RESTORE_FAILED = "RestoredFailed";

    private PurchaseQueue mPurchases;
    /// <summary>
    /// Starts false; queued records wait until SetOpenableDialog(true) is called.
    /// </summary>
    private bool mIsOpenableDialog;
    /// <summary>
    /// Set true in Initialize; while false, OpenPurchaseDialog shows nothing.
    /// </summary>
    private bool mIsOpenDialog;

    /// <summary>
    /// A missing count reads as 0; a record whose ID or state reads as null is dropped by
    /// EnqueuePurchase, so fewer records than the count may load. Loaded records go behind any
    /// already queued.
    /// </summary>
    void ST_ISaveLoad.Load(ST_GameData iGameData) {
        int purchase_count = iGameData.GetInt(KEY_PURCHASE_COUNT, 0);
        for (int i = 0; i < purchase_count; ++i) {
            string format_purchase_key = string.Format(FORMAT_PURCHASE_PREFIX, i);

            string product_id = iGameData.GetString(format_purchase_key, KEY_PRODUCT_ID,
                null);
            string state = iGameData.GetString(format_purchase_key, KEY_STATE,
                null);

            EnqueuePurchase(product_id, state);
        }
    }

    /// <summary>
    /// Enumerating a Queue walks head to tail without removing anything, so index 0 is the oldest
    /// record and Load re-enqueues them in the same order.
    /// </summary>
    void ST_ISaveLoad.Save(ST_GameData iGameData) {
        iGameData.SetInt(KEY_PURCHASE_COUNT, mPurchases.Count);

        int i = 0;
        foreach (var purchase in mPurchases) {
            string format_purchase_key = string.Format(FORMAT_PURCHASE_PREFIX, i);

            iGameData.SetString(format_purchase_key,
                KEY_PRODUCT_ID, purchase.ProductID);
            iGameData.SetString(format_purchase_key,
                KEY_STATE, purchase.State);

            ++i;
        }
    }

    void ST_ISaveLoad.ResetBegin(ST_GameData iGameData) {
    }

    void ST_ISaveLoad.ResetEnd(ST_GameData iGameData) {
    }

    public Product[] GetProducts() {
        return List;
    }

    /// <summary>
    /// Returns null for an unknown ID rather than throwing; callers use that null to skip a record.
    /// </summary>
    public Product GetProduct(string iID) {
        if(!mProductMap.ContainsKey(iID)) {
            return null;
        }

        return mProductMap[iID];
    }

    public bool IsPurchase() {
        return ST_PurchaseManager.GetInstance().IsPurchase();
    }

    public bool IsPurchaseProcess() {
        return ST_PurchaseManager.GetInstance().IsPurchasingProcess();
    }

    public void SetOpenableDialog(bool iIs) {
        mIsOpenableDialog = iIs;
    }

    public bool IsOpenableDialog()
    {
        return mIsOpenableDialog;
    }

    //---

    public static string GetName(string iID) {
        var strings = ST_GameStrings.GetInstance();

        return strings.GetString(
            string.Format(NAME_FORMAT, iID));
    }

    public static bool RequestPurchase(string iProductID) {
        return ST_PurchaseManager.GetInstance().RequestPurchase(iProductID);
    }

    //---

    protected override void Initialize() {
        // List must already be populated here, since the map is built from it.
        mProductMap = new ProductDictionary(List, string.Empty);

        mPurchases = new PurchaseQueue();
        mIsOpenableDialog = false;
        mIsOpenDialog = true;

        // Registering under KEY lets each handler's Save(KEY) write this object through
        // ST_ISaveLoad.Save.
        ST_GameData.GetInstance().Register(KEY, this);

        //---

        ST_PurchaseManager.PurchaseSucceededEvent +=
            new ST_Event<string>(OnPurchaseSucceeded);
        ST_PurchaseManager.PurchaseCancelledEvent +=
            new ST_Event<string>(OnPurchaseCancelled);
        ST_PurchaseManager.PurchaseRefundedEvent +=
            new ST_Event<string>(OnPurchaseRefunded);
        ST_PurchaseManager.PurchaseFailedEvent +=
            new ST_Event<string>(OnPurchaseFailed);
        ST_PurchaseManager.PurchaseRestoredEvent +=
            new ST_Event<string>(OnPurchaseRestored);
        ST_PurchaseManager.RestoreTransactionSucceededEvent +=
            new ST_Event(OnRestoreTransactionSucceeded);
        ST_PurchaseManager.RestoreTransactionFailedEvent +=
            new ST_Event(OnRestoreTransactionFailed);

        // The manager is enabled only after every handler is subscribed.
        ST_PurchaseManager.GetInstance().SetEnabled(true);
    }

    /// <summary>
    /// Products register only when RegisterProductBegin returns true; IsConsumable picks the
    /// registration call for each one.
    /// </summary>
    void Start() {
        var purchase_manager = ST_PurchaseManager.GetInstance();
        if(purchase_manager.RegisterProductBegin()) {
            foreach(var product in GetProducts()) {
                if(product.IsConsumable) {
                    purchase_manager.RegisterProduct_Consumable(product.ID);
                } else {
                    purchase_manager.RegisterProduct_NonConsumable(product.ID);
                }
            }
            purchase_manager.RegisterProductEnd();
        }
    }

    /// <summary>
    /// Only the live singleton disables the manager and unsubscribes, so destroying a duplicate
    /// instance leaves the active subscriptions in place. Removal with a new delegate works because
    /// delegates compare equal by target and method.
    /// </summary>
    void OnDestroy() {
        if(Products.GetInstance() != this) {
            return;
        }

        if(ST_PurchaseManager.GetInstance() != null) {
            ST_PurchaseManager.GetInstance().SetEnabled(false);
        }

        ST_PurchaseManager.PurchaseSucceededEvent -=
            new ST_Event<string>(OnPurchaseSucceeded);
        ST_PurchaseManager.PurchaseCancelledEvent -=
            new ST_Event<string>(OnPurchaseCancelled);
        ST_PurchaseManager.PurchaseRefundedEvent -=
            new ST_Event<string>(OnPurchaseRefunded);
        ST_PurchaseManager.PurchaseFailedEvent -=
            new ST_Event<string>(OnPurchaseFailed);
        ST_PurchaseManager.PurchaseRestoredEvent -=
            new ST_Event<string>(OnPurchaseRestored);
        ST_PurchaseManager.RestoreTransactionSucceededEvent -=
            new ST_Event(OnRestoreTransactionSucceeded);
        ST_PurchaseManager.RestoreTransactionFailedEvent -=
            new ST_Event(OnRestoreTransactionFailed);
    }

    /// <summary>
    /// Every handler follows the same order: enqueue, save so the outcome is kept even if it is
    /// never shown, then try to show it.
    /// </summary>
    private void OnPurchaseSucceeded(string iProductID) {
        EnqueuePurchase(iProductID, PURCHASE_STATE_SUCCEEDED);

        ST_GameData.GetInstance().Save(KEY);

        OpenPurchaseDialog();
    }

    private void OnPurchaseCancelled(string iProductID) {
        EnqueuePurchase(iProductID, PURCHASE_STATE_CANCELLED);

        ST_GameData.GetInstance().Save(KEY);

        OpenPurchaseDialog();
    }

    private void OnPurchaseRefunded(string iProductID) {
        EnqueuePurchase(iProductID, PURCHASE_STATE_REFUNDED);

        ST_GameData.GetInstance().Save(KEY);

        OpenPurchaseDialog();
    }

    private void OnPurchaseFailed(string iProductID) {
        EnqueuePurchase(iProductID, PURCHASE_STATE_FAILED);

        ST_GameData.GetInstance().Save(KEY);

        OpenPurchaseDialog();
    }

    private void OnPurchaseRestored(string iProductID) {
        EnqueuePurchase(iProductID, PURCHASE_STATE_RESTORED);

        ST_GameData.GetInstance().Save(KEY);

        OpenPurchaseDialog();
    }

    private void OnRestoreTransactionSucceeded() {
        // string.Empty rather than null, since EnqueuePurchase drops nulls; these states never
        // look up a product.
        EnqueuePurchase(string.Empty, PURCHASE_STATE_RESTORE_SUCCEEDED);

        ST_GameData.GetInstance().Save(KEY);

        OpenPurchaseDialog();
    }

    private void OnRestoreTransactionFailed() {
        EnqueuePurchase(string.Empty, PURCHASE_STATE_RESTORE_FAILED);

        ST_GameData.GetInstance().Save(KEY);

        OpenPurchaseDialog();
    }

    private void EnqueuePurchase(string iProductID, string iState) {
        // Null input, such as a missing value read by Load, is ignored rather than queued.
        if(iProductID == null || iState == null) {
            return;
        }

        var purchase = new Purchase();

        purchase.ProductID = iProductID;
        purchase.State = iState;

        mPurchases.Enqueue(purchase);
    }

    private void OpenPurchaseDialog() {
        if(!mIsOpenableDialog) {
            return;
        }

        if(!mIsOpenDialog) {
            return;
        }

        if (mPurchases.Count == 0) {
            return;
        }

        var ui_manager = ST_UIManager.GetInstance();
        // Only one purchase dialog at a time; the record stays queued and Update retries on a
        // later frame.
        if(ui_manager.IsBootPurchaseDialog()) {
            return;
        }

        // The record is removed before the lookup, so a record whose product is unknown is
        // discarded at the return below, with no dialog shown.
        var purchase = mPurchases.Dequeue();
        var product = (Product)null;

        // Restore-transaction results have no product, so product stays null and the message is
        // not formatted.
        if(purchase.State == PURCHASE_STATE_RESTORE_SUCCEEDED) {
        } else if(purchase.State == PURCHASE_STATE_RESTORE_FAILED) {
        } else {
            product = GetProduct(purchase.ProductID);
            if(product == null) {
                return;
            }

            // A restored purchase (an owned non-consumable) is given again, as a paid one is.
            if(purchase.State == PURCHASE_STATE_SUCCEEDED || purchase.State == PURCHASE_STATE_RESTORED) {
                PurchaseComplete(purchase.ProductID);
            } else if (purchase.State == PURCHASE_STATE_REFUNDED) {
                if(product.Type == ProductType.REMOVE_ADS) {
                    Game.GetInstance().SetDisableAds(false);
                } else if(product.Type == ProductType.HEAL_ENERGY) {
                    EnergyManager.GetInstance().AddEnergy(-5);
                } else if (product.Type == ProductType.SUPPORT_UFO) {
                    Player.GetMyself().SetPurchaseUFO(product.ID, false);
                } else {
                    Item item = null;
                    
                    switch(product.Type) {
                        case ProductType.SUBTRUCT_COLOR:
                            item = Items.GetInstance().GetItem(ItemID.SUBTRUCT_COLOR);
                            break;

                        case ProductType.STARTING_BOMB:
                            item = Items.GetInstance().GetItem(ItemID.STARTING_BOMB);
                            break;

                        case ProductType.STARTING_BLACK_HOLE:
                            item = Items.GetInstance().GetItem(ItemID.STARTING_BLACK_HOLE);
                            break;

                        case ProductType.VANISH_METEOR:
                            item = Items.GetInstance().GetItem(ItemID.VANISH_METEOR);
                            break;
                    }

                    if(item != null) {
                        item.AddPossessCount(-product.Count);
                    }
                }
            }

            ui_manager.UpdateStatusAll();
        }

        // The whole game data is saved after the effect is applied, so granted or removed items
        // are kept.
        ST_GameData.GetInstance().Save();

        ui_manager.UpdateStatusAll();

        var strings = ST_GameStrings.GetInstance();
        // The key comes from the state, for example "Products_PurchaseMessage_Refunded"; for
        // product records the product's name is then formatted into it.
        var message = strings.GetString("Products_PurchaseMessage_" + purchase.State);

        if(product != null) {
            message = string.Format(message, product.GetName());
        }

        ui_manager.BootPurchaseDialog(gameObject, message);
    }

    /// <summary>
    /// Grants a product by type. A type matching no branch or switch case leaves item null, so
    /// nothing is granted; an unknown ID also grants nothing.
    /// </summary>
    private void PurchaseComplete(string iProductID) {
        var product = GetProduct(iProductID);
        if(product == null) {
            return;
        }

        if(product.Type == ProductType.REMOVE_ADS) {
            Game.GetInstance().SetDisableAds(true);
        } else if(product.Type == ProductType.HEAL_ENERGY) {
            EnergyManager.GetInstance().AddEnergy(5);
        } else if(product.Type == ProductType.SUPPORT_UFO) {
            Player.GetMyself().SetPurchaseUFO(product.ID, true);
        } else {
            Item item = null;

            switch(product.Type) {
                case ProductType.SUBTRUCT_COLOR:
                    item = Items.GetInstance().GetItem(ItemID.SUBTRUCT_COLOR);
                    break;

                case ProductType.STARTING_BOMB:
                    item = Items.GetInstance().GetItem(ItemID.STARTING_BOMB);
                    break;

                case ProductType.STARTING_BLACK_HOLE:
                    item = Items.GetInstance().GetItem(ItemID.STARTING_BLACK_HOLE);
                    break;

                case ProductType.VANISH_METEOR:
                    item = Items.GetInstance().GetItem(ItemID.VANISH_METEOR);
                    break;
            }

            if(item != null) {
                item.AddPossessCount(product.Count);
            }
        }
    }

    /// <summary>
    /// Polls every frame while records wait, showing at most one per call, so queued records appear
    /// once the dialog becomes openable or the current one closes.
    /// </summary>
    void Update()
    {
        if (mPurchases.Count > 0)
        {
            OpenPurchaseDialog();
        }
    }
}
