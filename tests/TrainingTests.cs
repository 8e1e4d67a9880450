/*
 * Drives the gym's three trainings, the strength bar, the tutorial and its skip path inside the
 * hosted engine with simulated touches, keys and frames. Train loads MainMenu, opens the gym and
 * accepts the chosen drill's description popup. Each training fact then runs the drill until
 * finishTraining or a result popup, and checks the rating, end panel and experience added. Some
 * facts write a drill's counters directly to jump to the final rating. Tap and Swipe touch one
 * fixed screen point, and Until counts its limit in frames of 1/60 s.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class TrainingTests : Game
{
    /// <summary>
    /// Time is counted as 1/60 s per frame rather than read from the engine clock, so the default
    /// limit of 60 allows about 3600 frames. The assertion fails the fact once the limit is
    /// reached.
    /// </summary>
    static void Until(Func<bool> condition, float limit = 60f)
    {
        for (float time = 0f; !condition(); time += 1f / 60f)
        {
            Assert.True(time < limit, "waited too long");
            EngineHost.Frame();
        }
    }

    static void Tap()
    {
        // The touch begins and ends on separate frames, so per-frame input sees both phases.
        EngineHost.TouchBegin(0, new Vector2(1400f, 600f));
        EngineHost.Frame();
        EngineHost.TouchEnd(0);
        EngineHost.Frame();
    }

    static void Swipe(float x, float y)
    {
        // The touch moves by (x, y) over one frame before ending. The tutorial's uppercut (0, 300)
        // and dodge (0, -300) show that positive y is up.
        EngineHost.TouchBegin(0, new Vector2(1400f, 600f));
        EngineHost.Frame();
        EngineHost.TouchMove(0, new Vector2(1400f + x, 600f + y));
        EngineHost.Frame();
        EngineHost.TouchEnd(0);
        EngineHost.Frame();
    }

    static void Press(Component component, string button) => EngineHost.Press(Player.Wiring.Get<Button>(component, button).gameObject);

    static string Text(Component component, string field) => Player.Wiring.Get<TextMeshProUGUI>(component, field).text;

    /// <summary>From the main menu's gym: the training's button, then accept in its description popup.</summary>
    static void Train(TrainingType type)
    {
        Load("MainMenu", 3f);
        ScreenManager.Instance.ShowScreen<GymScreen>();
        EngineHost.Advance(0.5f);
        // The handler name is built from the enum, so TrainingType.Agility calls
        // OnAgilityButtonClicked. The extra frame after accepting lets the training scene start.
        Call("GymScreen", "On" + type + "ButtonClicked");
        Press(Newest<TrainingDescriptionPopup>(), "acceptButton");
        EngineHost.Frame();
    }

    [Fact]
    public void GymStartsTheChosenDrillWithOneOfItsTrainingsUntilNoneAreLeft()
    {
        Train(TrainingType.Agility);
        Assert.Equal("Training", SceneManager.GetActiveScene().name);
        Assert.NotNull(RunningSceneManager.me);
        Assert.NotNull(GameObject.Find("Boxer2"));
        // After agility starts, two agility trainings remain while strength keeps three.
        Assert.Equal(2, Saved.availableAgilityTrainings);
        Assert.Equal(3, Saved.availableStrengthTrainings);

        Load("MainMenu", 3f);
        // With no endurance trainings left, the button opens no description popup and the count
        // stays 0.
        Saved.availableEnduranceTrainings = 0;
        ScreenManager.Instance.ShowScreen<GymScreen>();
        EngineHost.Advance(0.5f);
        Call("GymScreen", "OnEnduranceButtonClicked");
        Assert.Null(Newest<TrainingDescriptionPopup>());
        Assert.Equal(0, Saved.availableEnduranceTrainings);
    }

    [Fact]
    public void SitUpsCountTapsInTheGreenAreaAndSpeedUpAfterFiveAndTenReps()
    {
        Train(TrainingType.Strength);
        int experience = Saved.strengthExperience;
        var drill = SitupsSceneManager.me;
        var tapScreen = drill.transform.Find("tapScreenAnimation").gameObject;
        var boxer = GameObject.Find("Boxer2").GetComponent<Animator>();
        var speeds = new List<float>();
        for (int rep = 0; rep < 15; rep++)
        {
            Until(() => tapScreen.activeSelf);
            // SitUpSpeed is sampled when each rep's tap prompt appears.
            speeds.Add(boxer.GetFloat("SitUpSpeed"));
            // Rep 1 is tapped before the handler reaches the green area, rep 2 is left to run out.
            if (rep != 1)
            {
                // A tapped handler stops in the green area until the next sweep moves it back.
                if (rep != 0) { Until(() => !drill.isHandlerIn); Until(() => drill.isHandlerIn); }
                Tap();
            }
            Until(() => !tapScreen.activeSelf);
        }
        Until(() => drill.finishTraining);

        // Speeds step through 1, 1.5 and 2 with five reps at 1.5, so the speed rises after the
        // fifth and tenth reps. 13 hits out of 15 earn +100.
        Assert.Equal(new[] { 1f, 1.5f, 2f }, speeds.Distinct());
        Assert.Equal(5, speeds.Count(speed => speed == 1.5f));
        Assert.Equal((13, 2), (drill.succesfullSitups, drill.missedSitups));
        var panel = Newest<EndTrainPanelBehaviour>();
        Assert.Equal(("13", "+100"), (Text(panel, "totalText"), Text(panel, "pointsText")));
        Assert.Equal(experience + 100, Saved.strengthExperience);
        EngineHost.Press(panel.transform.Find("ContinueButton").gameObject);
        EngineHost.Frame();
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Theory]
    [InlineData(5, "Low", 0)]
    [InlineData(6, "Medium", 50)]
    [InlineData(10, "High", 100)]
    public void SitUpsRateTheShareOfHitsOverFifteenReps(int hits, string level, int points)
    {
        Train(TrainingType.Strength);
        int experience = Saved.strengthExperience;
        var drill = SitupsSceneManager.me;
        // Setting 14 reps leaves one, so the drill ends quickly. Then 5 hits rate Low for 0
        // points, 6 Medium for 50, and 10 High for 100.
        drill.totalSitups = 14;
        drill.succesfullSitups = hits;
        Until(() => drill.finishTraining);
        Assert.Equal(level, Text(drill, "trainLevelValue"));
        Assert.Equal("+" + points, Text(Newest<EndTrainPanelBehaviour>(), "pointsText"));
        Assert.Equal(experience + points, Saved.strengthExperience);
    }

    [Fact]
    public void RunningCountsTapsOverThreeRoundsWithAverageAndBestSecond()
    {
        Train(TrainingType.Agility);
        int experience = Saved.agilityExperience;
        var drill = RunningSceneManager.me;
        var button = drill.transform.Find("tapScreenAnimation/TapButton").gameObject;
        int taps = 0;
        // Presses happen whenever the button shows, and the clock advances 5 or 6 frames by tap
        // parity, averaging 5.5 frames or about 10.9 taps a second. Both averages therefore land
        // between 10 and 12, rated Medium for +50.
        while (!drill.finishTraining)
        {
            if (button.activeInHierarchy && EngineHost.Press(button)) taps++;
            EngineHost.Advance((taps % 2 == 0 ? 5 : 6) / 60f);
        }
        Assert.Equal(3, drill.trainStep);
        Assert.Equal(taps, drill.totaltaps);
        Assert.InRange(drill.totalAverageTaps, 10f, 12f);
        Assert.InRange(drill.bestAverageTaps, 10f, 12f);
        var panel = Newest<EndTrainPanelBehaviour>();
        Assert.Equal((taps.ToString(), "+50"), (Text(panel, "totalText"), Text(panel, "pointsText")));
        Assert.Equal(experience + 50, Saved.agilityExperience);
    }

    [Theory]
    [InlineData(299, "Low", 0)]
    [InlineData(300, "Medium", 50)]
    [InlineData(360, "High", 100)]
    public void RunningRatesTheAverageTapsPerSecond(int taps, string level, int points)
    {
        Train(TrainingType.Agility);
        int experience = Saved.agilityExperience;
        var drill = RunningSceneManager.me;
        // The next round is the last, so the average is over 30 s.
        drill.trainStep = 2;
        // Over 30 s, 299 taps is just under 10 a second and rates Low. 300 is exactly 10, Medium
        // for 50, and 360 is 12, High for 100.
        drill.totaltaps = taps;
        Until(() => drill.finishTraining);
        Assert.Equal(level, Text(drill, "trainLevelValue"));
        Assert.Equal(experience + points, Saved.agilityExperience);
    }

    [Fact]
    public void EnduranceCountsTapsForTwentySecondsAndItsResultAddsEndurance()
    {
        Train(TrainingType.Endurance);
        int experience = Saved.enduranceExperience;
        var drill = Newest<EnduranceTrainingController>();
        EngineHost.Press(drill.transform.Find("StartButton").gameObject);
        int taps = 0;
        // Each loop takes the two frames of Tap plus ten more, so 12 frames a tap gives 5 a
        // second, about 100 in 20 s.
        for (; Newest<TrainingResultPopup>() == null; taps++)
        {
            Tap();
            EngineHost.Advance(10 / 60f);
        }
        // The tap made on the frame the popup appeared is counted by the loop but may not reach
        // the drill, so the shown total can trail by one.
        Assert.InRange(taps - int.Parse(Text(drill, "totalTapsText")), 0, 1);
        taps = int.Parse(Text(drill, "totalTapsText"));
        // 0.2 * taps / 30 s, then points in steps of 2 up to 50.
        int points = Mathf.RoundToInt(0.2f * taps / 30f * 25f) * 2;
        // Example: 100 taps give round(0.2 × 100 / 30 × 25) = round(16.67) = 17, times 2 = 34
        // points.
        Assert.InRange(taps, 95, 101);
        var popup = Newest<TrainingResultPopup>();
        Assert.StartsWith("Total taps: " + taps + "\n", Text(popup, "captionText"));
        Assert.Equal("+" + points + " endurance points", Text(popup, "pointsText"));
        Press(popup, "acceptButton");
        EngineHost.Frame();
        Assert.Equal(experience + points, Saved.enduranceExperience);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void EnduranceBestTapSpeedIgnoresAnEarlyTapOverATinyTime()
    {
        Train(TrainingType.Endurance);
        var drill = Newest<EnduranceTrainingController>();
        EngineHost.Press(drill.transform.Find("StartButton").gameObject);
        // One tap right after start, then 21 s without taps, shows a best speed of 1.0.
        Tap();
        EngineHost.Advance(21f);
        Assert.Equal("1.0", Text(drill, "bestTapSpeedText"));
    }

    [Fact]
    public void ResultPopupClampsThePerformanceBeforeAddingItsPoints()
    {
        Load("MainMenu", 3f);
        int before = Saved.strengthExperience;
        var popup = PopupManager.Instance.ShowPopup<TrainingResultPopup>();
        // A performance of 1.5 is clamped, and accepting adds 50 strength points.
        popup.SetContent(TrainingType.Strength, 1.5f, "");
        Press(popup, "acceptButton");
        EngineHost.Advance(1f);
        Assert.Equal(before + 50, Saved.strengthExperience);
    }

    [Fact]
    public void StrengthBarRatesAtMostTwoTapsAnIterationByTheHandleBand()
    {
        Train(TrainingType.Strength);
        var bar = Newest<StrengthTrainingUI>();
        var results = new List<StengthTraining_Result>();
        bar.OnInput += results.Add;
        // A 2 s iteration moves the handle 0.5 a second.
        foreach (var handle in new[] { new[] { 0.25f, 0.55f }, new[] { 0.15f, 0.65f, 0.95f } })
        {
            // Position p is tapped p × 2 s into the iteration, and the next wait subtracts the two
            // frames Tap spends. Only two of the second iteration's three taps add a result,
            // giving Perfect, Bad, Good, Good.
            bar.RunIteration(2f);
            float at = 0f;
            foreach (var position in handle)
            {
                EngineHost.Advance(position * 2f - at);
                Tap();
                at = position * 2f + 2f / 60f;
            }
            // Waiting up to 2.2 s from the iteration's start lets it end before the next
            // RunIteration.
            EngineHost.Advance(2.2f - at);
        }
        Assert.Equal(new[] { StengthTraining_Result.Perfect, StengthTraining_Result.Bad, StengthTraining_Result.Good, StengthTraining_Result.Good }, results);
    }

    [Fact]
    public void TutorialWaitsForEachMoveThenMarksItselfDoneAndAsksTheName()
    {
        Load("MainMenu", 3f);
        EngineHost.Press(GameObject.Find("GoTutorialButton"));
        EngineHost.Advance(1f);
        var text = Newest<TutorialManager>().GetComponentInChildren<TextMeshProUGUI>();
        Assert.Equal("Tap the screen to throw jabs (0/3)", text.text);
        // Holding W for 1.75 s and an up swipe leave the jab prompt at 0/3, and only the three
        // taps advance it.
        EngineHost.KeyDown(KeyCode.W);
        EngineHost.Advance(1.75f);
        EngineHost.KeyUp(KeyCode.W);
        Swipe(0f, 300f);
        EngineHost.Advance(0.6f);
        Assert.Equal("Tap the screen to throw jabs (0/3)", text.text);
        for (int i = 0; i < 3; i++) { Tap(); EngineHost.Advance(0.6f); }
        Assert.Equal("Swipe left and right to throw hooks (0/2)", text.text);
        Swipe(300f, 0f);
        EngineHost.Advance(0.6f);
        Swipe(-300f, 0f);
        EngineHost.Advance(0.6f);
        Assert.Equal("Swipe up to throw an uppercut (0/1)", text.text);
        Swipe(0f, 300f);
        EngineHost.Advance(0.6f);
        Assert.StartsWith("Double tap and hold", text.text);
        // The block step is a tap followed by a held touch, waited on for up to 5 s until
        // blockedHit is set.
        Tap();
        EngineHost.TouchBegin(0, new Vector2(1400f, 600f));
        Until(() => TutorialManager.blockedHit, 5f);
        EngineHost.TouchEnd(0);
        EngineHost.Frame();
        Assert.Equal("Swipe down to dodge (0/1)", text.text);
        Swipe(0f, -300f);
        // The dodge step ends in the player's knockout and the prompt hides. Nine presses on
        // PlayerKO leave the player down, and the tenth gets them up.
        var player = Newest<CustomBattleGUI>().Player;
        Until(() => player.IsKO, 5f);
        Assert.False(text.gameObject.activeInHierarchy);
        var getUp = GameObject.Find("PlayerKO");
        for (int i = 0; i < 9; i++) EngineHost.Press(getUp);
        EngineHost.Advance(1f);
        Assert.True(player.IsKO);
        EngineHost.Press(getUp);
        EngineHost.Advance(0.5f);
        Assert.False(player.IsKO);
        // Completion marks the tutorial done. Six seconds later MainMenu shows the name popup and
        // no tutorial popup.
        Assert.Equal("Well done! Tutorial complete", text.text);
        Assert.True(Saved.isTutorialDone);
        EngineHost.Advance(6f);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.NotNull(Newest<CharacterNamePopup>());
        Assert.Null(Newest<GoTutorialPopUp>());
    }

    [Fact]
    public void SkippingTheTutorialConfirmsThenTakesOnlyANonEmptyName()
    {
        Load("MainMenu", 3f);
        // Skipping asks for confirmation first, so isTutorialDone stays false until the message
        // box is accepted.
        EngineHost.Press(GameObject.Find("SkipTutorialButton"));
        EngineHost.Advance(0.5f);
        Assert.False(Saved.isTutorialDone);
        Press(Newest<MessageBoxPopup>(), "acceptButton");
        EngineHost.Advance(1f);
        Assert.True(Saved.isTutorialDone);
        var popup = Newest<CharacterNamePopup>();
        var field = Player.Wiring.Get<InputField>(popup, "nameInputField");
        // A name of only spaces keeps the popup shown. " Rocky " is trimmed, saved and given to
        // the first boxer, and the destroyed popup compares equal to null through Unity's ==
        // overload.
        field.text = "   ";
        Press(popup, "acceptButton");
        EngineHost.Advance(1f);
        Assert.True(popup != null && popup.Shown);
        field.text = " Rocky ";
        Press(popup, "acceptButton");
        EngineHost.Advance(1f);
        Assert.True(popup == null);
        Assert.Equal("Rocky", Saved.playerCharacterName);
        Assert.Equal("Rocky", GameManager.Get<BoxerManager>().boxerSet.Boxers[0].BoxerDefinition.CharacterName);
    }
}
