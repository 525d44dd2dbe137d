/*
 * Shows one item button with the item's name, the owned count with an in-use check, or a plus
 * marker when none is owned. If the inspector sets an ID other than NONE, Start binds and draws
 * that item itself. Otherwise SetUp supplies the item, and UpdateStatus must then be called to
 * draw it.
 */
using UnityEngine;

// アイテム
public class UI_Item : STEZ_ButtonGroup
{
    // アイテム
    public ItemID ID;
    // ラベル
    public SpriteText Label;
    // 所持
    public GameObject Count;
    // 所持数
    public SpriteText CountValue;
    // 使用中
    public GameObject Check;
    // プラス
    public GameObject Plus;

    //===========================================================
    // <T>セットアップを行う。</T>
    // <PARAM name="iItem">アイテム</PARAM>
    //===========================================================
    public void SetUp(Item iItem)
    {
        SetParameter(iItem);
    }

    //===========================================================
    // <T>状態を更新する。</T>
    //===========================================================
    public void UpdateStatus()
    {
        Item item = GetParameter<Item>();
        
        if (item == null)
        {
            // Label is optional and is written only when it is assigned.
            if (Label != null)
            {
                Label.Text = string.Empty;
            }
            Count.SetActive(false);
            Check.SetActive(false);
            Plus.SetActive(false);
        }
        else
        {
            if (Label != null)
            {
                Label.Text = item.GetEnglishName();
            }
            int possessCount = item.GetPossessCount();
            // Owned items show the count, plus the check when in use; for example, 3 owned shows 3
            // and hides the plus. With a count of 0 or less, only the plus marker shows.
            if (possessCount > 0)
            {
                Count.SetActive(true);
                Check.SetActive(item.IsUse());
                Plus.SetActive(false);
                CountValue.Text = possessCount.ToString();
            }
            else
            {
                Count.SetActive(false);
                Check.SetActive(false);
                Plus.SetActive(true);
            }
        }
    }

    //===========================================================
    // <T>最初の描画で呼ばれます。</T>
    //===========================================================
    void Start()
    {
        if (ID != ItemID.NONE)
        {
            SetUp(ST_Singleton<Items>.GetInstance().GetItem(ID));
            UpdateStatus();
        }
    }
}
