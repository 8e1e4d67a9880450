/*
 * Base for screens that ScreenManager creates. Awake sets the Animator's Shown flag when an
 * Animator exists, enables input and calls OnShow. Hide reverses this, calls OnHide and destroys
 * the object after destructionTime seconds.
 */
using System.Collections;
using UnityEngine;

[RequireComponent( typeof( CanvasGroup ) )]
public class BaseScreen : MonoBehaviour {

    [SerializeField]
    protected Sprite background;

    protected Animator animator;
    protected CanvasGroup canvasGroup;

    [SerializeField]
    protected float destructionTime = 1.0f;
	
	#region Bindings

	public Sprite Background {
		get {
			return background;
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

        OnShow();
    }

	#endregion

	public void Hide() {
        if( animator != null ) {
            animator.SetBool( "Shown", false );
        }

        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;

        OnHide();
        StartCoroutine( StartAutoDestruction() );
    }

    public virtual void OnHide() {
        // For override
    }
    public virtual void OnShow() {
        // For override
    }

    IEnumerator StartAutoDestruction() {
        // The wait leaves time for the hide animation. ScreenManager may already have created the
        // next screen before this destroy runs.
        yield return new WaitForSeconds( destructionTime );
        Destroy( gameObject );
    }
}
