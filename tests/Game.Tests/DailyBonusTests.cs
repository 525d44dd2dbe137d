/*
 * Each test starts the game over a DB save section whose last bonus date lies iDays before today
 * with index iIndex, runs one frame, and reads what DailyBonuses then owes: a one-day gap
 * continues from the saved index, a longer gap restarts at 0, the same day owes nothing.
 */
using System;
using Xunit;

public class DailyBonusTests {
    private static DailyBonuses StartAfter(int iDays, int iIndex) {
        Run aRun = new Run();
        string aDate = DateTime.Now.Date.AddDays(-iDays).ToString();
        aRun.Saved("DB", "{\"LastDate\":\"" + aDate + "\",\"Count\":\"0\",\"Index\":\"" + iIndex + "\"}");
        aRun.Start();
        // One frame is run so that the start-up date check has happened before the singleton is
        // read.
        aRun.Frames(1);
        return ST_Singleton<DailyBonuses>.GetInstance();
    }

    [Fact]
    public void NextDayContinuesTheCycle() {
        DailyBonuses aBonuses = StartAfter(1, 2);
        Assert.Equal(1, aBonuses.GetPayableBonusCount());
        Assert.Equal(2, aBonuses.GetPayableBonusIndex());
        Assert.Equal(DateTime.Now.Date, aBonuses.GetLastBonusDate());
    }

    [Fact]
    public void GapRestartsTheCycle() {
        DailyBonuses aBonuses = StartAfter(3, 2);
        Assert.Equal(1, aBonuses.GetPayableBonusCount());
        Assert.Equal(0, aBonuses.GetPayableBonusIndex());
    }

    [Fact]
    public void SameDayOwesNothing() {
        DailyBonuses aBonuses = StartAfter(0, 2);
        Assert.Equal(0, aBonuses.GetPayableBonusCount());
    }
}
