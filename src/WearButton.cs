/*
 * When enabled, shows the lock icon if this glove or pants id is not unlocked in saved data. On
 * click, a locked item opens BuyItemPopup with this button's price, id and icon. An unlocked item
 * copies this button's wear sprite onto the shared static pressedButtonImage, when that is set.
 * The glove and pants flags are checked independently, so a button with both set acts for both
 * types.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Button for a single glove or pants item. Opens the purchase popup for locked items, otherwise applies the item's image to the pressed button.
/// </summary>
public class WearButton : MonoBehaviour
{
    /// <summary>
    /// Static, so a single target image is shared by every WearButton; whichever image is assigned
    /// here receives the sprite.
    /// </summary>
    public static Image pressedButtonImage;

    [SerializeField]
    private int price = 0;
    [SerializeField]
    private int id = 0;
    [SerializeField]
    public bool isGloveItem = false;
    [SerializeField]
    public bool isPantItem = false;
    [SerializeField]
    private GameObject lockIcon = null;
    [SerializeField]
    private Sprite itemIcon = null;
    [SerializeField]
    private Image wearImage = null;

    //============================================================================================================//

    private void OnEnable()
    {
        if (isGloveItem)
        {
            // The lock state is read only on enable, so the icon does not change until the button
            // is enabled again.
            lockIcon.SetActive(!OWDataStorage.Instance.SavedData.IsGlovesIdentifierUnlocked(id));
        }

        if (isPantItem)
        {
            lockIcon.SetActive(!OWDataStorage.Instance.SavedData.IsPantsIdentifierUnlocked(id));
        }
    }

    //============================================================================================================//

    public void OnButtonClick()
    {
        if (isGloveItem)
        {
            if (!OWDataStorage.Instance.SavedData.IsGlovesIdentifierUnlocked(id))
            {
                var popup = PopupManager.Instance.ShowPopup<BuyItemPopup>();
                // This click only opens the purchase popup; no sprite is applied on this press.
                popup.SetContent(SkinElementType.Gloves, id, price, itemIcon);
            }
            else if (pressedButtonImage != null)
            {
                pressedButtonImage.sprite = wearImage.sprite;
            }
        }

        if (isPantItem)
        {
            if (!OWDataStorage.Instance.SavedData.IsPantsIdentifierUnlocked(id))
            {
                var popup = PopupManager.Instance.ShowPopup<BuyItemPopup>();
                popup.SetContent(SkinElementType.Pants, id, price, itemIcon);
            }
            else if (pressedButtonImage != null)
            {
                pressedButtonImage.sprite = wearImage.sprite;
            }
        }
    }
}
