/*
 * Shows a localized caption for a rewarded-video outcome. Assigning ShowResult stores the value
 * and rewrites the caption at once.
 */
using UnityEngine.Advertisements;
using TMPro;
using UnityEngine;

public class RewardReceivedPopup : Popup
{
    [SerializeField]
    private TextMeshProUGUI caption;

    private ShowResult showResult;

    public ShowResult ShowResult
    {
        get { return showResult; }
        set
        {
            showResult = value;
            UpdatePopupMode(value);
        }
    }

    private void UpdatePopupMode(ShowResult value)
    {
        if (showResult == ShowResult.Finished)
        {
            caption.text = Localization.GetString("RewardReceivedPopup.Success");
        }
        else
        {
            // For a result other than Finished, the key uses the enum name, such as
            // RewardReceivedPopup.Failure.Skipped. That text is then inserted into the general
            // failure message.
            string resultText = Localization.GetString(string.Format("RewardReceivedPopup.Failure.{0}", value.ToString()));
            caption.text = Localization.GetStringFormatted(Localization.CurrentLanguage, "RewardReceivedPopup.Failure", resultText);
        }
    }
}
