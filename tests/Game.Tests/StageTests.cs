/*
 * Checks stage progress as a freshly started Run leaves it: only stage 1 level 1 open, stars that
 * follow the mission's score thresholds once a level is cleared, stage clear and star totals after
 * a recompute, and a debug unlock-all that is gone after a save and restart.
 */
using Xunit;

public class StageTests {
    /// <summary>
    /// Starts a new run before taking the Stages singleton, so every test reads the progress that
    /// this start produced.
    /// </summary>
    private static Stages Start() {
        Run aRun = new Run();
        aRun.Start();
        return ST_Singleton<Stages>.GetInstance();
    }

    [Fact]
    public void FirstRunOpensOnlyTheFirstLevel() {
        Stages aStages = Start();
        Assert.Equal(1, aStages.GetCurrent().ID);
        Assert.True(aStages.GetStage(1).IsUnlocked() && aStages.GetStage(1).GetLevel(1).IsUnlocked());
        Assert.False(aStages.GetStage(1).GetLevel(2).IsUnlocked());
        Assert.False(aStages.GetStage(2).IsUnlocked());
        Assert.Same(aStages.GetStage(1).GetLevel(1), aStages.GetLastUnlockedLevel());
    }

    [Fact]
    public void StarsFollowTheScoreOnceCleared() {
        Stage.Level aLevel = Start().GetStage(1).GetLevel(2);
        int[] aScores = aLevel.Mission.Scores;
        // Scored at the top threshold, Scores[2], the level still has 0 stars until it is cleared;
        // once cleared the same score gives 3, and Scores[1] gives 2.
        aLevel.SetScore(aScores[2]);
        Assert.Equal(0, aLevel.GetStar());
        aLevel.SetClear(true);
        Assert.Equal(3, aLevel.GetStar());
        aLevel.SetScore(aScores[1]);
        Assert.Equal(2, aLevel.GetStar());
        // A cleared level below the first threshold still earns one star.
        aLevel.SetScore(0);
        Assert.Equal(1, aLevel.GetStar());
    }

    [Fact]
    public void StageClearsWhenAllItsLevelsDo() {
        Stages aStages = Start();
        Stage aStage = aStages.GetStage(1);
        foreach (Stage.Level aLevel in aStage.Levels) {
            aLevel.SetClear(true);
            aLevel.SetStar(3);
        }
        // The clear and star totals below are read only after this recompute.
        aStages.UpdateClearAndStarCount();
        Assert.True(aStage.IsClear() && aStage.IsPerfect());
        Assert.Equal(1, aStages.GetClearCount());
        Assert.Equal(3 * aStage.Levels.Length, aStages.GetStarCount());
        // With stage 1 cleared, GetLast moves on to stage 2.
        Assert.Same(aStages.GetStage(2), aStages.GetLast());
    }

    [Fact]
    public void UnlockAllIsNotSavedAsProgress() {
        Run aRun = new Run();
        aRun.Start();
        // Unlock-all makes stage 4 report unlocked, but after Save and a second Start it is locked
        // again.
        ST_Singleton<ST_DebugManager>.GetInstance().SetUnlockAll(true);
        Assert.True(ST_Singleton<Stages>.GetInstance().GetStage(4).IsUnlocked());
        ST_Singleton<ST_GameData>.GetInstance().Save();
        aRun.Start();
        Assert.False(ST_Singleton<Stages>.GetInstance().GetStage(4).IsUnlocked());
    }
}
