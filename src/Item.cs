using UnityEngine;
using System;

/// <summary>
/// A boost item. ID and ProductID come from XML; the owned count, the use flag (selected for the
/// next round) and the use count are saved by Items.
/// </summary>
[Serializable]
public class Item {
    /// <summary>
    /// Owned counts stay within 0..9; Menu_Purchase refuses a purchase that would pass 9.
    /// </summary>
    private const int POSSESS_MAX = 9;
    private const string NAME_FORMAT = "Item_Name_{0:000}";
    private const string ENGLISH_NAME_FORMAT = "Item_EnglishName_{0:000}";
    private const string DESCRIPTION_FORMAT = "Item_Description_{0:000}";
    private const string PURCHASE_MESSAGE_FORMAT = "Item_PurchaseMessage_{0:000}";
    private const string TRACKING_LABEL_FORMAT = "Item_{0:000}";
    public ItemID ID;
    /// <summary>
    /// Store product that sells this item (Products.xml).
    /// </summary>
    public string ProductID;
    private int mPossessCount;
    private bool mIsUse;
    private int mUseCount;

    public string GetName() {
        return GetString(NAME_FORMAT);
    }

    /// <summary>
    /// The name in English whatever the language, for labels drawn in the English font.
    /// </summary>
    public string GetEnglishName() {
        return GetString(ENGLISH_NAME_FORMAT);
    }

    public string GetDescription() {
        return GetString(DESCRIPTION_FORMAT);
    }

    public string GetPurchaseMessage() {
        return GetString(PURCHASE_MESSAGE_FORMAT);
    }

    public void SetPossessCount(int iCount) {
        mPossessCount = Mathf.Clamp(iCount, 0, POSSESS_MAX);
    }

    public int GetPossessCount() {
        return mPossessCount;
    }

    /// <summary>
    /// Adds a signed amount; the result is held within 0..9.
    /// </summary>
    public void AddPossessCount(int iCount) {
        SetPossessCount(mPossessCount + iCount);
    }

    public void SetUse(bool iIs) {
        mIsUse = iIs;
    }

    public bool IsUse() {
        return mIsUse;
    }

    public void SetUseCount(int iCount) {
        mUseCount = Mathf.Max(iCount, 0);
    }

    public int GetUseCount() {
        return mUseCount;
    }

    public void AddUseCount(int iCount) {
        SetUseCount(mUseCount + iCount);
    }

    /// <summary>
    /// Reports one use to analytics, with the total uses so far as the value. Does nothing if the
    /// native singleton is absent.
    /// </summary>
    public void UseTracking() {
        Native aNative = ST_Singleton<Native>.GetInstance();
        if (aNative == null) {
            return;
        }
        aNative.EventTracking("GameStatus", "UseItem", string.Format(TRACKING_LABEL_FORMAT, (int)ID), (long)mUseCount);
    }

    private string GetString(string iFormat) {
        return ST_Singleton<ST_GameStrings>.GetInstance().GetString(string.Format(iFormat, (int)ID));
    }
}
