using System;
using UnityEngine;

/// <summary>
/// One chapter button of the story selection: won, locked or available icon, selection highlight.
/// A locked chapter does not report presses.
/// </summary>
public class ChapterDisplay : MonoBehaviour
{
    public event Action<int> OnPress = a => { };

    [SerializeField]
    private int chapterIdentifier;
    [SerializeField]
    private GameObject wonIcon;
    [SerializeField]
    private GameObject lockedIcon;
    [SerializeField]
    private GameObject availableEffect;
    [SerializeField]
    private GameObject selectionHighlight;

    private bool locked;

    public int ChapterIdentifier
    {
        get { return chapterIdentifier; }
    }

    public bool Won
    {
        set { wonIcon.SetActive(value); }
    }

    public bool Locked
    {
        set { locked = value; lockedIcon.SetActive(value); }
    }

    public bool Available
    {
        set { availableEffect.SetActive(value); }
    }

    public bool Selected
    {
        set { selectionHighlight.SetActive(value); }
    }

    public void OnClicked()
    {
        if (!locked)
        {
            OnPress(chapterIdentifier);
        }
    }
}
