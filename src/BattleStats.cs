/*
 * Shows the end-of-fight results screen and applies the fight's outcome to saved progress.
 * FillData fills the per-round stat texts and, when no loser is given, disables both fighters'
 * inputs and settles the fight on points. It then shows the win or lose panel and sound after half
 * a second, updates story or survival progress, reports a leaderboard score and saves. The button
 * handlers choose the menu screen to open, grant experience and money, save and load the main menu
 * scene. FillData must run first, because it sets storyModeFightMenuScreenType and shows the win
 * panel, and ReturnToMainMenu reads both; a finished rewarded video doubles the rewards through
 * multiplier.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using TMPro;
using Extensions.System;

public class BattleStats : MonoBehaviour
{
    [SerializeField] private GameObject win, lose, videoButton;

    [Header("Sounds")]
    [SerializeField] private AudioSource winSound, loseSound;

    /// <summary>
    /// Indexed by round number in FillRoundInfo, so each array needs at least as many entries as
    /// FightManager.roundsData has.
    /// </summary>
    [SerializeField] private TextMeshProUGUI[] healthPoints = new TextMeshProUGUI[3];
    [SerializeField] private TextMeshProUGUI[] totalHits = new TextMeshProUGUI[3];
    [SerializeField] private TextMeshProUGUI[] hitsToTarget = new TextMeshProUGUI[3];
    [SerializeField] private TextMeshProUGUI[] KOTimes = new TextMeshProUGUI[3];

    private bool isResultWin, isTechnicalKO;
    /// <summary>
    /// Sums over all recorded rounds, built up by FillRoundInfo; they are used only to settle a
    /// fight that has no loser.
    /// </summary>
    private float totalPlayerHealth = 0, totalEnemyHealth = 0, totalPlayerHits = 0, totalEnemyHits = 0;

    private float playerPoints = 0;
    private float enemyPoints = 0;

    public static GameObject rewardPanel;
    public GameObject nextButton;
    public System.Type storyModeFightMenuScreenType;

    /// <summary>
    /// Rich-text colour tags: green wraps the player's value and red the enemy's in every round
    /// text.
    /// </summary>
    private readonly string redColor = "<color=#FF5F3F"+"FF>";
    private readonly string greenColor = "<color=#9FFF9F"+"FF>";
    private readonly string endColor = "</color>";

    /// <summary>
    /// Scales every reward in ManageFightResultRewards; OnVideoWatched raises it from 1 to 2.
    /// </summary>
    private int multiplier = 1;

    public void FillData(Character loser)
    {
        FillRoundInfo();

        if (loser == null)
        {
            // Both controllers are turned off so neither side keeps acting once the fight is
            // settled on points.
            PlayerInputs playerInputController = GameObject.FindObjectOfType<PlayerInputs>();

            if(playerInputController != null)
            {
                playerInputController.gameObject.SetActive(false);
            }

            CPUInputs cpuInputControler = GameObject.FindObjectOfType<CPUInputs>();
            if (cpuInputControler != null)
            {
                cpuInputControler.StopCpu();
                cpuInputControler.gameObject.SetActive(false);
            }

            // Points are remaining health plus twice the successful hits. Example: player 50
            // health and 10 hits gives 70, enemy 60 and 4 gives 68, so the enemy loses.
            playerPoints = totalPlayerHealth + totalPlayerHits * 2;
            enemyPoints = totalEnemyHealth + totalEnemyHits * 2;

            // The loser is found by the GameObject names "Enemy" and "Player". On equal points the
            // comparison is false, so the player is the loser.
            loser = (playerPoints > enemyPoints) ? GameObject.Find("Enemy").GetComponent<Character>() : GameObject.Find("Player").GetComponent<Character>();
        }

        // Both coroutines wait 0.5 s, so the panel and its sound start together.
        StartCoroutine(PlayAnimation(loser));
        StartCoroutine(PlayResultSound(loser));

        // Versus fights skip both branches and keep no mode progress here.
        if (FightManager.fightType == FightType.Story)
        {
            ManageStoryModeResult(loser);
        }
        else if (FightManager.fightType == FightType.Survival)
        {
            ManageSurvivalModeResult(loser);
        }
        // Runs after ManageSurvivalModeResult, so the survival win count it reads already includes
        // this fight.
        ManageLeaderboard(loser);

        // Save Data:
        OWDataStorage.Instance.Save();
    }

    public void OnFightMenuButtonClicked()
    {
        // true makes ReturnToMainMenu open the menu screen for the current fight type.
        ReturnToMainMenu(true);        
    }

    public void OnGoToMainMenuButtonClicked()
    {
        // false leaves GameManager's initialMenu as it was.
        ReturnToMainMenu(false);
    }

    public void OnNextFightButtonClicked()
    {
        // Sets GameManager's nextFight flag before leaving through the fight-type screen.
        GameManager.Instance.nextFight = true;
        ReturnToMainMenu(true);
    }

    public void OnWatchVideoButtonClicked()
    {
        ShowOptions options = new ShowOptions();
        options.resultCallback = OnVideoWatched;
        // The result of the video, whether finished, skipped or failed, comes back through
        // OnVideoWatched.
        Advertisement.Show("rewardedVideo", options);
    }

    private void FillRoundInfo()
    {
        // A null round entry is skipped, so its texts keep their old content and it adds nothing
        // to the totals.
        for (int index = 0; index < FightManager.roundsData.Length; index++)
        {
            RoundData roundData = FightManager.roundsData[index];

            if (roundData != null)
            {
                healthPoints[index].text = $"{greenColor}{roundData.playerHealth}{endColor} / {redColor}{roundData.enemyHealth}{endColor}";
                totalHits[index].text = $"{greenColor}{roundData.playerTotalHits}{endColor} / {redColor}{roundData.enemyTotalHits}{endColor}";
                hitsToTarget[index].text = $"{greenColor}{roundData.playerSuccessHits}{endColor} / {redColor}{roundData.enemySuccessHits}{endColor}";
                KOTimes[index].text = $"{greenColor}{roundData.playerKOnumber}{endColor} / {redColor}{roundData.enemyKOnumber}{endColor}";

                // Both sides sum the same rounds, so the comparison stays even.
                totalPlayerHealth += roundData.playerHealth;
                totalPlayerHits += roundData.playerSuccessHits;
                totalEnemyHealth += roundData.enemyHealth;
                totalEnemyHits += roundData.enemySuccessHits;
            }
        }

        // Forces the canvas to rebuild at once with the new texts.
        Canvas.ForceUpdateCanvases();
    }

    private void ManageLeaderboard(Character loser)
    {
        // The player won when the losing character is not the playable one.
        bool playerWon = loser.IsPlayable == false;
        OWPersistentData data = OWDataStorage.Instance.SavedData;
        int survivalVictories = data.survivalCombatIndex;

        // The lookup is asynchronous. The new score is the player's current score plus a bonus for
        // this fight. Nothing is reported when the lookup fails or the player lost.
        WelbeVo.PriledexUnit.Leaderboards.Current.RetrieveOwnScore((isSuccess, score) => {
            if (isSuccess)
            {
                if (playerWon)
                {
                    switch (FightManager.fightType)
                    {
                        case FightType.Story:
                            // Story wins add 10 per prestige level, so with prestige 0 the score
                            // stays the same.
                            WelbeVo.PriledexUnit.Leaderboards.Current.ReportOwnScore(score.Score + 10 * data.prestige);
                            break;
                        case FightType.Survival:
                            WelbeVo.PriledexUnit.Leaderboards.Current.ReportOwnScore(score.Score + ManageLeaderboardSurvivalScore(survivalVictories));
                            break;
                        case FightType.Versus:
                            WelbeVo.PriledexUnit.Leaderboards.Current.ReportOwnScore(score.Score + ManageLeaderboardVersusScore());
                            break;
                    }
                }
            }
        });
    }

    /// <summary>
    /// Up to 4 wins each win is worth 2; from 5 on the score is 6 × wins − 20. Example: 4 gives 8,
    /// 5 gives 10, 8 gives 28.
    /// </summary>
    private int ManageLeaderboardSurvivalScore(int winCount)
    {
        if (winCount <= 4)
        {
            return winCount * 2;
        }
        else
        {
            return winCount * 6 - 20;
        }
    }

    private int ManageLeaderboardVersusScore()
    {
        BoxerDefinition enemyDefinition = FightManager.enemy;
        int enemyScore = enemyDefinition.Strength + enemyDefinition.Endurance + enemyDefinition.Agility;
        // Integer division rounds the summed stats down to whole tens. Example: 25 gives 10 × (1 +
        // 2) = 30, and 9 gives 10.
        return 10 * (1 + enemyScore / 10);
    }

    /// <summary>
    /// A win gives 10 experience per stat and 50 money, a loss half of that, each times multiplier;
    /// isWin comes from whether the win panel is shown.
    /// </summary>
    private void ManageFightResultRewards(bool isWin)
    {
        OWPersistentData data = OWDataStorage.Instance.SavedData;

        if (isWin)
        {
            data.strengthExperience += 10 * multiplier;
            data.enduranceExperience += 10 * multiplier;
            data.agilityExperience += 10 * multiplier;
            data.currentMoney += 50 * multiplier;
        }
        else
        {
            data.strengthExperience += 5 * multiplier;
            data.enduranceExperience += 5 * multiplier;
            data.agilityExperience += 5 * multiplier;
            data.currentMoney += 25 * multiplier;
        }
    }

    private void ManageStoryModeResult(Character loser)
    {
        OWPersistentData data = OWDataStorage.Instance.SavedData;
        bool playerWon = loser.IsPlayable == false;

        // Disable/Enable the "Next Fight" button
        nextButton.SetActive(playerWon && data.storyCombatIndex < 4);

        // Set winner in last fight
        data.storyFights[data.storyCombatIndex].winner = playerWon ? 1 : 2;

        if (playerWon)
        {
            data.storyCombatIndex++;

            // Passing 4 means all five fights are won. The chapter restarts from fight 0 with
            // newly generated fights, and the tournament-win popup is queued.
            if (data.storyCombatIndex > 4)
            {
                // Victory
                data.storyCombatIndex = 0;
                data.GenerateNewStoryChapterFights();
                storyModeFightMenuScreenType = typeof(StorySelectionScreen);
                GameManager.Instance.initialPopup = typeof(TournamentWinPopup);

                data.storyChapterIndex++;

                // After five chapters the chapter count wraps to 0 and prestige rises by one,
                // clamped to 0–8. Fights are generated again and the prestige popup replaces the
                // tournament popup.
                if (data.storyChapterIndex >= 5)
                {
                    data.storyChapterIndex = 0;
                    data.prestige = (data.prestige + 1).ClampTo(0, 8);
                    WelbeVo.PriledexUnit.Achievements.Current.UnlockAchievement("YOUR_STORY_MODE_ACHIEVEMENT_ID");
                    data.GenerateNewStoryChapterFights();
                    storyModeFightMenuScreenType = typeof(StorySelectionScreen);
                    GameManager.Instance.initialPopup = typeof(PrestigeIncreasePopup);
                }
            }
            else
            {
                // A mid-chapter win returns to the progress screen.
                storyModeFightMenuScreenType = typeof(StoryProgressScreen);
            }
        }
        else
        {
            // Defeat
            data.storyCombatIndex = 0;
            // A defeat also restarts the chapter with new fights.
            data.GenerateNewStoryChapterFights();
            storyModeFightMenuScreenType = typeof(StorySelectionScreen);
            GameManager.Instance.initialPopup = typeof(StoryDefeatedPopup);
        }

        OWDataStorage.Instance.Save();
    }

    private void ManageSurvivalModeResult(Character loser)
    {
        // Disable/Enable the "Next Fight" button
        nextButton.SetActive(loser.IsPlayable == false);
        OWPersistentData data = OWDataStorage.Instance.SavedData;

        if (loser.IsPlayable == false)
        {
            // Get latest survival fights and add current to them:
            List<ScriptedFight> fightList = new List<ScriptedFight>();
            // The stored array is copied into a list and the current fight appended, so the
            // history grows by one on every survival win.
            for (int index = 0; index < data.survivalFights.Length; index++)
            {
                fightList.Add(data.survivalFights[index]);
            }

            fightList.Add(FightManager.currentFight);

            data.survivalFights = fightList.ToArray();

            data.survivalCombatIndex++;
            // The check is made on every win from the eighth on.
            if (data.survivalCombatIndex >= 8)
            {
                WelbeVo.PriledexUnit.Achievements.Current.UnlockAchievement("YOUR_ACHIEVEMENT_ID");
            }
        }
        else
        {
            // A loss sets survival health to zero.
            data.survivalHealth = 0;
        }


        
        // The best record is checked after both outcomes; a loss leaves the index unchanged.
        if (data.survivalCombatIndex > data.bestSurvivalCombatIndex)
        {
            data.bestSurvivalCombatIndex = data.survivalCombatIndex;
        }
    }

    private void OnVideoWatched(ShowResult showResult)
    {
        // The popup is shown for every result. Only a finished video hides the button and doubles
        // the rewards, so the bonus can be earned once.
        RewardReceivedPopup popup = PopupManager.Instance.ShowPopup<RewardReceivedPopup>();
        popup.ShowResult = showResult;

        if(showResult == ShowResult.Finished)
        {
            videoButton.SetActive(false);
            multiplier = 2;
        }
    }

    private void ReturnToMainMenu(bool goToSpecificScreens)
    {
        if (goToSpecificScreens)
        {
            switch (FightManager.fightType)
            {
                case FightType.Versus:
                    GameManager.Instance.initialMenu = typeof(ArcadeModeCharacterPickScreen);
                    break;
                case FightType.Story:                    
                    GameManager.Instance.initialMenu = storyModeFightMenuScreenType;
                    break;
                case FightType.Survival:
                    GameManager.Instance.initialMenu = typeof(SurvivalProgressScreen);
                    break;
            }
        }

        // Rewards are granted only here, when leaving, so a video finished before leaving doubles
        // them.
        ManageFightResultRewards(win.activeSelf);   
        OWDataStorage.Instance.Save();
        // Saving comes before the scene load so the rewards are stored before this screen is
        // unloaded.
        SceneManager.LoadScene("MainMenu");
    }

    private IEnumerator PlayAnimation(Character loser)
    {
        // Wait
        yield return new WaitForSeconds(0.5f);

        // Check loser
        if (loser.IsPlayable)
        {
            lose.SetActive(true);
        }
        else
        {
            win.SetActive(true);
        }
    }

    private IEnumerator PlayResultSound(Character loser)
    {
        // Wait
        yield return new WaitForSeconds(0.5f);

        // Check loser
        if (loser.IsPlayable)
        {
            loseSound.Play();
        }
        else
        {
            winSound.Play();
        }
    }
}
