/*
 * Plays a rewarded video ad and, when it closes, reports the outcome in a RewardReceivedPopup.
 * Energy is added and saved before that popup opens, and only when the view finished.
 */
using UnityEngine.Advertisements;

/// <summary>
/// Rewarded video that grants 2 energy when finished, saved right away.
/// </summary>
public class EnergyShopPopup : Popup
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
            OWDataStorage.Instance.SavedData.currentEnergy += 2;
            OWDataStorage.Instance.Save();
        }

        // This popup opens for every result, including skipped and failed views, and it receives
        // the result to display.
        RewardReceivedPopup popup = PopupManager.Instance.ShowPopup<RewardReceivedPopup>();
        popup.ShowResult = showResult;
    }
}
