/*
 * Plays a rewarded video and adds 100 money only when it finishes. For any result it opens
 * RewardReceivedPopup so the player sees the outcome.
 */
using UnityEngine.Advertisements;
using UnityEngine.Events;

public class MoneyShopPopup : Popup
{
    public void OnVideoButtonClicked()
    {
        ShowOptions showOptions = new ShowOptions()
        {
            resultCallback = ResultCallback
        };

        Advertisement.Show("rewardedVideo", showOptions);
    }

    private void ResultCallback(ShowResult showResult)
    {
        if (showResult == ShowResult.Finished)
        {
            OWDataStorage.Instance.SavedData.currentMoney += 100;
        }

        RewardReceivedPopup popup = PopupManager.Instance.ShowPopup<RewardReceivedPopup>();
        popup.ShowResult = showResult;
    }
}
