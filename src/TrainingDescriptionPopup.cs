/*
 * Extends the training popup with a localized title and instructions keyed by the enum name, such
 * as PreTraining.Strength.Title and TrainingInstructions.Strength. Both are refreshed whenever
 * TrainingType is set.
 */
using TMPro;
using UnityEngine;

public class TrainingDescriptionPopup : TrainingPopup
{
    [Header("Specific")]
    [SerializeField]
    private TextMeshProUGUI titleText;
    [SerializeField]
    private TextMeshProUGUI captionText;

    protected override void UpdateContent()
    {
        base.UpdateContent();

        string titleKey = string.Format("PreTraining.{0}.Title", TrainingType.ToString());
        string captionKey = string.Format("TrainingInstructions.{0}", TrainingType.ToString());

        titleText.text = Localization.GetString(titleKey);
        captionText.text = Localization.GetString(captionKey);
    }
}
