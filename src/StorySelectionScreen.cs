using UnityEngine;
using UnityEngine.UI;
using Extensions.System;
using TMPro;
using WelbeVo;

/// <summary>
/// Chapter selection: handles finishing the whole story, shows prestige, and marks chapters won,
/// locked or available.
/// </summary>
public class StorySelectionScreen : BaseScreen
{
    [SerializeField]
    Transform starHolder = null;

    [SerializeField]
    TextMeshProUGUI championshipLevel = null;    

    [SerializeField]
    StoryChapter[] chapters = null;

    [SerializeField]
    ChapterDisplay[] chapterDisplays = null;

    [SerializeField]
    Button continueButton = null;

    StoryChapter selectedChapter;

    /// <summary>
    /// base.Awake must run first because it sets up the back button.
    /// </summary>
    protected override void Awake()
    {
        // Call base (BACK BUTTON, MUST DO FIRST)
        base.Awake();

        // Initialize selected chapter to null
        selectedChapter = null;

        // Disable continue button
        continueButton.interactable = false;

        // Ensure story mode progress is within bounds
        var storedData = OWDataStorage.Instance.SavedData;

        //If chapter index is higher than top of array, that means that the player have finished the story mode.
        // So, character levels up!!, and the story begins again
        if(storedData.storyChapterIndex > 4 || //we check this first  to protect an IndexOutOfBounds error
              (storedData.storyChapterIndex == 4 && storedData.IsStoryChapterCompletedSuccessfully()))
        {
            //Win the game once you finish the 5 chapters
            PriledexUnit.Achievements.Current.UnlockAchievement("YOUR_STORY_MODE_ACHIEVEMENT_ID");

            // After the fifth chapter is won, the story restarts at chapter 0 with one more
            // prestige and fresh fights.
            storedData.storyChapterIndex = 0;
            // Prestige is clamped to 0..8 so it always indexes the nine championship names.
            storedData.prestige = (storedData.prestige + 1).ClampTo (0, 8); //Ints as Arrays start with 0, so 0 to 8 = 9 names
            storedData.GenerateNewStoryChapterFights();
        }

        championshipLevel.text = storedData.currentLanguage == "en" ? Singleton<GameManager>.Instance.engChampionshipNames[storedData.prestige] 
                                                                     : Singleton<GameManager>.Instance.espChampionshipNames[storedData.prestige];

        for(int iChild = 0; iChild < starHolder.childCount; iChild++)
        {
            var childStar = starHolder.GetChild(iChild).gameObject;
            childStar.SetActive(iChild <= storedData.prestige);
        }

        // Chapters before the saved index show won, later ones show locked, and the current one
        // shows available.
        for (int iChapterDisplay = 0; iChapterDisplay < chapterDisplays.Length; iChapterDisplay++)
        {
            // Listen
            chapterDisplays[iChapterDisplay].OnPress += OnChapterButtonPressed;

            //Set right icon
            if(iChapterDisplay < storedData.storyChapterIndex)
            {
                //Victory Icon on the chapters you won
                chapterDisplays[iChapterDisplay].Won = true;
            }
            else if (iChapterDisplay > storedData.storyChapterIndex)
            {
                //Locked Icon on the chapters you don't have access yet
                chapterDisplays[iChapterDisplay].Locked = true;
            }
            else if (iChapterDisplay == storedData.storyChapterIndex)
            {
                //The chapter that corresponds, don't put any icon, just a light effect
                chapterDisplays[iChapterDisplay].Available = true;
            }
        }   
    }

    /// <summary>
    /// Unsubscribes the handlers added in Awake.
    /// </summary>
    public override void OnHide()
    {
        for (int iChapterDisplay = 0; iChapterDisplay < chapterDisplays.Length; iChapterDisplay++)
        {
            chapterDisplays[iChapterDisplay].OnPress -= OnChapterButtonPressed;
        }
    }
    
    // Back button
    public void OnBackButtonClicked()
    {
        // Show previous screen
        Singleton<ScreenManager>.Instance.ShowScreen<MainScreen>();
    }

    //Button action to chapter progress screen
    public void OnContinueButtonClicked()
    {
        //Load the selected chapter in the StoryModeManager
        var storyManager = GameManager.Get<StoryModeManager>();
        // selectedChapter is never null here, because Continue is only enabled after a chapter is
        // found.
        storyManager.selectedChapter = selectedChapter;

        //Save chapter index permanently
        OWDataStorage.Instance.SavedData.storyChapterIndex = selectedChapter.Identifier;
        Debug.Log("SET TO:" + OWDataStorage.Instance.SavedData.storyChapterIndex);

        // Show screen
        Singleton<ScreenManager>.Instance.ShowScreen<StoryProgressScreen>();

    }
    
    /// <summary>
    /// Looks up the chapter by identifier; when none matches, the selection stays null and Continue
    /// is disabled.
    /// </summary>
    public void OnChapterButtonPressed(int chapterIdentifier)
    {
        // Get selected chapter
        selectedChapter = System.Array.Find(chapters, (StoryChapter chapter) => chapter.Identifier == chapterIdentifier);

        // Select chapter
        if (selectedChapter != null)
        {  
            for (int iChapterDisplay = 0; iChapterDisplay < chapterDisplays.Length; iChapterDisplay++)
            {
                chapterDisplays[iChapterDisplay].Selected = (chapterDisplays[iChapterDisplay].ChapterIdentifier == selectedChapter.Identifier);
            }
        }

        // Enable/disable continue button
        continueButton.interactable = selectedChapter != null;
    }
}
