using UnityEngine;
using System;

/// <summary>
/// Holds the boost items from XML and saves their owned counts, use flags and use counts under
/// the "ITEM" key, one section per item ("Item_001"). Changes are written by the callers' saves.
/// </summary>
public class Items : ST_XMLSingleton<Items>, ST_ISaveLoad {
    private const string KEY = "ITEM";
    private const string FORMAT_ITEM_PREFIX = "Item_{0:000}";
    private const string KEY_POSSESS_COUNT = "PossessCount";
    private const string KEY_USE = "Use";
    private const string KEY_USE_COUNT = "UseCount";
    public Item[] List;

    void ST_ISaveLoad.Load(ST_GameData iGameData) {
        // Every value is set, so a reset (an empty section) brings back none owned and none
        // selected.
        foreach (Item aItem in List) {
            string aSection = string.Format(FORMAT_ITEM_PREFIX, (int)aItem.ID);
            aItem.SetPossessCount(iGameData.GetInt(aSection, KEY_POSSESS_COUNT, 0));
            aItem.SetUse(iGameData.GetBool(aSection, KEY_USE, false));
            aItem.SetUseCount(iGameData.GetInt(aSection, KEY_USE_COUNT, 0));
        }
    }

    void ST_ISaveLoad.Save(ST_GameData iGameData) {
        foreach (Item aItem in List) {
            string aSection = string.Format(FORMAT_ITEM_PREFIX, (int)aItem.ID);
            iGameData.SetInt(aSection, KEY_POSSESS_COUNT, aItem.GetPossessCount());
            iGameData.SetBool(aSection, KEY_USE, aItem.IsUse());
            iGameData.SetInt(aSection, KEY_USE_COUNT, aItem.GetUseCount());
        }
    }

    void ST_ISaveLoad.ResetBegin(ST_GameData iGameData) {}

    void ST_ISaveLoad.ResetEnd(ST_GameData iGameData) {}

    /// <summary>
    /// The item with the ID, or null when there is none (ItemID.NONE included).
    /// </summary>
    public Item GetItem(ItemID iID) {
        foreach (Item aItem in List) {
            if (aItem.ID == iID) {
                return aItem;
            }
        }
        return null;
    }

    /// <summary>
    /// All items in XML order.
    /// </summary>
    public Item[] GetItems() {
        return List;
    }

    protected override void Initialize() {
        if (List == null) {
            List = new Item[0];
        }
        ST_Singleton<ST_GameData>.GetInstance().Register(KEY, this);
    }
}
