/*
 * Fills a popup with one button per sprite of the chosen skin element type and marks each button
 * locked or unlocked from saved player data. Initialize must run before the popup is used. It
 * clears old buttons, sets the header and sprite list for the type, and builds new buttons.
 * Pressing an unlocked button records its index, raises OnSkinElementPick and closes the popup.
 * Pressing a locked one opens BuyItemPopup with a price. When that popup closes, a purchase raises
 * the pick event, and any result other than Cancelled closes this popup.
 */
using System;
using TMPro;
using UnityEngine;
using Extensions.UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup displayed when selecting hair style, hair color, gloves or pants. Shown after clicking on respective skin element selecting UI.
/// </summary>
public class SkinElementPickPopup : Popup
{
    //============================================================================================================//

    /// <summary>
    /// Player selected new skin element and closed this Popup.
    /// </summary>
    public event System.Action<SkinElementType, int> OnSkinElementPick = (a, b) => { };

    //============================================================================================================//

    [Header("Specific elements")]
    [SerializeField]
    private SkinDefinition skinDefinition = null;
    [SerializeField]
    private SkinElementType skinElementType = default(SkinElementType);

    [SerializeField]
    private SkinElementButton skinElementButtonPrefab = null;
    [SerializeField]
    private Transform skinElementButtonHolder = null;
    [SerializeField]
    private TextMeshProUGUI headerText = null;

    /// <summary>
    /// Keeps its last value, 0 at first, until an unlocked button is pressed.
    /// </summary>
    private int resultIdentifier = 0;

    //============================================================================================================//

    /// <summary>
    /// Gets the result skin element index picked by player to use.
    /// </summary>
    public int ResultIdentifier
    {
        get
        {
            return resultIdentifier;
        }
    }

    //============================================================================================================//

    public void Initialize(SkinElementType skinElementType)
    {
        this.skinElementType = skinElementType;

        // remove old skin element selection UI
        skinElementButtonHolder.DestroyChildren();

        OWPersistentData playerOwnedItems = OWDataStorage.Instance.SavedData;
        // An empty default means an unmatched type produces no buttons.
        Sprite[] currentButtonsSprites = new Sprite[0];
        // The default predicate treats every index as unlocked; only gloves and pants replace it,
        // so every hair colour and hair style is selectable.
        Predicate<int> IsItemIdentifierUnlocked = (i) => true;
        
        switch (skinElementType)
        {
            case SkinElementType.Gloves:
                headerText.text = Localization.GetString("SelectWear.Gloves");
                currentButtonsSprites = skinDefinition.gloveSprites;
                IsItemIdentifierUnlocked = playerOwnedItems.IsGlovesIdentifierUnlocked;
                break;
            case SkinElementType.HairColor:
                headerText.text = Localization.GetString("SelectWear.HairColor");
                currentButtonsSprites = skinDefinition.hairColorSprites;
                break;
            case SkinElementType.HairStyle:
                headerText.text = Localization.GetString("SelectWear.HairStyle");
                currentButtonsSprites = skinDefinition.hairStyleSprites;
                break;
            case SkinElementType.Pants:
                headerText.text = Localization.GetString("SelectWear.Pants");
                currentButtonsSprites = skinDefinition.pantsSprites;
                IsItemIdentifierUnlocked = playerOwnedItems.IsPantsIdentifierUnlocked;
                break;
        }

        // create skin list of selected element type
        for (int i = 0; i < currentButtonsSprites.Length; i++)
        {
            // The loop index is the button's identifier, so the order of sprites in the
            // SkinDefinition arrays defines the ids used by the saved unlock data.
            var sprite = currentButtonsSprites[i];

            var elementButton = Instantiate(skinElementButtonPrefab);
            elementButton.transform.SetParent(skinElementButtonHolder, false);

            elementButton.IsUnlocked = IsItemIdentifierUnlocked(i);
            elementButton.ItemSprite = sprite;
            elementButton.ItemIdentifier = i;
            // Each handler is tied to its button, and the buttons are destroyed on the next
            // Initialize.
            elementButton.OnPress += MakeSelection;
        }
    }

    private void MakeSelection(SkinElementButton skinElementButton)
    {
        if (skinElementButton.IsUnlocked)
        {
            resultIdentifier = skinElementButton.ItemIdentifier;
            OnSkinElementPick(skinElementType, skinElementButton.ItemIdentifier);
            Close();
        }
        else
        {
            // Gloves cost 600 and any other locked type costs 800; only gloves and pants can be
            // locked here, so pants cost 800.
            int price = skinElementType == SkinElementType.Gloves ? 600 : 800;
            var popup = PopupManager.Instance.ShowPopup<BuyItemPopup>();
            popup.SetContent(skinElementType, skinElementButton.ItemIdentifier, price, skinElementButton.ItemSprite);
            popup.SetContent(skinElementType, skinElementButton.ItemIdentifier, price, skinElementButton.ItemSprite);
            popup.OnPopupClose += () =>
            {
                // A cancelled purchase leaves this popup open so another item can be chosen; any
                // other result closes it, and only a purchase also raises the pick event.
                if (popup.PurchaseResult == BuyItemPopup.BuyResult.Cancelled)
                    return;

                if (popup.PurchaseResult == BuyItemPopup.BuyResult.Purhased)
                    OnSkinElementPick(skinElementType, skinElementButton.ItemIdentifier);

                Close();
            };
        }
    }
}
