/*
 * Sells one gloves or pants item. SetContent stores the kind, identifier and price and shows the
 * sprite and price text. On accept, the saved money is checked, the price is taken, the item is
 * unlocked and the save is written, with PurchaseResult recording the outcome. When money is
 * short, it opens the money variant of NotEnoughOfResourcePopup and leaves the saved data
 * unchanged.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Offers one locked gloves or pants item for money. PurchaseResult tells the caller, once the
/// popup closes, what happened.
/// </summary>
public class BuyItemPopup : Popup
{
    public enum BuyResult
    {
        Cancelled,
        Purhased,
        NotEnoughMoney
    }

    [Header("Specific elements")]
    [SerializeField]
    private Image itemImage;
    [SerializeField]
    private TextMeshProUGUI priceText;

    private SkinElementType skinElementType;
    private int identifier;
    private int price;
    /// <summary>
    /// Stays Cancelled when accept never runs.
    /// </summary>
    private BuyResult purchaseResult = BuyResult.Cancelled;

    public BuyResult PurchaseResult
    {
        get { return purchaseResult; }
    }

    public void SetContent(SkinElementType skinElementType, int identifier, int price, Sprite sprite)
    {
        this.skinElementType = skinElementType;
        this.identifier = identifier;
        this.price = price;
        itemImage.sprite = sprite;
        priceText.text = price.ToString();
    }

    protected override void AcceptingAction()
    {
        OWPersistentData data = OWDataStorage.Instance.SavedData;
        // With 90 money and a price of 100 the result is NotEnoughMoney. Money equal to the price
        // passes.
        if (data.currentMoney < price)
        {
            purchaseResult = BuyResult.NotEnoughMoney;
            PopupManager.Instance.ShowPopup<NotEnoughOfResourcePopup>().SetAsMoney();
            return;
        }

        data.currentMoney -= price;
        // Only Gloves and Pants unlock an item by identifier.
        if (skinElementType == SkinElementType.Gloves)
        {
            data.UnlockGloves(identifier);
        }
        else if (skinElementType == SkinElementType.Pants)
        {
            data.UnlockPants(identifier);
        }
        purchaseResult = BuyResult.Purhased;
        OWDataStorage.Instance.Save();
    }
}
