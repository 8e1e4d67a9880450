using System;
using Extensions.System;
using UnityEngine;
using Xunit;

public class GameManagerTests : Game
{
    [Fact]
    public void ExperienceTableCountsLevelsFromRunningTotals()
    {
        var manager = GameManager.Instance;
        Assert.Equal(1, manager.ExperienceToStats(30));
        Assert.Equal(5, manager.ExperienceToNextLevel(30));
        Assert.Equal(0, manager.ExperienceToStats(0));
        Assert.Equal(0, manager.ExperienceToStats(int.MaxValue));
    }

    [Fact]
    public void TimeAwayRefillsEnergyUpToTen()
    {
        OWDataStorage.Instance.Load();
        Saved.currentEnergy = 2;
        Saved.remainingSecondsForEnergyRefill = 400;
        Saved.lastTimeStamp = DateTime.UtcNow.AddMinutes(-25).ToUnixMillisecs();
        GameManager.Instance.StartTimeTracking();
        Assert.Equal(6, Saved.currentEnergy);
        Assert.InRange(Saved.remainingSecondsForEnergyRefill, 99, 100);

        Saved.lastTimeStamp = DateTime.UtcNow.AddHours(-2).ToUnixMillisecs();
        GameManager.Instance.StartTimeTracking();
        Assert.Equal(10, Saved.currentEnergy);
    }

    [Fact]
    public void LiveRefillGivesTwoEveryTenMinutes()
    {
        OWDataStorage.Instance.Load();
        Saved.currentEnergy = 7;
        Saved.remainingSecondsForEnergyRefill = 600;
        var manager = GameManager.Instance;
        EngineHost.Advance(602f, 0.5f);
        Assert.Equal(9, Saved.currentEnergy);
        EngineHost.Advance(601f, 0.5f);
        Assert.Equal(10, Saved.currentEnergy);
    }
}
