using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The button that can be selected by player during clothing change. Contains one of available hair style, hair color, glove or pants sprite.
/// </summary>
public class SkinElementButton : MonoBehaviour
{
    //============================================================================================================//

    public event System.Action<SkinElementButton> OnPress = (a) => { };

    //============================================================================================================//

    [SerializeField]
    private Image itemImage = null;
    [SerializeField]
    private GameObject lockImage = null;
    
    private int itemIdentifier = 0;
    
    //============================================================================================================//

    /// <summary>
    /// Gets whether item is available to purchase and equip or not.
    /// </summary>
    public bool IsUnlocked
    {
        get
        {
            // With no lock image assigned, every item counts as unlocked and the setter has
            // nothing to change, so the locked state lives only in the lock image's active flag.
            return lockImage != null ? !lockImage.activeSelf : true;
        }
        set
        {
            if (lockImage != null)
            {
                lockImage.SetActive(!value);
            }
        }
    }

    /// <summary>
    /// Get identifier of this sprite in list of clothings that were available for purchase.
    /// </summary>
    public int ItemIdentifier
    {
        get
        {
            return itemIdentifier;
        }
        set
        {
            itemIdentifier = value;
        }
    }

    /// <summary>
    /// Gets or sets element sprite.
    /// </summary>
    public Sprite ItemSprite
    {
        get
        {
            return itemImage.sprite;
        }
        set
        {
            itemImage.sprite = value;
        }
    }

    //============================================================================================================//

    public void OnClicked()
    {
        // OnPress starts with an empty handler, so invoking it never needs a null check.
        OnPress.Invoke(this);
    }
}
