/*
 * Starts the game over ENG save sections whose healing began a set number of minutes ago and reads
 * the energy after one frame, then checks how AddEnergy clamps on a fresh start and what it
 * returns.
 */
using System;
using Xunit;

public class EnergyTests {
    /// <summary>
    /// A local time iMinutes before now, written with DateTime's default ToString as the save's
    /// Time.
    /// </summary>
    private static string Since(double iMinutes) {
        return (DateTime.Now - TimeSpan.FromMinutes(iMinutes)).ToString();
    }

    [Fact]
    public void HealsOnePointEveryTwentyMinutes() {
        Run aRun = new Run();
        // 41 minutes at 20 a point heal two points, 1 to 3, and 1 minute of the next interval has
        // passed, so about 19 minutes, 1140 seconds, are left.
        aRun.Saved("ENG", "{\"Value\":\"1\",\"IsHealing\":\"True\",\"Time\":\"" + Since(41) + "\"}");
        aRun.Start();
        aRun.Frames(1);
        EnergyManager aEnergy = ST_Singleton<EnergyManager>.GetInstance();
        Assert.Equal(3, aEnergy.GetEnergy());
        // One minute of the third interval has passed.
        Assert.InRange(aEnergy.GetSeconds(), 1135.0f, 1145.0f);
    }

    [Fact]
    public void HealingStopsAtFive() {
        Run aRun = new Run();
        // 300 minutes would heal 15 points, but the count stops at 5 and healing ends.
        aRun.Saved("ENG", "{\"Value\":\"4\",\"IsHealing\":\"True\",\"Time\":\"" + Since(300) + "\"}");
        aRun.Start();
        aRun.Frames(1);
        Assert.Equal(5, ST_Singleton<EnergyManager>.GetInstance().GetEnergy());
        Assert.False(ST_Singleton<EnergyManager>.GetInstance().IsHealing());
    }

    [Fact]
    public void EnergyNeverPassesNinetyNine() {
        Run aRun = new Run();
        aRun.Start();
        EnergyManager aEnergy = ST_Singleton<EnergyManager>.GetInstance();
        // From a fresh 5, adding 200 adds only 94, up to 99; then nothing more fits, and adding
        // -500 returns -99, the whole 99 taken away.
        Assert.Equal(94, aEnergy.AddEnergy(200));
        Assert.Equal(99, aEnergy.GetEnergy());
        Assert.Equal(0, aEnergy.AddEnergy(int.MaxValue));
        Assert.Equal(-99, aEnergy.AddEnergy(-500));
    }
}
