/*
 * Base for UI decorations that ScreenManager keeps under its decoration holder. Awake caches an
 * optional Animator and the required CanvasGroup, sets the Animator's Shown flag and enables
 * input, and Hide clears the flag and blocks input without destroying the object.
 */
using Extensions.UnityEngine.UI;
using UnityEngine;

[RequireComponent( typeof(CanvasGroup) )]
public class BaseDecoration : MonoBehaviour {

    #region Private fields and serialized fields

    protected Animator animator;
    protected CanvasGroup canvasGroup;

    [SerializeField]
    protected float destructionTime = 1.0f;

    #endregion

    #region Bindings

    public bool Interactable {
        get {
            return canvasGroup.interactable;
        }

        set {
            // The CanvasGroup is looked up here when not cached yet, so setting this before Awake
            // still works.
            if( canvasGroup == null ) {
                canvasGroup = GetComponent<CanvasGroup>();
            }

            if( value ) {
                canvasGroup.EnableAllInteraction();
            }
            else {
                canvasGroup.DisableAllInteraction();
            }
        }
    }

    protected bool Shown {

        get {
            return animator.GetBool( "Shown" );
        }

        set {
        }
    }

    #endregion

    #region Monobehaviour callbacks

    protected virtual void Awake() {

        animator = GetComponent<Animator>();
        canvasGroup = GetComponent<CanvasGroup>();

        if( animator != null ) {
            animator.SetBool( "Shown", true );
        }

        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
    }

    #endregion

    public void Hide() {
        if( animator != null ) {
            animator.SetBool( "Shown", false );
        }

        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
    }

    /// <summary>
    /// By default a decoration belongs on every screen. ScreenManager asks this on each switch to
    /// decide what to hide or add.
    /// </summary>
    public virtual bool VisibleInScreen( int screenIndex ) {
        return true;
    }
}
