/*
 * Asks the player for a star rating. Tapping a star sets the count. Accepting records the game as
 * rated, opens this app's store page only at four stars or more, and saves.
 */
using System.Collections.Generic;
using Extensions.UnityEngine;
using UnityEngine;
using UnityEngine.UI;

public class RateMePopup : Popup
{
    [Header("Graphic definitions")]
    [SerializeField]
    private Transform starHolder;
    [SerializeField]
    private Sprite enabledStarGraphic;
    [SerializeField]
    private Sprite disabledStarGraphic;

    [Header("Redirect URI")]
    [SerializeField]
    private string iosGameURI;

    private List<Image> starImageList;
    private int selectedStars = 5;

    protected override void Awake()
    {
        base.Awake();

        // The stars are the Image components of starHolder's children, so child order sets star
        // index. SetActiveStarCount needs this list built first.
        starImageList = new List<Image>(starHolder.ChildrenAsComponents<Image>());
        SetActiveStarCount(selectedStars);
    }

    private void OpenGameURI()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=" + Application.identifier);
    }

    protected override void AcceptingAction()
    {
        OWDataStorage.Instance.SavedData.isGameRated = true;

        if (selectedStars >= 4)
        {
            OpenGameURI();
        }

        OWDataStorage.Instance.Save();
    }

    public void SetActiveStarCount(int starCount)
    {
        selectedStars = starCount;

        for (int i = 0; i < starImageList.Count; i++)
        {
            // With 3 stars over 5 images, indices 0-2 get the enabled sprite and 3-4 the disabled
            // one.
            starImageList[i].sprite = (i < starCount) ? enabledStarGraphic : disabledStarGraphic;
        }
    }
}
