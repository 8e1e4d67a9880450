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
        set { SetActive(wonIcon, value); }
    }

    public bool Locked
    {
        set { locked = value; SetActive(lockedIcon, value); }
    }

    public bool Available
    {
        set { SetActive(availableEffect, value); }
    }

    public bool Selected
    {
        set { SetActive(selectionHighlight, value); }
    }

    public void OnClicked()
    {
        if (!locked)
        {
            OnPress(chapterIdentifier);
        }
    }

    private static void SetActive(GameObject target, bool active)
    {
        if (target != null)
        {
            target.SetActive(active);
        }
    }
}
