/*
 * Lets a player short of story health recover by spending a medikit or by watching a rewarded
 * video.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class NotEnoughHealthPopUp : Popup
{
    /// <summary>
    /// A medikit heals 25, capped by GetMaximumHealth: 80 health with a 125 cap becomes 105. With
    /// no medikits, the medikit shortage popup opens instead. Either way this popup closes and the
    /// previous screen returns.
    /// </summary>
    public void OnUseMedikitButtonClicked()
    {
        OWPersistentData playerData = OWDataStorage.Instance.SavedData;
        if (playerData.currentMedikits > 0)
        {
            playerData.currentMedikits -= 1;
            playerData.storyHealth = Mathf.Min(playerData.storyHealth + 25, GetMaximumHealth());
        }
        else
        {
            NotEnoughOfResourcePopup popup = PopupManager.Instance.ShowPopup<NotEnoughOfResourcePopup>();
            popup.SetAsMedikit();
        }

        Close();
        ScreenManager.Instance.ShowPreviousScreen();
    }

    public void OnWatchVideoClicked()
    {
        var showOptions = new ShowOptions
        {
            resultCallback = OnVideoResult
        };
        Advertisement.Show("rewardedVideo", showOptions);
    }

    /// <summary>
    /// A finished video sets health to exactly 50, without the cap, saves, and opens
    /// StoryProgressScreen. Any other result only closes the popup.
    /// </summary>
    private void OnVideoResult(ShowResult showResult)
    {
        if(showResult == ShowResult.Finished)
        {
            OWPersistentData playerData = OWDataStorage.Instance.SavedData;
            playerData.storyHealth = 50;
            OWDataStorage.Instance.Save();
            ScreenManager.Instance.ShowScreen<StoryProgressScreen>();
        }
        else
        {
            Close();
        }
    }

    /// <summary>
    /// Returns 100 plus 25 for each stat point ExperienceToStats gives for endurance experience, so
    /// 1 point means 125.
    /// </summary>
    private int GetMaximumHealth()
    {
        OWPersistentData playerData = OWDataStorage.Instance.SavedData;
        return 100 + GameManager.Instance.ExperienceToStats(playerData.enduranceExperience) * 25;
    }
}
