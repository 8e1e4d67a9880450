/*
 * Checks GameManager's experience-to-level table and its energy refill, both the catch-up for time
 * spent away when tracking starts and the live refill while frames run. Energy values are set on
 * the loaded save and read back after the engine or the manager acts.
 */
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
        // 30 experience is expected to give level 1 with 5 still needed; int.MaxValue gives 0, not
        // the top level.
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
        // 25 minutes is 1500 s: 400 s finish the timer (2→4), 600 s more give 6, and the last 500
        // s leave 100 of the next 600.
        Saved.lastTimeStamp = DateTime.UtcNow.AddMinutes(-25).ToUnixMillisecs();
        GameManager.Instance.StartTimeTracking();
        Assert.Equal(6, Saved.currentEnergy);
        Assert.InRange(Saved.remainingSecondsForEnergyRefill, 99, 100);

        Saved.lastTimeStamp = DateTime.UtcNow.AddHours(-2).ToUnixMillisecs();
        GameManager.Instance.StartTimeTracking();
        Assert.Equal(10, Saved.currentEnergy);
    }

    [Fact]
    public void TimeAwayIsCountedOnceARunNotAgainOnTheNextMainMenu()
    {
        // The first load counts time away; the five minutes written afterwards must not be taken
        // off the timer again by the second load.
        Load("MainMenu", 2f);
        Saved.currentEnergy = 5;
        Saved.remainingSecondsForEnergyRefill = 500;
        Saved.lastTimeStamp = DateTime.UtcNow.AddMinutes(-5).ToUnixMillisecs();
        OWDataStorage.Instance.Save();
        Load("MainMenu", 1f);
        Assert.InRange(Saved.remainingSecondsForEnergyRefill, 498, 500);
    }

    [Fact]
    public void LiveRefillGivesTwoEveryTenMinutesOnceTheSaveIsThere()
    {
        // The refill starts with the GameManager, before a cloud save has answered.
        var manager = GameManager.Instance;
        EngineHost.Advance(1f);
        OWDataStorage.Instance.Load();
        Saved.currentEnergy = 7;
        Saved.remainingSecondsForEnergyRefill = 600;
        // One 600 s interval passes, so 7 becomes 9; the next one would give 11 but stops at the
        // cap of 10.
        EngineHost.Advance(602f, 0.5f);
        Assert.Equal(9, Saved.currentEnergy);
        EngineHost.Advance(601f, 0.5f);
        Assert.Equal(10, Saved.currentEnergy);
    }
}
