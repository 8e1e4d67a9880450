using System;
using System.Collections.Generic;
using UnityEngine;

[Prefab( "Managers/PopupManager", false )]
public class PopupManager : Singleton<PopupManager> {

    #region Private serialized fields

    /// <summary>
    /// Prefabs of the different popups.
    /// </summary>
    [Header( "Prefab definition" )]
    [SerializeField]
    private List<Popup> popups = new List<Popup>();

    [Header( "Popup holder" )]
    [SerializeField]
    private Transform popupHolder;

    #endregion

    #region Public interfaces

    /// <summary>
    /// Instantiates the prefab of exactly type T under the holder and shows it. Popups close and
    /// destroy themselves (Popup.Close).
    /// </summary>
    public T ShowPopup<T>() where T : Popup {
        return (T)ShowPopup( typeof( T ) );
    }

    /// <summary>
    /// Matches the prefab's exact runtime type; returns null if no prefab matches.
    /// </summary>
    public Popup ShowPopup( Type type ) {

        for( int i = 0; i < popups.Count; ++i ) {

            if( popups[ i ].GetType() == type ) {
                var popup = Instantiate( popups[ i ] );
                popup.transform.SetParent( popupHolder != null ? popupHolder : transform, false );
                popup.Shown = true;
                return popup;
            }
        }

        Debug.LogErrorFormat( "No popup prefab of type {0}.", type );
        return null;
    }

    #endregion
}
