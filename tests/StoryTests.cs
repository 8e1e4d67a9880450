/*
 * Plays the story and survival modes end to end inside the hosted engine, then checks saved
 * progress, the screen shown, popups, scores and achievements. Most facts start from NewSave. They
 * then either load MainMenu and play through the screens, or decide a fight directly on a result
 * screen. Settle builds a standalone BattleStats without a fight scene, while FinishFight and
 * LoseFight use the result screen of the newest CustomBattleGUI. Score and Unlocked read
 * leaderboard and achievement state back through PriledexUnit. FightManager and Saved are static
 * and shared across facts, so each fact sets the fields it relies on before acting.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WelbeVo;
using Xunit;

public class StoryTests : Game
{
    /// <summary>
    /// Evaluated on every use, so after a screen change it returns the newly shown screen, not one
    /// captured earlier.
    /// </summary>
    static BaseScreen Screen => ScreenManager.Instance.CurrentScreen;

    /// <summary>
    /// Builds a five-fight chapter with foes 1 to 5, where the first `won` fights have winner 1 and
    /// the rest winner 0. For example, Fights(2) gives winners 1, 1, 0, 0, 0.
    /// </summary>
    static ScriptedFight[] Fights(int won) =>
        Enumerable.Range(0, 5).Select(i => new ScriptedFight { foeCharacterIdentifier = i + 1, winner = i < won ? 1 : 0 }).ToArray();

    static void NewSave()
    {
        // The flag is set after Load so the load cannot overwrite it. Nothing is saved here, so
        // facts that load a scene call Save themselves.
        OWDataStorage.Instance.Load();
        Saved.isTutorialDone = true;
    }

    /// <summary>The fight scene's result screen deciding a fight; leaving it goes back to MainMenu.</summary>
    static BattleStats Settle(FightType type, bool playerWon, bool leave = true)
    {
        // FightManager is static, so the type and a fresh three-round array are set before the
        // result screen is made and filled. This keeps values from an earlier fact from carrying
        // over.
        FightManager.fightType = type;
        FightManager.roundsData = new RoundData[3];
        var stats = Player.Wiring.Make<BattleStats>();
        // FillData receives the loser. On a win that is a non-playable object named Enemy, and on
        // a loss a playable one named Player. The object stays inactive, so it takes no part in
        // the frames the engine advances.
        var loser = new GameObject(playerWon ? "Enemy" : "Player");
        loser.SetActive(false);
        var character = loser.AddComponent<Character>();
        character.IsPlayable = !playerWon;
        stats.FillData(character);
        // With leave false the caller can inspect the screen, such as nextButton, before leaving.
        // Otherwise the result gets a second, the fight-menu button is clicked, and three seconds
        // pass for the scene change.
        if (leave)
        {
            EngineHost.Advance(1f, 0.05f);
            stats.OnFightMenuButtonClicked();
            EngineHost.Advance(3f, 0.05f);
        }
        return stats;
    }

    static long Score()
    {
        // The result is returned right after the request, so only a callback invoked during
        // RetrieveOwnScore changes it. Otherwise, or on failure, the method returns -1.
        long result = -1;
        PriledexUnit.Leaderboards.Current.RetrieveOwnScore((isSuccess, score) => result = isSuccess ? score.Score : -1);
        return result;
    }

    static bool Unlocked(string identifier) => PriledexUnit.Achievements.Current.IsAchievementUnlocked(identifier);

    /// <summary>The fight scene's end: the result screen decides the fight on the scene's boxers, then its fight-menu button.</summary>
    static void FinishFight(bool playerWon)
    {
        // The result screen is activated by hand before FillData gets the losing boxer: the enemy
        // on a win, the player on a loss.
        var gui = Newest<CustomBattleGUI>();
        gui.BattleStats.gameObject.SetActive(true);
        gui.BattleStats.FillData(playerWon ? gui.Enemy : gui.Player);
        EngineHost.Advance(1f, 0.05f);
        EngineHost.Press(GameObject.Find("FightMenuButton"));
        EngineHost.Advance(3f, 0.05f);
    }

    /// <summary>An idle player is knocked out or loses on points: the scene shows its result screen.</summary>
    static void LoseFight()
    {
        var gui = Newest<CustomBattleGUI>();
        // Polls in half-second steps, at most 300 times (150 s of game time), until the result
        // screen becomes active after a knockout or a decision on points.
        for (int i = 0; i < 300 && !gui.BattleStats.gameObject.activeInHierarchy; i++) EngineHost.Advance(0.5f, 0.05f);
        EngineHost.Advance(1f, 0.05f);
        // The result screen's lose part must be showing before the fight-menu button is pressed.
        Assert.True(Part("lose", gui.BattleStats).activeSelf);
        EngineHost.Press(GameObject.Find("FightMenuButton"));
        EngineHost.Advance(3f, 0.05f);
    }

    static GameObject Part(string field, Component owner) => Player.Wiring.Get<GameObject>(owner, field);

    /// <summary>
    /// GetComponentsInChildren skips inactive children by default, so only visible labels are
    /// matched, each by its whole text.
    /// </summary>
    static string[] Texts(Component root) => root.GetComponentsInChildren<TMPro.TextMeshProUGUI>().Select(t => t.text).ToArray();

    [Fact]
    public void StoryChapterIsChosenHealedAndFoughtThroughTheFightScene()
    {
        NewSave();
        // The medikit is saved before loading so it is present once MainMenu is loaded.
        Saved.currentMedikits = 1;
        OWDataStorage.Instance.Save();
        Load("MainMenu", 2f);
        ScreenManager.Instance.ShowScreen<StorySelectionScreen>();
        EngineHost.Advance(1f, 0.05f);
        var chapters = Screen.GetComponentsInChildren<ChapterDisplay>();
        // On a new save only the first of five chapters is available, and the other four show the
        // locked icon.
        Assert.Equal(new[] { true, false, false, false, false }, chapters.Select(c => Part("availableEffect", c).activeSelf));
        Assert.All(chapters.Skip(1), c => Assert.True(Part("lockedIcon", c).activeSelf));
        // Pressing a locked chapter neither highlights it nor enables continue, while pressing the
        // first chapter highlights it.
        EngineHost.Press(chapters[2].gameObject);
        Assert.False(Part("selectionHighlight", chapters[2]).activeSelf);
        Assert.False(Player.Wiring.Get<UnityEngine.UI.Button>(Screen, "continueButton").interactable);
        EngineHost.Press(chapters[0].gameObject);
        Assert.True(Part("selectionHighlight", chapters[0]).activeSelf);
        Call("StorySelectionScreen", "OnContinueButtonClicked");
        EngineHost.Advance(1f, 0.05f);

        Assert.IsType<StoryProgressScreen>(Screen);
        // Choosing a chapter fills five story fights. Two opponent displays show: the first foe's
        // name, then UNKNOWN. Texts index 1 is each display's second label.
        Assert.Equal(5, Saved.storyFights.Length);
        var foe = GameManager.Get<BoxerManager>().GetBoxer(Saved.storyFights[0].foeCharacterIdentifier).BoxerDefinition;
        Assert.Equal(new[] { foe.CharacterName, "UNKNOWN" }, Screen.GetComponentsInChildren<StoryOpponentDisplay>().Select(d => Texts(d)[1]));
        Assert.Contains("100%", Texts(Screen));
        // A medikit heals to the maximum here, so 80 becomes 100 and the only medikit is spent.
        // With none left, a second use keeps 50 and opens the resource popup.
        Saved.storyHealth = 80;
        Call("StoryProgressScreen", "OnUseMedikitButtonClicked");
        Assert.Equal(100, Saved.storyHealth);
        Assert.Equal(0, Saved.currentMedikits);
        Saved.storyHealth = 50;
        Call("StoryProgressScreen", "OnUseMedikitButtonClicked");
        Assert.Equal(50, Saved.storyHealth);
        Assert.NotNull(Newest<NotEnoughOfResourcePopup>());

        Call("StoryProgressScreen", "OnContinueButtonClicked");
        EngineHost.Advance(0.5f, 0.05f);
        Assert.Equal(FightType.Story, FightManager.fightType);
        Assert.Same(foe, FightManager.enemy);
        // Winning the first story fight marks fight 0 won, sets money to 50 and energy to 9, and
        // shows three opponent displays.
        FinishFight(true);
        Assert.IsType<StoryProgressScreen>(Screen);
        Assert.Equal(new[] { 1, 0, 0, 0, 0 }, Saved.storyFights.Select(f => f.winner));
        Assert.Equal(50, Saved.currentMoney);
        Assert.Equal(9, Saved.currentEnergy);
        Assert.Equal(3, Screen.GetComponentsInChildren<StoryOpponentDisplay>().Length);

        // At zero health, continue opens the health popup instead of a fight. Its watch-video
        // choice restores 50 health, so the next continue starts the fight.
        Saved.storyHealth = 0;
        Call("StoryProgressScreen", "OnContinueButtonClicked");
        Assert.NotNull(Newest<NotEnoughHealthPopUp>());
        Call("NotEnoughHealthPopUp", "OnWatchVideoClicked");
        Assert.Equal(50, Saved.storyHealth);
        Call("StoryProgressScreen", "OnContinueButtonClicked");
        EngineHost.Advance(0.5f, 0.05f);
        // Losing a story fight returns to chapter selection with a defeat popup and resets every
        // fight's winner to 0.
        LoseFight();
        Assert.IsType<StorySelectionScreen>(Screen);
        Assert.NotNull(Newest<StoryDefeatedPopup>());
        Assert.All(Saved.storyFights, f => Assert.Equal(0, f.winner));
    }

    [Fact]
    public void SurvivalCarriesHealthListsWinsAndADefeatResetsTheRun()
    {
        NewSave();
        // Survival health 60 is saved, so the screen shows 60% and the fight starts with the
        // player at 0.6 of full health.
        Saved.survivalHealth = 60;
        OWDataStorage.Instance.Save();
        Load("MainMenu", 2f);
        ScreenManager.Instance.ShowScreen<SurvivalProgressScreen>();
        EngineHost.Advance(1f, 0.05f);
        Assert.Contains("60%", Texts(Screen));
        Assert.Contains("Next Round: 1", Texts(Screen));
        Call("SurvivalProgressScreen", "OnContinueButtonClicked");
        EngineHost.Advance(0.5f, 0.05f);
        Assert.Equal(FightType.Survival, FightManager.fightType);
        var gui = Newest<CustomBattleGUI>();
        Assert.Equal(0.6f, gui.Player.Health.CurrentHealthRatio, 2);
        Assert.Same(GameManager.Get<BoxerManager>().GetBoxer(FightManager.currentFight.foeCharacterIdentifier).BoxerDefinition, FightManager.enemy);
        FinishFight(true);

        // A win appends one survival fight and advances the next round to 2 with best score 2. Of
        // three round displays only the first shows its win group, and the third still shows
        // UNKNOWN.
        Assert.IsType<SurvivalProgressScreen>(Screen);
        Assert.Equal(1, Saved.survivalFights.Length);
        Assert.Contains("Next Round: 2", Texts(Screen));
        Assert.Contains("(Best Score: 2)", Texts(Screen));
        var rounds = Screen.GetComponentsInChildren<SurvivalOpponentDisplay>();
        Assert.Equal(new[] { true, false, false }, rounds.Select(r => Part("winGroup", r).activeSelf));
        Assert.Equal("UNKNOWN", Texts(rounds[2])[1]);

        Call("SurvivalProgressScreen", "OnContinueButtonClicked");
        EngineHost.Advance(0.5f, 0.05f);
        LoseFight();
        // A loss sets survival health to 0 and disables continue. Closing the defeat popup starts
        // a new run while the best index stays at 1.
        Assert.Equal(0, Saved.survivalHealth);
        Assert.False(Player.Wiring.Get<UnityEngine.UI.Button>(Screen, "continueButton").interactable);
        var popup = Newest<SurvivalDefeatedPopup>();
        EngineHost.Press(Player.Wiring.Get<UnityEngine.UI.Button>(popup, "closeButton").gameObject);
        Assert.Equal(125, Saved.survivalHealth); // endurance experience 15 + 10 (win) + 5 (loss): one stat point
        Assert.Empty(Saved.survivalFights);
        Assert.Equal(0, Saved.survivalCombatIndex);
        Assert.Equal(1, Saved.bestSurvivalCombatIndex);
    }

    [Fact]
    public void AMedikitHealsUpToTheMaximumEnduranceGivesAndLateSurvivalFoesStayAtTheTopLevel()
    {
        NewSave();
        // At combat index 12 the first survival display shows eight active stars.
        Saved.survivalCombatIndex = 12;
        OWDataStorage.Instance.Save();
        Load("MainMenu", 2f);
        ScreenManager.Instance.ShowScreen<SurvivalProgressScreen>();
        EngineHost.Advance(1f, 0.05f);
        var stars = Player.Wiring.Get<Transform>(Screen.GetComponentsInChildren<SurvivalOpponentDisplay>()[0], "starHolder");
        Assert.Equal(8, stars.Cast<Transform>().Count(star => star.gameObject.activeSelf));

        ScreenManager.Instance.ShowScreen<StoryProgressScreen>();
        EngineHost.Advance(1f, 0.05f);
        // Endurance experience 25 gives a maximum of 125. From 90 a medikit reaches 115, the next
        // is capped at 125, and the third is not spent because health is full, leaving one
        // medikit.
        Saved.enduranceExperience = 25;
        Assert.Equal(125, Call("StoryProgressScreen", "MaximumHealth"));
        Saved.storyCombatIndex = 1;
        Saved.storyHealth = 90;
        Saved.currentMedikits = 3;
        Call("StoryProgressScreen", "OnUseMedikitButtonClicked");
        Assert.Equal(115, Saved.storyHealth);
        Call("StoryProgressScreen", "OnUseMedikitButtonClicked");
        Call("StoryProgressScreen", "OnUseMedikitButtonClicked");
        Assert.Equal((125, 1), (Saved.storyHealth, Saved.currentMedikits));
    }

    [Fact]
    public void AnInterstitialShowsBeforeAFightAndTheUpperBarAndSettingsShowAchievementsAndScores()
    {
        NewSave();
        // At index 7 the win completes the eighth survival fight, which unlocks the logged
        // achievement. The leaderboard line's 28 matches the 28 points the scoring fact shows for
        // a win at index 7.
        Saved.survivalCombatIndex = 7;
        OWDataStorage.Instance.Save();
        Load("MainMenu", 2f);
        ScreenManager.Instance.ShowScreen<SurvivalProgressScreen>();
        EngineHost.Advance(1f, 0.05f);
        var logged = new List<string>();
        // Log lines are captured while the ad, achievement and leaderboard are triggered. The
        // handler is removed in finally so a failed assertion does not leave it attached for later
        // facts.
        Application.LogCallback log = (text, trace, type) => logged.Add(text);
        Application.logMessageReceived += log;
        try
        {
            Call("SurvivalProgressScreen", "OnContinueButtonClicked");
            // The interstitial line is already logged when the continue click returns, before the
            // fight scene loads.
            Assert.Contains("AdMob interstitial shown: YOUR_ADMOB_INTERSTITIAL_ID", logged);
            EngineHost.Advance(0.5f, 0.05f);
            FinishFight(true);
            Call("UpperBarDecoration", "OnAchievementsButtonClicked");
            ScreenManager.Instance.ShowScreen<SettingsScreen>();
            EngineHost.Advance(1f, 0.05f);
            Call("SettingsScreen", "OnLeaderboardButtonClicked");
        }
        finally
        {
            Application.logMessageReceived -= log;
        }
        Assert.Contains("Play Games achievement YOUR_ACHIEVEMENT_ID: unlocked", logged);
        Assert.Contains("Play Games leaderboard YOUR_LEADERBOARD_ID: Local Player 28", logged);
    }

    [Fact]
    public void StoryWinsMoveToNextFoeThenChapterThenPrestigeAndALossDrawsANewChapter()
    {
        NewSave();
        Saved.storyFights = Fights(0);
        // Winning fight one of five keeps nextButton visible, and leaving sets storyCombatIndex to
        // 1 and shows the progress screen.
        var stats = Settle(FightType.Story, true, false);
        Assert.True(stats.nextButton.activeSelf);
        stats.OnFightMenuButtonClicked();
        EngineHost.Advance(3f, 0.05f);
        Assert.Equal(1, Saved.storyCombatIndex);
        Assert.Equal(new[] { 1, 0, 0, 0, 0 }, Saved.storyFights.Select(f => f.winner));
        Assert.IsType<StoryProgressScreen>(Screen);

        Saved.storyFights = Fights(4);
        Saved.storyCombatIndex = 4;
        // Winning the fifth fight (index 4) hides nextButton, moves to chapter 1 with all winners
        // reset, and shows the tournament popup, but the story achievement stays locked.
        Assert.False(Settle(FightType.Story, true, false).nextButton.activeSelf);
        EngineHost.Advance(1f, 0.05f);
        // With leave false, the button is clicked on the result screen found in the scene after
        // one second.
        Object.FindObjectOfType<BattleStats>().OnFightMenuButtonClicked();
        EngineHost.Advance(3f, 0.05f);
        Assert.Equal(1, Saved.storyChapterIndex);
        Assert.Equal(0, Saved.storyCombatIndex);
        Assert.All(Saved.storyFights, f => Assert.Equal(0, f.winner));
        Assert.IsType<StorySelectionScreen>(Screen);
        Assert.NotNull(Newest<TournamentWinPopup>());
        Assert.False(Unlocked("YOUR_STORY_MODE_ACHIEVEMENT_ID"));

        // Winning the fifth fight of chapter 4 wraps the chapter to 0, raises prestige to 1 and
        // unlocks the story achievement.
        Saved.storyChapterIndex = 4;
        Saved.storyFights = Fights(4);
        Saved.storyCombatIndex = 4;
        Settle(FightType.Story, true);
        Assert.Equal(0, Saved.storyChapterIndex);
        Assert.Equal(1, Saved.prestige);
        Assert.NotNull(Newest<PrestigeIncreasePopup>());
        Assert.True(Unlocked("YOUR_STORY_MODE_ACHIEVEMENT_ID"));

        // A loss at fight 2 sets the index to 0 and gives five fights with every winner 0, then
        // returns to selection with the defeat popup.
        Saved.storyFights = Fights(2);
        Saved.storyCombatIndex = 2;
        Settle(FightType.Story, false);
        Assert.Equal(0, Saved.storyCombatIndex);
        Assert.Equal(5, Saved.storyFights.Length);
        Assert.All(Saved.storyFights, f => Assert.Equal(0, f.winner));
        Assert.IsType<StorySelectionScreen>(Screen);
        Assert.NotNull(Newest<StoryDefeatedPopup>());
    }

    [Fact]
    public void SurvivalWinsAddTheFightAndBestScoreTheEighthUnlocksALossEndsTheRun()
    {
        NewSave();
        Saved.survivalCombatIndex = 7;
        Saved.bestSurvivalCombatIndex = 7;
        Saved.survivalFights = new ScriptedFight[7];
        // The current fight supplies foe 4. The win stores it as survival fight 7, the eighth,
        // raises both indexes to 8 and unlocks the achievement.
        FightManager.currentFight = new ScriptedFight { foeCharacterIdentifier = 4, stageIdentifier = 7 };
        Assert.False(Unlocked("YOUR_ACHIEVEMENT_ID"));
        Assert.True(Settle(FightType.Survival, true, false).nextButton.activeSelf);
        Assert.Equal(8, Saved.survivalCombatIndex);
        Assert.Equal(8, Saved.bestSurvivalCombatIndex);
        Assert.Equal(4, Saved.survivalFights[7].foeCharacterIdentifier);
        Assert.True(Unlocked("YOUR_ACHIEVEMENT_ID"));

        // A loss hides nextButton and sets health to 0 but keeps the index at 8, since the run is
        // reset only by the defeat popup.
        Assert.False(Settle(FightType.Survival, false, false).nextButton.activeSelf);
        Assert.Equal(0, Saved.survivalHealth);
        Assert.Equal(8, Saved.survivalCombatIndex);
    }

    [Fact]
    public void WinsReportTheOldScorePlusTheModesPointsAndLossesReportNothing()
    {
        NewSave();
        // Survival wins add points by index: index 3 adds 8 (0 to 8) and index 7 adds 28 (8 to
        // 36). A loss leaves 36.
        Assert.Equal(0, Score());
        Saved.survivalCombatIndex = 3;
        Settle(FightType.Survival, true, false);
        Assert.Equal(8, Score());
        Saved.survivalCombatIndex = 7;
        Settle(FightType.Survival, true, false);
        Assert.Equal(8 + 28, Score());
        Settle(FightType.Survival, false, false);
        Assert.Equal(36, Score());

        // At prestige 2 a story win adds 20 (36 to 56).
        Saved.prestige = 2;
        Saved.storyFights = Fights(0);
        Settle(FightType.Story, true, false);
        Assert.Equal(36 + 20, Score());

        // A versus win against a loaded enemy definition adds 30 (56 to 86), and a versus loss
        // adds nothing.
        FightManager.enemy = Resources.Load<BoxerDefinition>("Data/Boxers/Boxer_01");
        Settle(FightType.Versus, true, false);
        Assert.Equal(56 + 30, Score());
        Settle(FightType.Versus, false, false);
        Assert.Equal(86, Score());
    }

    [Fact]
    public void AnAchievementUnlocksOnceAndTheManagerPassesTheUnlockOn()
    {
        var manager = PriledexUnit.Achievements;
        EngineHost.Advance(0.1f);
        var unlocked = new List<string>();
        // The repeated unlock fires OnAchievementUnlock only once. Progress is 1 for the unlocked
        // achievement and 0 for one never unlocked.
        manager.OnAchievementUnlock += unlocked.Add;
        manager.Current.UnlockAchievement("ACHIEVEMENT_ID_GLOVES_COLLECTION");
        manager.Current.UnlockAchievement("ACHIEVEMENT_ID_GLOVES_COLLECTION");
        Assert.Equal(new[] { "ACHIEVEMENT_ID_GLOVES_COLLECTION" }, unlocked);
        Assert.Equal(1f, manager.Current.GetAchievementProgress("ACHIEVEMENT_ID_GLOVES_COLLECTION"));
        Assert.Equal(0f, manager.Current.GetAchievementProgress("ACHIEVEMENT_ID_PANTS_COLLECTION"));
    }

    [Fact]
    public void AdmobInterstitialAndRewardedVideoReloadAndTheRewardNamesItsIdentifier()
    {
        // The SDK's one video ad outlives each test's engine: drop the reward handlers of adapters earlier tests destroyed.
        var rewarded = typeof(GoogleMobileAds.Api.RewardBasedVideoAd).GetField("OnAdRewarded", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        // Casting Target to UnityEngine.Object makes the null check use Unity's overload, which
        // also treats destroyed objects as null. When no handler remains, Combine returns null and
        // the field is cleared.
        var handlers = (System.Delegate)rewarded.GetValue(GoogleMobileAds.Api.RewardBasedVideoAd.Instance);
        rewarded.SetValue(GoogleMobileAds.Api.RewardBasedVideoAd.Instance, handlers == null ? null
            : System.Delegate.Combine(handlers.GetInvocationList().Where(h => (Object)h.Target != null).ToArray()));
        // After initializing, banner, interstitial and rewarded video are all ready. Showing the
        // interstitial or the rewarded video leaves it ready again, and the reward passes on the
        // identifier it was shown with.
        PriledexUnit.Initialize();
        var ads = Object.FindObjectOfType<AdmobAdsAdapter>();
        Assert.True(ads.IsBannerReady && ads.IsInterstitialReady && ads.IsRewardedVideoReady);
        PriledexUnit.Ads.ShowInterstitial();
        Assert.True(ads.IsInterstitialReady);
        string reward = null;
        ads.OnRewardObtain += identifier => reward = identifier;
        ads.ShowRewardedVideo("medikit");
        Assert.Equal("medikit", reward);
        Assert.True(ads.IsRewardedVideoReady);
    }
}
