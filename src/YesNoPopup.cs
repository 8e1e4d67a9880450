/*
 * Confirmation popup whose four properties read and write its title, caption and button labels.
 * Each button raises its own event, then OnResponse with true for accept or false for cancel, and
 * then closes the popup.
 */
using TMPro;
using UnityEngine;

public class YesNoPopup : Popup {

    #region Responses

    /// <summary>
    /// All three events start with empty delegates, so the buttons work with no listeners attached.
    /// </summary>
    public event System.Action OnNegativeResponse = delegate { };
    public event System.Action OnPositiveResponse = delegate { };

    public event System.Action<bool> OnResponse = delegate { };

    #endregion

    #region Private fields

    [SerializeField]
    private TextMeshProUGUI title;

    [SerializeField]
    private TextMeshProUGUI caption;

    [SerializeField]
    private TextMeshProUGUI acceptLabel;

    [SerializeField]
    private TextMeshProUGUI cancelLabel;

    #endregion

    #region Bindings

    public string TitleText {

        get {
            return title.text;
        }

        set {
            title.text = value;
        }
    }

    public string CaptionText {

        get {
            return caption.text;
        }

        set {
            caption.text = value;
        }
    }

    public string PositiveButtonText {

        get {
            return acceptLabel.text;
        }

        set {
            acceptLabel.text = value;
        }
    }

    public string NegativeButtonText {

        get {
            return cancelLabel.text;
        }

        set {
            cancelLabel.text = value;
        }
    }

    #endregion

    #region Actions

    public void AcceptButtonAction() {
        OnPositiveResponse();
        OnResponse(true);
        Close();
    }

    public void CancelButtonAction() {
        OnNegativeResponse();
        OnResponse(false);
        Close();
    }

    #endregion
}
