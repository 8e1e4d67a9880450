/*
 * Builds the story-mode fight ladder from saved data. Initialize sets the preview of the stage at
 * the saved chapter index and a chapter title, then calls UpdateContent. UpdateContent creates one
 * opponent display per fight in order, up to and including the slot after the first fight with
 * winner 0.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StoryFightTree : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI championshipNameText;
    [SerializeField] private Image stagePreviewImage;
    [SerializeField] private StoryOpponentDisplay storyOpponentDisplayPrefab;
    [SerializeField] private Transform storyOpponentDisplayHolder;

    public void Initialize()
    {
        // Stages is indexed directly by storyChapterIndex, so that index must lie within the stage
        // set.
        var data = OWDataStorage.Instance.SavedData;

        if (stagePreviewImage != null)
        {
            stagePreviewImage.sprite = GameManager.Get<StageManager>()
                                                  .stageSet.Stages[data.storyChapterIndex].Preview;
        }

        // Any language code other than "en" gets the "Fase" title. The number shown is the index
        // plus one, so chapter 0 reads as 1.
        championshipNameText.text = data.currentLanguage == "en"
            ? "Stage " + (data.storyChapterIndex + 1)
            : "Fase " + (data.storyChapterIndex + 1);

        UpdateContent();
    }

    private StoryOpponentDisplay CreateOpponentDisplay()
    {
        var opponentDisplay = Instantiate(storyOpponentDisplayPrefab);
        opponentDisplay.transform.SetParent(storyOpponentDisplayHolder, false);
        return opponentDisplay;
    }

    private void UpdateContent()
    {
        var data = OWDataStorage.Instance.SavedData;

        // Example with winners 1, 1, 0, 0, 1: fights 0 and 1 get their definition with true, fight
        // 2 gets its definition with false, and fight 3 gets null and ends the loop, so fight 4
        // gets no display. If no winner is 0, every fight gets true.
        var hasEncounteredNextOpponent = false;
        var hasHandledNextOpponent = false;

        for (var i = 0; i < data.storyFights.Length; i++)
        {
            var fight = data.storyFights[i];
            if (fight.winner == 0 && !hasHandledNextOpponent)
            {
                hasEncounteredNextOpponent = true;
            }

            var opponentDisplay = CreateOpponentDisplay();
            var definition = GameManager.Get<BoxerManager>().GetBoxer(fight.foeCharacterIdentifier).BoxerDefinition;

            if (!hasEncounteredNextOpponent && !hasHandledNextOpponent)
            {
                opponentDisplay.SetContent(i, definition, true);
            }
            else if (hasEncounteredNextOpponent)
            {
                opponentDisplay.SetContent(i, definition, false);
                hasEncounteredNextOpponent = false;
                hasHandledNextOpponent = true;
            }
            else if (hasHandledNextOpponent)
            {
                opponentDisplay.SetContent(i, null, false);
                break;
            }
        }
    }
}
