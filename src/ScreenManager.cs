/*
 * Singleton that swaps UI screens. A request by type or index becomes an index into the screens
 * prefab list. A coroutine then hides unneeded decorations, adds missing ones and hides every live
 * screen. It waits screenChangeDelay unless an instant change was requested, then instantiates the
 * new screen under screenHolder. The transitioning flag blocks further requests during the wait,
 * and currentScreenIndex with previousScreenIndex track where to go back. Backgrounds are shown on
 * a secondary Image that fades in, fades out or crossfades, and OnScreenChange subscribers receive
 * each newly created screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Prefab( "Managers/ScreenManager", false )]
public class ScreenManager : Singleton<ScreenManager> {

    #region Event declarations

    /// <summary>
    /// Starts with an empty delegate, so raising it needs no null check.
    /// </summary>
    public event Action<BaseScreen> OnScreenChange = delegate { };

    #endregion

    #region Private serialized fields

    [Header( "Background configuration" )]
    [SerializeField]
    private Image secondaryBackgroundImage;

    [Header( "Misc" )]
    [SerializeField]
    private float screenChangeDelay = 0.5f;

    [Header( "Screen holder" )]
    [SerializeField]
    private Transform screenHolder;

    [Header( "Decoration holder" )]
    [SerializeField]
    private Transform decorationHolder;

    /// <summary>
    /// Prefabs of the different screens.
    /// </summary>
    [Header( "Prefab definition" )]
    [SerializeField]
    private List<BaseScreen> screens;

    /// <summary>
    /// Prefabs of the different decorations.
    /// </summary>
    [SerializeField]
    private List<BaseDecoration> decorations;

    #endregion

    #region Private fields

    private BaseScreen currentScreen;
    /// <summary>
    /// Stays at -1 until the first screen is shown. It is also the value previousScreenIndex takes
    /// after the first switch.
    /// </summary>
    private int currentScreenIndex = -1;
    /// <summary>
    /// Set by the ShowScreenInstantly methods and cleared by the switch that skips its delay.
    /// </summary>
    private bool instantChangeActive = false;

    #endregion

    #region Private protected fields

    private int previousScreenIndex = -1;
    /// <summary>
    /// True from just before the delay until the new screen is in place and listeners have run.
    /// ShowScreen and ShowPreviousScreen ignore requests while it is set.
    /// </summary>
    private bool transitioning = false;
    private Camera interfaceCamera;
    private Canvas interfaceCanvas;

    #endregion

    #region Bindings

    public BaseScreen CurrentScreen {
        get {
            return currentScreen;
        }
    }

    public int CurrentScreenIndex {
        get {
            return currentScreenIndex;
        }
    }

    public Camera Camera {

        get {
            return interfaceCamera;
        }
    }

    #endregion

    #region Monobehaviour callbacks

    void Awake() {
        // The camera of the first child Canvas is exposed as Camera. Without a canvas it stays
        // null and an error is logged.
        interfaceCanvas = GetComponentInChildren<Canvas>();

        if( interfaceCanvas != null ) {
            interfaceCamera = interfaceCanvas.worldCamera;
        }
        else {
            Debug.LogErrorFormat( "A canvas is not attached to the screen manager as a child." );
        }
    }

    #endregion

    #region Public interfaces

    public T GetScreenOfType<T>() where T : BaseScreen {

        // Searches live screen instances, not prefabs, so a screen that is hiding but not yet
        // destroyed can match. Only the exact type counts, not subclasses.
        var currentScreens = screenHolder.GetComponentsInChildren<BaseScreen>();

        for( int i = 0; i < currentScreens.Length; ++i ) {

            if( currentScreens[ i ].GetType() == typeof( T ) ) {
                return (T)currentScreens[ i ];
            }
        }

        return null;
    }

    public T GetDecorationOfType<T>() where T : BaseDecoration {

        // Like GetScreenOfType, but a decoration only matches when it reports itself visible on
        // the current screen.
        var currentDecorations = decorationHolder.GetComponentsInChildren<BaseDecoration>();

        for( int i = 0; i < currentDecorations.Length; ++i ) {

            bool visibleInScreen = currentDecorations[ i ].VisibleInScreen( currentScreenIndex );

            if( visibleInScreen && currentDecorations[ i ].GetType() == typeof( T ) ) {
                return (T)currentDecorations[ i ];
            }
        }

        return null;
    }

    /// <summary>
    /// A method that swaps out screens.
    /// </summary>
    public void ShowScreen( int screenIndex ) {
        // The range check comes before the transitioning check, so a bad index throws even during
        // a transition.
        if( screenIndex < 0 || screenIndex >= screens.Count ) {
            throw new ArgumentOutOfRangeException( "screenIndex" );
        }

        if( !transitioning ) {
            StartCoroutine( StartSwitchingToScreen( screenIndex ) );
        }
    }

    public void ShowScreen( Type type ) {

        // Matches the prefab's exact type, and when nothing matches no switch starts.
        for( int i = 0; i < screens.Count; ++i ) {
            var screen = screens[ i ];

            if( screen.GetType() == type ) {
                ShowScreen( i );
                break;
            }
        }
    }

    public void ShowScreen<T>() where T : BaseScreen {
        for( int i = 0; i < screens.Count; ++i ) {
            var screen = screens[ i ];

            if( screen.GetType() == typeof( T ) ) {
                ShowScreen( i );
                break;
            }
        }
    }

    public void ShowScreenInstantly<T>() where T : BaseScreen {
        // The flag makes the next switch skip screenChangeDelay.
        instantChangeActive = true;

        ShowScreen<T>();
    }

    public void ShowScreenInstantly( Type type ) {
        instantChangeActive = true;

        ShowScreen( type );
    }

    /// <summary>
    /// Shows the previous screen without the use of a hard-coded index.
    /// </summary>
    public void ShowPreviousScreen() {
        // Going back also sets previousScreenIndex to the screen being left. After showing 2 then
        // 5, this returns to 2, and a second call goes back to 5. Until two screens have been
        // shown, the index is -1 and nothing happens.
        if( !transitioning && previousScreenIndex >= 0 ) {
            StartCoroutine( StartSwitchingToScreen( previousScreenIndex ) );
        }
    }

    #endregion

    #region Internal coroutine definitions

    private IEnumerator StartBackgroundFadeIn( Sprite background, float totalTime ) {

        secondaryBackgroundImage.sprite = background;

        float time = 0.0f;
        // Progress runs from 0 to 1 and doubles as the alpha. With totalTime 1 at 60 frames per
        // second, it gains about 0.017 a frame, so the fade takes about 60 frames.
        float inverseTotalTime = 1.0f / totalTime;

        while( time < 1.0f ) {
            secondaryBackgroundImage.color = new Color( 1.0f, 1.0f, 1.0f, time );

            time += Time.deltaTime * inverseTotalTime;

            yield return null;
        }

        // The loop can end with alpha just below 1, so full opacity is set here.
        secondaryBackgroundImage.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
    }

    private IEnumerator StartBackgroundFadeOut( float totalTime ) {

        float time = 0.0f;
        float inverseTotalTime = 1.0f / totalTime;

        while( time < 1.0f ) {
            secondaryBackgroundImage.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f - time );

            time += Time.deltaTime * inverseTotalTime;

            yield return null;
        }

        // A null sprite is the no-background state that the next switch checks.
        secondaryBackgroundImage.sprite = null;
        secondaryBackgroundImage.color = new Color( 1.0f, 1.0f, 1.0f, 0.0f );
    }

    private IEnumerator StartCrossfadingBackgrounds( Sprite background, float totalTime ) {

        // The two fades run one after the other, so a crossfade lasts twice totalTime.
        yield return StartBackgroundFadeOut( totalTime );

        yield return StartBackgroundFadeIn( background, totalTime );
    }

    private IEnumerator StartSwitchingToScreen( int targetScreenIndex ) {

        // Requesting the screen already shown does nothing and leaves transitioning unset.
        if( currentScreenIndex != targetScreenIndex ) {

            var currentDecorations = decorationHolder.GetComponentsInChildren<BaseDecoration>();

            // We hide the decorations that will not be necessary in the upcoming screen.
            for( int i = 0; i < currentDecorations.Length; ++i ) {

                bool visibleInScreen = currentDecorations[ i ].VisibleInScreen( targetScreenIndex );

                if( !visibleInScreen ) {
                    currentDecorations[ i ].Hide();
                }
            }

            // We add the decorations for the new screen that will not be already there.
            for( int i = 0; i < decorations.Count; ++i ) {

                var decoration = decorations[ i ];

                bool visibleInScreen = decoration.VisibleInScreen( targetScreenIndex );

                // Matching is by exact type, so a decoration type already present under the holder
                // is not added again.
                if( visibleInScreen && !ExistsDecorationOfType( decoration.GetType() ) ) {

                    var newDecoration = Instantiate( decoration );
                    newDecoration.transform.SetParent( decorationHolder.transform, false );
                }
            }

            // Recorded before currentScreenIndex changes, so ShowPreviousScreen can return here.
            previousScreenIndex = currentScreenIndex;
            transitioning = true;

            // This local array holds live screen instances, while this.screens below still refers
            // to the prefab list.
            var screens = screenHolder.GetComponentsInChildren<BaseScreen>();

            for( int i = 0; i < screens.Length; ++i ) {
                // Each hidden screen destroys itself after its own destructionTime. With the
                // defaults of 1.0 s and a 0.5 s delay, the old screen stays alongside the new one
                // for about half a second.
                screens[ i ].Hide();
            }

            if( instantChangeActive ) {
                instantChangeActive = false;
            }
            else {
                yield return new WaitForSeconds( screenChangeDelay );
            }

            var targetScreen = Instantiate( this.screens[ targetScreenIndex ] );
            targetScreen.transform.SetParent( screenHolder.transform, false );

            currentScreenIndex = targetScreenIndex;
            currentScreen = targetScreen;

            // Naive implementation
            if( secondaryBackgroundImage.sprite == null && currentScreen.Background != null ) {
                // No background before and one now fades in; one before and none now fades out;
                // both present crossfades, even when the sprite is the same; neither changes
                // nothing.
                StartCoroutine( StartBackgroundFadeIn( currentScreen.Background, 1.0f ) ); // Could add a gradient.
            }
            else if( secondaryBackgroundImage.sprite != null && currentScreen.Background == null ) {
                StartCoroutine( StartBackgroundFadeOut( 1.0f ) ); // Could add a gradient.
            }
            else if( secondaryBackgroundImage.sprite != null && currentScreen.Background != null ) {
                StartCoroutine( StartCrossfadingBackgrounds( currentScreen.Background, 1.0f ) ); // Could add a gradient.
            }

            OnScreenChange( currentScreen );

            // Cleared only after OnScreenChange has run, so requests made from its handlers are
            // ignored.
            transitioning = false;
        }
    }

    #endregion

    #region Utility methods

    /// <summary>
    /// Checks live decorations under the holder by exact type.
    /// </summary>
    private bool ExistsDecorationOfType( Type type ) {

        var currentDecorations = decorationHolder.GetComponentsInChildren<BaseDecoration>();

        for( int i = 0; i < currentDecorations.Length; ++i ) {

            if( currentDecorations[ i ].GetType() == type ) {
                return true;
            }
        }

        return false;
    }

    #endregion
}
