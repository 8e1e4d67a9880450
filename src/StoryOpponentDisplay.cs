/*
 * Fills one story-mode opponent card with a localized fight name, a live boxer portrait, the
 * boxer's name and a win marker. Each SetContent call destroys the previous portrait before making
 * a new one, and OnDestroy releases the last one.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class StoryOpponentDisplay : MonoBehaviour
{
    //Opponent Panel references
    //Right
    [SerializeField]
    TextMeshProUGUI fightNameText = null;

    [SerializeField]
    RawImage boxerPortrait = null;

    [SerializeField]
    TextMeshProUGUI boxerNameText = null;

    //Left
    [SerializeField]
    GameObject winGroup = null;
 
    //Reference to real time portraits
    RealtimePortrait realtimePortrait;

    void OnDestroy()
    {
        if(realtimePortrait != null)
             realtimePortrait.Destroy();
    }

    public void SetContent(int fightIndex, BoxerDefinition boxerDefinition, bool isDefeated)
    {
        //Fight Name
        string nameKey = string.Format("GUI.Story.Fight{0}", fightIndex);
        // The key is built from the index, e.g. fightIndex 3 gives "GUI.Story.Fight3".
        fightNameText.text = Localization.GetString(nameKey);

        //Get access to the stored data
        var storedData = OWDataStorage.Instance.SavedData;
        
        //Character Portrait
        if(realtimePortrait != null)
            realtimePortrait.Destroy(); 
        // With a null definition the old texture stays in place, but the color below makes it
        // fully transparent; a defeated boxer is tinted black, otherwise white.
        if(boxerDefinition != null)
        {
            realtimePortrait = boxerDefinition.CreateRealTimePortrait(12.5f); 
            boxerPortrait.texture = realtimePortrait.Texture; 
        }

        //Character silhouette or image of defeated
        boxerPortrait.color = boxerDefinition == null ? new Color(0f,0f,0f,0f) : isDefeated ? Color.black : Color.white;

        //Character Name
        string unknown = Localization.CurrentLanguage == "en" ? "UNKNOWN" : "Desconocido";
        // A null definition shows "UNKNOWN" in English or the Spanish label otherwise.
        boxerNameText.text = boxerDefinition != null ? boxerDefinition.CharacterName : unknown;

        //VictoryIcon
        winGroup.SetActive(isDefeated);
    }
}
