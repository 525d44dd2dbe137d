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
        ST_Singleton<ST_GameData>.GetInstance().Save();

        aRun.Start();
        Assert.True(ST_Singleton<Game>.GetInstance().IsLanguageQuestion());
        Assert.True(ST_Singleton<Game>.GetInstance().IsShapeChange());
        Assert.False(ST_Singleton<Game>.GetInstance().IsClear());
        aLevel = ST_Singleton<Stages>.GetInstance().GetStage(1).GetLevel(2);
        Assert.True(aLevel.IsUnlocked() && aLevel.IsClear());
        Assert.Equal(2600, aLevel.GetScore());
        Assert.False(ST_Singleton<Stages>.GetInstance().GetStage(1).GetLevel(3).IsUnlocked());
        Assert.Equal(3, ST_Singleton<EnergyManager>.GetInstance().GetEnergy());
        Assert.Equal(4200, Player.GetMyself().GetHighScore());
    }
}
