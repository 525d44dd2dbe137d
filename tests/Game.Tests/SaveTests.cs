/*
 * Checks that game state survives a save and a fresh start of the run. The first case sets flags,
 * one level's progress, energy and a high score, saves, starts again and reads everything back.
 * The second writes timed sections while the culture is Korean and reads them while it is US
 * English, so stored times must parse whatever the current region is.
 */
using System;
using System.Globalization;
using Xunit;

public class SaveTests {
    [Fact]
    public void ProgressSurvivesRestart() {
        Run aRun = new Run();
        aRun.Start();
        ST_Singleton<Game>.GetInstance().SetLanguageQuestion(true);
        ST_Singleton<Game>.GetInstance().SetShapeChange(true);
        Stage.Level aLevel = ST_Singleton<Stages>.GetInstance().GetStage(1).GetLevel(2);
        aLevel.SetUnlocked(true);
        aLevel.SetClear(true);
        aLevel.SetScore(2600);
        ST_Singleton<EnergyManager>.GetInstance().SetEnergy(3);
        Player.GetMyself().SetHighScore(4200);
        // The second Start reads back what this Save writes, so everything set above must be in
        // place before it.
        ST_Singleton<ST_GameData>.GetInstance().Save();

        aRun.Start();
        Assert.True(ST_Singleton<Game>.GetInstance().IsLanguageQuestion());
        Assert.True(ST_Singleton<Game>.GetInstance().IsShapeChange());
        Assert.False(ST_Singleton<Game>.GetInstance().IsClear());
        // Fetched again so the checks read the level as the second start holds it, not the object
        // changed above.
        aLevel = ST_Singleton<Stages>.GetInstance().GetStage(1).GetLevel(2);
        Assert.True(aLevel.IsUnlocked() && aLevel.IsClear());
        Assert.Equal(2600, aLevel.GetScore());
        // Clearing level 2 must not leave level 3 unlocked after the reload.
        Assert.False(ST_Singleton<Stages>.GetInstance().GetStage(1).GetLevel(3).IsUnlocked());
        Assert.Equal(3, ST_Singleton<EnergyManager>.GetInstance().GetEnergy());
        Assert.Equal(4200, Player.GetMyself().GetHighScore());
    }

    [Fact]
    public void SavedTimesReadTheSameAfterTheRegionChanges() {
        // CurrentCulture is per-thread state that later tests on this thread see, hence the
        // restore in finally.
        CultureInfo aCulture = CultureInfo.CurrentCulture;
        try {
            // Written by the game in one region: yesterday's bonus, a point healing since half an hour ago, energy sent to
            // Ann an hour ago.
            CultureInfo.CurrentCulture = new CultureInfo("ko-KR");
            Run aRun = new Run();
            // Concatenating a DateTime formats it with the current culture, so these times are
            // stored in Korean format.
            aRun.Saved("DB", "{\"LastDate\":\"" + DateTime.Now.Date.AddDays(-1) + "\",\"Count\":\"0\",\"Index\":\"2\"}",
                "ENG", "{\"Value\":\"1\",\"IsHealing\":\"True\",\"Time\":\"" + (DateTime.Now - TimeSpan.FromMinutes(30)) + "\"}",
                "RM", "{\"Count\":\"1\",\"000.FacebookID\":\"100000000000002\",\"000.RequestKind\":\"ENERGY_PRESENT\",\"000.SendTime\":\"" + (DateTime.Now - TimeSpan.FromHours(1)) + "\"}");
            aRun.Start();
            ST_Singleton<ST_GameData>.GetInstance().Save();

            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            aRun.Start();
            aRun.Frames(1);
            Assert.Equal(1, ST_Singleton<DailyBonuses>.GetInstance().GetPayableBonusCount());
            Assert.Equal(2, ST_Singleton<DailyBonuses>.GetInstance().GetPayableBonusIndex());
            // Thirty minutes of healing: one point at 20 minutes takes energy from 1 to 2, and the
            // next is 10 minutes away, so about 600 seconds remain, less the time the run has
            // taken.
            Assert.Equal(2, ST_Singleton<EnergyManager>.GetInstance().GetEnergy());
            Assert.InRange(ST_Singleton<EnergyManager>.GetInstance().GetSeconds(), 590.0f, 600.0f);
            Assert.True(ST_Singleton<RequestManager>.GetInstance().IsRequest("100000000000002", RequestKind.ENERGY_PRESENT));
        } finally {
            CultureInfo.CurrentCulture = aCulture;
        }
    }
}
