/*
 * Serializable data for one day's reward: an ID that selects its message text, and the energy or
 * item grants it pays out.
 */
using System;

[Serializable]
public class DailyBonus {
    public int ID;
    public Bonus[] Bonuses;

    [Serializable]
    public class Bonus {
        public BonusType BonusType;
        public int BonusID;
        public int BonusCount;
    }

    public string GetMessage()
    {
        return DailyBonuses.GetMessage(this.ID);
    }
}
