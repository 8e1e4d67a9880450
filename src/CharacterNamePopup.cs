using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks for the player's boxer name. Accept keeps the popup open while the name is empty.
/// </summary>
public class CharacterNamePopup : Popup
{
    [Header("Specific elements")]
    [SerializeField]
    private InputField nameInputField;

    protected override void Awake()
    {
        base.Awake();
        // Closing is done by AcceptingAction once a name is stored.
        closeOnAccept = false;
    }

    protected override void AcceptingAction()
    {
        string characterName = nameInputField.text == null ? string.Empty : nameInputField.text.Trim();
        if (characterName.Length == 0)
        {
            return;
        }

        OWDataStorage.Instance.SavedData.playerCharacterName = characterName;
        OWDataStorage.Instance.Save();
        GameManager.Instance.CheckForCharacters();
        Close();
    }
}
