/*
 * Builds the training scene from the static trainingType. It picks the matching stage entry and,
 * for strength and agility, spawns a boxer. It then instantiates the stage prefab and applies the
 * saved sound and music settings.
 */
using UnityEngine;

public class TrainingModeSelector : MonoBehaviour
{
    /// <summary>
    /// Static, so the mode persists across scene loads.
    /// </summary>
    public static TrainingType trainingType;

    public GameObject strenghtCanvas;
    public GameObject enduranceCanvas;
    public GameObject speedCanvas;
    public GameObject runningBoxer;
    public GameObject strenghtBoxer;

    private void Awake()
    {
        StageInfo info = null;
        if (trainingType == TrainingType.Strength)
        {
            // Strength uses stage entry 0, Endurance entry 1 and Agility entry 2.
            info = GameManager.Get<TrainingStageManager>().stageSet.Stages[0].StageInfo;
            GameObject boxerInstance = Instantiate(strenghtBoxer);
            boxerInstance.transform.position = GameObject.Find("BoxerStrenghtPosition").transform.position;
            boxerInstance.transform.rotation = GameObject.Find("BoxerStrenghtPosition").transform.rotation;
            // Named "Boxer2" so the scene managers can find its Animator by name; Endurance spawns
            // no boxer.
            boxerInstance.name = "Boxer2";
            strenghtCanvas.SetActive(true);
        }
        if (trainingType == TrainingType.Endurance)
        {
            info = GameManager.Get<TrainingStageManager>().stageSet.Stages[1].StageInfo;
            enduranceCanvas.SetActive(true);
            Debug.Log("B");
        }
        if (trainingType == TrainingType.Agility)
        {
            info = GameManager.Get<TrainingStageManager>().stageSet.Stages[2].StageInfo;
            GameObject boxerInstance = Instantiate(runningBoxer);
            boxerInstance.transform.position = GameObject.Find("BoxerRunningPosition").transform.position;
            boxerInstance.transform.rotation = GameObject.Find("BoxerRunningPosition").transform.rotation;
            boxerInstance.name = "Boxer2";
            speedCanvas.SetActive(true);
        }

        // If trainingType matches none of the three modes, info stays null here.
        GameObject.Instantiate(info.prefab);
    }

    void Start()
    {
        Singleton<GameManager>.Instance.SetSoundActive(OWDataStorage.Instance.SavedData.isSoundOn);
        Singleton<GameManager>.Instance.SetMusicActive(OWDataStorage.Instance.SavedData.isMusicOn);
    }

    void FixedUpdate()
    {
        
    }

    /// <summary>
    /// Shows the pause popup through PopupManager.
    /// </summary>
    public void PauseGame()
    {
        Singleton<PopupManager>.Instance.ShowPopup<PausePopup>();
    }
}
