using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// One survival round entry; a null boxer means a round that is not yet known.
/// </summary>
public class SurvivalOpponentDisplay : MonoBehaviour
{
    //Opponent Panel references
    [SerializeField]
    TextMeshProUGUI roundNumberText = null;

    [SerializeField]
    RawImage boxerPortrait = null;

    [SerializeField]
    TextMeshProUGUI boxerNameText = null;

    [SerializeField]
    Transform starHolder = null;

    [SerializeField]
    GameObject winGroup = null;

    [SerializeField]
    GameObject unknownIcon = null;

    //Reference to real time portraits
    RealtimePortrait realtimePortrait;

    void OnDestroy()
    {
        if(realtimePortrait != null)
             realtimePortrait.Destroy();
    }

    /// <summary>
    /// roundNumber is zero-based and shown one higher; starCount lights that many stars (0 lights
    /// none), unlike the prestige stars.
    /// </summary>
    public void SetUp(int roundNumber, BoxerDefinition boxerDefinition, int starCount, bool winIcon)
    {
        //Get access to the stored data
        var storedData = OWDataStorage.Instance.SavedData;

        //Round Name
        string round = storedData.currentLanguage == "en" ? "Round" : "Ronda";
        roundNumberText.text = string.Format("{0} {1}", round, roundNumber+1); //We set +1 because arrays begin with 0

        //Character Portrait
        if(realtimePortrait != null)
            realtimePortrait.Destroy(); 
        if(boxerDefinition != null)
        {
            // The previous portrait is released before a new one is made, so repeated SetUp calls
            // never leave a texture behind.
            realtimePortrait = boxerDefinition.CreateRealTimePortrait(-20f);  
            boxerPortrait.texture = realtimePortrait.Texture; 
        }

        //Character silhouette or image of defeated
        boxerPortrait.color = boxerDefinition == null ? new Color(0f,0f,0f,0f) : winIcon ? Color.black : Color.white;
        unknownIcon.SetActive(boxerDefinition == null);

        //Character Name
        string unknown = Localization.CurrentLanguage == "en" ? "UNKNOWN" : "Desconocido";
        boxerNameText.text = boxerDefinition != null ? boxerDefinition.CharacterName : unknown;

        //Star Number
        //Activate only the correct Star count
        for(int i =0; i < starHolder.childCount; i++)
        {
            var childStar = starHolder.GetChild(i).gameObject;
            childStar.SetActive(i < starCount);
        }

        //VictoryIcon
        winGroup.SetActive(winIcon);
    }
}
