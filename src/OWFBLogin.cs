using System;
using UnityEngine;

/// <summary>
/// Facebook login and share, kept like OWLogin as one persistent instance.
/// </summary>
public class OWFBLogin : MonoBehaviour
{
    #region ACTIONS
    /// <summary>
    /// Invoke when the Facebook login succeeded.
    /// </summary>
    public static event Action<string> OnLoginFacebookSuccess = (string a) => { };
    /// <summary>
    /// Invoke when the Facebook login failed or was cancelled.
    /// </summary>
    public static event Action<string> OnLoginFacebookError = (string a) => { };
    #endregion

    static OWFBLogin instance;
    OWFacebookUserData userData = new OWFacebookUserData();

    public static OWFBLogin Instance { get { Initialize(); return instance; } }

    /// <summary>
    /// Profile of the logged Facebook user.
    /// </summary>
    public OWFacebookUserData UserData { get { return userData; } }

    public static void Initialize()
    {
        if (instance == null)
        {
            instance = new GameObject("OWFBLogin").AddComponent<OWFBLogin>();
            DontDestroyOnLoad(instance.gameObject);
        }
    }

    public void FBLogin()
    {
    }

    public void ShareScrenshot()
    {
    }
}
