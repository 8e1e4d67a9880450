/*
 * A message popup with a settable caption. ForceClose lets other code close it, and Start forces a
 * canvas layout refresh.
 */
using UnityEngine;
using TMPro;

public class WaitingPopup : Popup
{
    [SerializeField]
    private TextMeshProUGUI caption;

    public string CaptionText
    {
        get { return caption.text; }
        set { caption.text = value; }
    }

    public void ForceClose()
    {
        Close();
    }

    private void Start()
    {
        Canvas.ForceUpdateCanvases();
    }
}
