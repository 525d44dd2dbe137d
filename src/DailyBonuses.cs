/*
 * Tracks a daily login reward. The bonus table comes from XML. The last reward date, the number of
 * rewards due (0 or 1) and the position in the table are saved through the game data store. Update
 * checks the calendar date every frame: one day's gap makes a reward due, and a longer gap
 * restarts from the first entry. BootDailyBonusMenu opens the reward menu only when a reward is
 * due, and PayDailyBonus grants the current entry and advances.
 */
using UnityEngine;
using System;

public class DailyBonuses : ST_XMLSingleton<DailyBonuses>, ST_ISaveLoad {
    public DailyBonus[] List;

    private const int BONUS_COUNT_MAX = 1;

    private const string MESSAGE_FORMAT = "DailyBonus_Message_{0:000}";
    private const string BONUS_MENU_NAME = "Menu_DailyBonus";

#region ST_ISaveLoad
    private const string KEY = "DB";
    private const string KEY_LAST_DATE = "LastDate";
    private const string KEY_COUNT = "Count";
    private const string KEY_INDEX = "Index";

    private DateTime mLastBonusDate = DateTime.Now;
    private int mPayableBonusCount;
    private int mPayableBonusIndex;

    /// <summary>
    /// Missing keys fall back to one reward due at the first entry. The index is clamped against
    /// List, so List has to be loaded before this runs.
    /// </summary>
    void ST_ISaveLoad.Load(ST_GameData iGameData)
    {
        {
            this.SetPayableBonusCount(iGameData.GetInt(KEY_COUNT, BONUS_COUNT_MAX));
            this.SetPayableBonusIndex(iGameData.GetInt(KEY_INDEX, 0));
        }

        {
            string dateText = iGameData.GetString(KEY_LAST_DATE, string.Empty);

            if((dateText != null) && (dateText != string.Empty)){
                // Save writes the date in the round-trip form, which reads the same in any culture;
                // a date saved earlier in the current culture's form reads as before.
                this.SetLastBonusDate(DateTime.Parse(dateText));
            }
        }
    }

    void ST_ISaveLoad.Save(ST_GameData iGameData)
    {
        {
            iGameData.SetString(KEY_LAST_DATE, this.GetLastBonusDate().ToString("o", System.Globalization.CultureInfo.InvariantCulture));
        }

        {
            iGameData.SetInt(KEY_COUNT, this.GetPayableBonusCount());
            iGameData.SetInt(KEY_INDEX, this.GetPayableBonusIndex());
        }
    }

    void ST_ISaveLoad.ResetBegin(ST_GameData iGameData)
    {
    }

    void ST_ISaveLoad.ResetEnd(ST_GameData iGameData)
    {
    }
#endregion

    public DailyBonus[] GetDailyBonuses()
    {
        return this.List;
    }

    public DailyBonus GetDailyBonus(int iIndex)
    {
        return ((0 <= iIndex) && (iIndex < this.List.Length)) ? (this.List[iIndex]) : (null);
    }

    public void SetLastBonusDate(DateTime iDate)
    {
        this.mLastBonusDate = iDate;
    }

    public DateTime GetLastBonusDate()
    {
        return this.mLastBonusDate;
    }

    public void SetPayableBonusCount(int iCount)
    {
        this.mPayableBonusCount = Mathf.Clamp(iCount, 0, BONUS_COUNT_MAX);
    }

    public int GetPayableBonusCount()
    {
        return this.mPayableBonusCount;
    }

    public void SetPayableBonusIndex(int iIndex)
    {
        // Clamped into the table, so a saved index beyond a shortened table lands on its last
        // entry.
        this.mPayableBonusIndex = Mathf.Clamp(iIndex, 0, (this.List.Length - 1));
    }

    public int GetPayableBonusIndex()
    {
        return this.mPayableBonusIndex;
    }

    public static string GetMessage(int iID)
    {
        string key = string.Format(MESSAGE_FORMAT, iID);
        return ST_Singleton<ST_GameStrings>.GetInstance().GetString(key);
    }

    public bool BootDailyBonusMenu(GameObject iCaller)
    {
        if(this.GetPayableBonusCount() <= 0){
            return false;
        }
        return ST_Singleton<ST_UIManager>.GetInstance().BootMenu(BONUS_MENU_NAME, iCaller);
    }

    public DailyBonus PayDailyBonus()
    {
        // An index with no entry pays nothing, but the count and index below still advance.
        DailyBonus bonus = this.GetDailyBonus(this.GetPayableBonusIndex());

        if(bonus != null){
            foreach(DailyBonus.Bonus entry in bonus.Bonuses){
                switch(entry.BonusType){
                case BonusType.ENERGY:
                    ST_Singleton<EnergyManager>.GetInstance().AddEnergy(entry.BonusCount);
                    break;
                case BonusType.ITEM:
                    {
                        Item item = ST_Singleton<Items>.GetInstance().GetItem((ItemID)entry.BonusID);
                        if(item != null){
                            item.AddPossessCount(entry.BonusCount);
                        }
                    }
                    break;
                }
            }
        }

        // The count drops by one, floored at zero. The index moves on and wraps, so with seven
        // entries index 6 goes back to 0.
        this.mPayableBonusCount = Mathf.Max(this.mPayableBonusCount -= 1, 0);
        this.mPayableBonusIndex = (this.mPayableBonusIndex += 1) % this.List.Length;
        return bonus;
    }

    protected override void Initialize()
    {
        this.mLastBonusDate = this.GetNowDate();
        this.mPayableBonusCount = BONUS_COUNT_MAX;
        this.mPayableBonusIndex = 0;
        ST_Singleton<ST_GameData>.GetInstance().Register(KEY, this);
    }

    private void Update()
    {
        DateTime now = this.GetNowDate();
        // Both dates are midnight values, so TotalDays is whole. Example: last reward yesterday
        // gives 1, so one more reward becomes due and the index is kept; a gap of 3 days resets
        // the count and restarts at index 0.
        TimeSpan passage = (now - this.mLastBonusDate);
        int passageDays = (int)passage.TotalDays;

        // A same-day check, or a clock set back before the last date, changes nothing. The stored
        // date stays until a later day arrives.
        if(passageDays <= 0){
            return;
        }

        if(passageDays == 1){
            this.mPayableBonusCount = Mathf.Min(this.mPayableBonusCount += 1, BONUS_COUNT_MAX);
        }else{
            this.mPayableBonusCount = BONUS_COUNT_MAX;
            this.mPayableBonusIndex = 0;
        }

        this.mLastBonusDate = now;
        // Saved at once so the new date and count persist even if the game closes before another
        // save.
        ST_Singleton<ST_GameData>.GetInstance().Save(KEY);
    }

    private DateTime GetNowDate()
    {
        // Drops the time of day and uses the device's local clock.
        return DateTime.Now.Date;
    }
}
