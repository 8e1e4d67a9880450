/*
 * Shows the content block for the chosen training type. Setting TrainingType calls the virtual
 * UpdateContent, which subclasses extend.
 */
using UnityEngine;

public class TrainingPopup : Popup
{
    [SerializeField]
    protected GameObject strengthContent;
    [SerializeField]
    protected GameObject enduranceContent;
    [SerializeField]
    protected GameObject agilityContent;

    private TrainingType trainingType;

    public TrainingType TrainingType
    {
        get { return trainingType; }
        set
        {
            trainingType = value;
            UpdateContent();
        }
    }    

    protected virtual void UpdateContent()
    {
        // Exactly one block is active for Strength, Endurance or Agility, and any other value
        // hides all three.
        strengthContent.SetActive(trainingType == TrainingType.Strength);
        enduranceContent.SetActive(trainingType == TrainingType.Endurance);
        agilityContent.SetActive(trainingType == TrainingType.Agility);
    }
}
