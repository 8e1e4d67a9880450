/*
 * A generic titled message with one button. Its three text properties read and write the
 * serialized TextMeshPro labels directly, so those references must be assigned before any property
 * is used.
 */
using UnityEngine;
using TMPro;

public class MessageBoxPopup : Popup
{
    [SerializeField]
    private TextMeshProUGUI title;
    [SerializeField]
    private TextMeshProUGUI caption;
    [SerializeField]
    private TextMeshProUGUI buttonLabel;

    public string TitleText
    {
        get { return title.text; }
        set { title.text = value;}
    }

    public string CaptionText
    {
        get { return caption.text; }
        set { caption.text = value;}
    }

    public string ButtonText
    {
        get { return buttonLabel.text; }
        set { buttonLabel.text = value;}
    }
}
