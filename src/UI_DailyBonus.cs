/*
 * Shows one day of the daily bonus calendar as a star effect under StarLocator and an optional
 * sparkle under SelectedLocator. UpdateStatus compares the day's index with the payable index and
 * rebuilds an effect only when its state changes. It uses mIsActive, mIsSelected and mIsFirst to
 * remember what is shown, while Flash adds a one-off star effect. Awake leaves the index at -1
 * until SetUp assigns it.
 */
using UnityEngine;

// デイリーボーナスの日付
public class UI_DailyBonus : STEZ_ButtonGroup
{
    // 星表示の位置
    public Transform StarLocator;
    // 選択表示の位置
    public Transform SelectedLocator;
    // 基盤
    public GameObject Base;
    // 線
    public GameObject Line;

    // 日付インデックス
    private int mIndex;
    // 有効状態か
    private bool mIsActive;
    // 選択状態か
    private bool mIsSelected;
    // この画面で初登場だったか
    private bool mIsFirst;
    // 星のエフェクト
    private Transform mFlash;

    //============================================================
    // <T>日付インデックスを取得する。</T>
    //============================================================
    public int GetIndex()
    {
        return (mIndex);
    }
    
    //============================================================
    // <T>選択状態か取得する。</T>
    //============================================================
    public bool IsSelected()
    {
        return (mIsSelected);
    }
    
    //============================================================
    // <T>星を出しているか取得する。</T>
    //============================================================
    public bool IsFlash()
    {
        // The flash counts as shown while the stored reference compares unequal to null; Unity's
        // overloaded comparison treats a destroyed object as null.
        return (mFlash != null);
    }
    
    //============================================================
    // <T>セットアップする。</T>
    // <PARAM name="iIndex">日付インデックス</PARAM>
    //============================================================
    public void SetUp(int iIndex)
    {
        base.SetUp();
        mIndex = iIndex;
    }

    //============================================================
    // <T>星を出す。</T>
    //============================================================
    public void Flash()
    {
        // Repeated calls are ignored while the stored flash still exists.
        if (IsFlash())
        {
            return;
        }

        // The flash is created under StarLocator, the same parent that the star rebuild in
        // UpdateStatus clears.
        mFlash = ST_Singleton<ST_UIManager>.GetInstance().Create<Transform>("UI_Production_TwinklingStar03", StarLocator);
    }
    
    //============================================================
    // <T>状態を更新する。</T>
    //============================================================
    public void UpdateStatus(int iPayableIndex)
    {
        DailyBonuses dailyBonuses = ST_Singleton<DailyBonuses>.GetInstance();
        DailyBonus dailyBonus = dailyBonuses.GetDailyBonus(mIndex);

        // 日付が無い場合
        if (dailyBonus == null)
        {
            // A day with no bonus clears both effects and drops the selected flag, but leaves the
            // active and first flags as they were.
            ST_Unity.DestroyChildren(StarLocator);
            ST_Unity.DestroyChildren(SelectedLocator);
            mIsSelected = false;
            return;
        }

        // Days up to the payable index count as reached, and only the payable day is selected.
        // With a payable index of 2, days 0 and 1 are active, day 2 is active and selected, and
        // day 3 onward are inactive.
        bool isActive = (mIndex <= iPayableIndex);
        bool isSelected = (mIndex == iPayableIndex);
        
        // 状態の変化する時のみ更新
        if (isActive)
        {
            // The reached-day star is rebuilt only on the first update or when the day changes
            // from inactive to active; otherwise the existing effect is kept.
            if (mIsFirst || !mIsActive)
            {
                // 星には色が付く
                ST_Unity.DestroyChildren(StarLocator);
                ST_Singleton<ST_UIManager>.GetInstance().Create<Transform>("UI_Production_TwinklingStar02", StarLocator);
            }
        }
        else
        {
            // The unreached-day star likewise replaces the current one only on the first update or
            // when the day drops from active to inactive.
            if (mIsFirst || mIsActive)
            {
                // 星にはネットが付く
                ST_Unity.DestroyChildren(StarLocator);
                ST_Singleton<ST_UIManager>.GetInstance().Create<Transform>("UI_Production_TwinklingStar04", StarLocator);
            }
        }        
        if (isSelected)
        {
            // The sparkle is added only when the day becomes selected, so repeated updates do not
            // stack copies.
            if (!mIsSelected)
            {
                // その上にキラキラする
                ST_Singleton<ST_UIManager>.GetInstance().Create<Transform>("UI_Production_TwinklingStar01", SelectedLocator);
            }
        }
        else
        {
            ST_Unity.DestroyChildren(SelectedLocator);
        }

        mIsActive = isActive;
        mIsSelected = isSelected;
        // After the first update, effects change only on transitions.
        mIsFirst = false;
    }

    //===========================================================
    // <T>初期化中のフレーム更新で呼ばれます。</T>
    //===========================================================
    protected override void Awake()
    {
        base.Awake();
        mIndex = -1;
        mIsActive = false;
        mIsSelected = false;
        mIsFirst = true;
        mFlash = null;
    }
}
