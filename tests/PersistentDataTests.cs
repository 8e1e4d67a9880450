/*
 * Checks the save data's own rules on a fresh save: unlocks and the collection achievements they
 * trigger, drawing story opponents and judging a chapter, the vibration flag surviving a save and
 * load, and the penalty for days away.
 */
using System;
using System.Linq;
using Extensions.System;
using WelbeVo;
using Xunit;

public class PersistentDataTests : Game
{
    static OWPersistentData NewSave()
    {
        OWDataStorage.Instance.NewData();
        return Saved;
    }

    static bool Unlocked(string identifier) => PriledexUnit.Achievements.Current.IsAchievementUnlocked(identifier);

    [Fact]
    public void UnlocksAreKeptOnceAndCollectionsGiveTheirAchievements()
    {
        var data = NewSave();
        // Ten distinct unlocks plus a repeat leave 11 entries, so the repeat adds nothing and one
        // entry is already in a new save; the achievement waits for the eleventh glove.
        for (int gloves = 1; gloves <= 10; gloves++) data.UnlockGloves(gloves);
        data.UnlockGloves(10);
        Assert.Equal(11, data.unlockedGloves.Length);
        Assert.False(Unlocked("ACHIEVEMENT_ID_GLOVES_COLLECTION"));
        data.UnlockGloves(11);
        Assert.True(Unlocked("ACHIEVEMENT_ID_GLOVES_COLLECTION"));

        // Pants complete at 15 and characters at 18, each achievement unlocking only with the last
        // item.
        for (int pants = 1; pants <= 14; pants++) data.UnlockPants(pants);
        Assert.False(Unlocked("ACHIEVEMENT_ID_PANTS_COLLECTION"));
        data.UnlockPants(15);
        Assert.True(Unlocked("ACHIEVEMENT_ID_PANTS_COLLECTION"));

        for (int boxer = 1; boxer <= 17; boxer++) data.UnlockCharacter(boxer);
        Assert.False(Unlocked("ACHIEVEMENT_ID_ALL_CHARACTERS"));
        data.UnlockCharacter(18);
        Assert.True(Unlocked("ACHIEVEMENT_ID_ALL_CHARACTERS"));
        Assert.True(data.IsCharacterUnlocked(18));
        Assert.False(data.IsCharacterUnlocked(19));
    }

    [Theory]
    [InlineData(0)]
    [InlineData(8)]
    public void StoryOpponentsAreDistinctAndInTheirRanges(int prestige)
    {
        var data = NewSave();
        data.prestige = prestige;
        // Twenty draws check that the five foes differ and that slot i falls between 1+2i and
        // 5+2i+prestige, capped at 19: slot 4 gets 9–13 at prestige 0 and 9–19 at prestige 8.
        for (int draw = 0; draw < 20; draw++)
        {
            data.GenerateNewStoryChapterFights();
            var foes = data.storyFights.Select(f => f.foeCharacterIdentifier).ToArray();
            Assert.Equal(5, foes.Distinct().Count());
            for (int i = 0; i < 5; i++) Assert.InRange(foes[i], 1 + 2 * i, Math.Min(5 + 2 * i + prestige, 19));
        }
        Assert.Equal(data.storyFights[0].foeCharacterIdentifier, data.GetCurrentFoeIdentifier());
        Assert.False(data.IsStoryChapterCompletedSuccessfully());

        // A winner of 2 in the first fight fails the chapter. After the almost-finished state the
        // current foe is expected to be 5, and a winner of 1 in the last fight is expected to both
        // complete the chapter and clear the failure.
        data.storyFights[0].winner = 2;
        Assert.True(data.IsStoryChapterFailed());
        data.SetChampionshipAlmostFinishedState();
        Assert.Equal(5, data.GetCurrentFoeIdentifier());
        data.storyFights[4].winner = 1;
        Assert.True(data.IsStoryChapterCompletedSuccessfully());
        Assert.False(data.IsStoryChapterFailed());
    }

    [Fact]
    public void VibrationSwitchedOffIsKeptThroughTheSaveFile()
    {
        NewSave().isVibrationEnabled = false;
        OWDataStorage.Instance.Save();
        OWDataStorage.Instance.Load();
        Assert.False(Saved.isVibrationEnabled);
    }

    [Fact]
    public void ADayAwayDecaysStatsOnceAndRechargesTrainings()
    {
        var data = NewSave();
        data.strengthExperience = 5;
        data.availableStrengthTrainings = 0;
        // Three days away are expected to take strength from 5 to 0, leave agility at 15 and
        // refill strength trainings to 3.
        data.lastExpiriencePenaltyTimeStamp = DateTime.UtcNow.AddDays(-3).ToUnixMillisecs();
        data.CheckTimeForExperiencePenalty();
        Assert.Equal(0, data.strengthExperience);
        Assert.Equal(15, data.agilityExperience);
        Assert.Equal(3, data.availableStrengthTrainings);

        data.availableStrengthTrainings = 1;
        // 23 hours is under a day, so the experience and the trainings are expected to stay as
        // they are.
        data.lastExpiriencePenaltyTimeStamp = DateTime.UtcNow.AddHours(-23).ToUnixMillisecs();
        data.CheckTimeForExperiencePenalty();
        Assert.Equal(15, data.agilityExperience);
        Assert.Equal(1, data.availableStrengthTrainings);
    }
}
