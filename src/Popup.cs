/*
 * Shows and hides a UI popup by setting an animator's "Shown" flag and switching whether its
 * CanvasGroup takes input. Awake wires the optional buttons to Accept and Close. Accept runs a
 * subclass hook, raises its event, then closes if configured. Close runs its own hook, raises its
 * event, hides the popup and destroys the object.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent( typeof( CanvasGroup ) )]
public class Popup : MonoBehaviour
{
    [SerializeField]
    protected Animator popupPanelAnimator;

    [Header( "Common elements" )]
    [SerializeField]
    protected bool closeOnAccept = true;

    [SerializeField]
    protected Button acceptButton;

    [SerializeField]
    protected Button closeButton;

    protected CanvasGroup canvasGroup;

    /// <summary>
    /// The empty default handlers let these events be invoked with no subscribers.
    /// </summary>
    public event Action OnPopupAccept = () => { };

    public event Action OnPopupClose = () => { };

    public bool Shown
    {
        get
        {
            return popupPanelAnimator.GetBool( "Shown" );
        }
        set
        {
            SetOpenedState( value );
        }
    }

    protected virtual void Awake()
    {
        // RequireComponent guarantees this lookup finds a CanvasGroup.
        canvasGroup = GetComponent<CanvasGroup>();
        if ( acceptButton != null )
        {
            acceptButton.onClick.AddListener( Accept );
        }
        if ( closeButton != null )
        {
            closeButton.onClick.AddListener( Close );
        }
    }

    protected void SetOpenedState( bool opened )
    {
        if ( popupPanelAnimator != null )
        {
            popupPanelAnimator.SetBool( "Shown", opened );
        }
        // This runs even without an animator, so a hidden popup stops catching clicks.
        canvasGroup.blocksRaycasts = opened;
        canvasGroup.interactable = opened;
    }

    protected virtual void ClosingAction()
    {

    }

    protected virtual void AcceptingAction()
    {

    }

    protected void Accept()
    {
        AcceptingAction();
        OnPopupAccept();

        if ( closeOnAccept )
        {
            Close();
        }
    }

    protected void Close()
    {
        ClosingAction();
        OnPopupClose();

        SetOpenedState( false );
        // Destruction waits 0.5 seconds after hiding.
        Destroy( gameObject, 0.5f );
    }
}
