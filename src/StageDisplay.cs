using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One stage in the stage picker: name and preview from the StageManager; pressing it reports the
/// stage identifier.
/// </summary>
public class StageDisplay : MonoBehaviour
{
    public event Action<int> OnPress = a => { };

    [SerializeField]
    private TextMeshProUGUI nameText;
    [SerializeField]
    private Image previewImage;
    [SerializeField]
    private GameObject selectionHighlight;

    private int stageIdentifier;

    public int StageIdentifier
    {
        get { return stageIdentifier; }
    }

    public bool Selected
    {
        set { selectionHighlight.SetActive(value); }
    }

    public void SetStage(int identifier)
    {
        stageIdentifier = identifier;
        var stage = GameManager.Get<StageManager>().GetGameStage(identifier);
        nameText.text = stage.Name;
        previewImage.sprite = stage.Preview;
        Selected = false;
    }

    public void OnClicked()
    {
        OnPress(stageIdentifier);
    }
}
