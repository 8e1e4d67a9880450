using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Facebook login and share, kept like OWLogin as one persistent instance.
/// </summary>
public class OWFBLogin : MonoBehaviour
{
    #region ACTIONS
    /// <summary>
    /// Invoke when the Facebook login succeeded and the profile was read.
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

    /// <summary>
    /// Logs in with read permissions (initializing the SDK first), then reads the profile and its picture.
    /// </summary>
    public void FBLogin()
    {
        if (!FB.IsInitialized)
        {
            FB.Init(() =>
            {
                if (FB.IsInitialized)
                    FBLogin();
                else
                    OnLoginFacebookError("Failed to initialize Facebook.");
            });
            return;
        }
        FB.LogInWithReadPermissions(new List<string> { "public_profile", "email", "user_friends" }, OnLogin);
    }

    /// <summary>
    /// Uploads a screenshot of the current frame to the user's photos, asking for publish permission first.
    /// </summary>
    public void ShareScrenshot()
    {
        if (FB.IsLoggedIn && AccessToken.CurrentAccessToken.Permissions.Contains("publish_actions"))
        {
            StartCoroutine(ShareScreenshotRequest());
            return;
        }
        FB.LogInWithPublishPermissions(new List<string> { "publish_actions" }, result =>
        {
            if (!string.IsNullOrEmpty(result.Error) || result.Cancelled || !FB.IsLoggedIn)
                Debug.Log("Screenshot not shared: no permission to publish. " + result.Error);
            else
                StartCoroutine(ShareScreenshotRequest());
        });
    }

    void OnLogin(ILoginResult result)
    {
        if (!string.IsNullOrEmpty(result.Error) || result.Cancelled || !FB.IsLoggedIn)
        {
            OnLoginFacebookError(result.Cancelled ? "Facebook login cancelled." : "Facebook login failed. " + result.Error);
            return;
        }
        userData.userID = result.AccessToken.UserId;
        FB.API("/me?fields=first_name,last_name,gender,email,friends", HttpMethod.GET, OnProfile);
    }

    void OnProfile(IGraphResult result)
    {
        if (!string.IsNullOrEmpty(result.Error))
        {
            OnLoginFacebookError("Couldn´t read the Facebook profile. " + result.Error);
            return;
        }
        IDictionary<string, object> profile = result.ResultDictionary;
        userData.userFirstName = Read(profile, "first_name");
        userData.userLastName = Read(profile, "last_name");
        userData.userGender = Read(profile, "gender");
        userData.userMail = Read(profile, "email");
        object friends;
        userData.Friends = profile.TryGetValue("friends", out friends) ? (List<object>)((IDictionary<string, object>)friends)["data"] : new List<object>();
        // ExampleGUI makes its sprite from a 256x256 rect of the picture.
        FB.API("/me/picture?type=square&width=256&height=256", HttpMethod.GET, OnPicture);
    }

    void OnPicture(IGraphResult result)
    {
        if (!string.IsNullOrEmpty(result.Error))
        {
            OnLoginFacebookError("Couldn´t read the Facebook picture. " + result.Error);
            return;
        }
        userData.userProfileImage = result.Texture;
        OnLoginFacebookSuccess("Facebook login successful. Welcome " + userData.userFirstName + ".");
    }

    IEnumerator ShareScreenshotRequest()
    {
        // The screen can be read only once the frame is rendered.
        yield return new WaitForEndOfFrame();
        Texture2D screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        screenshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenshot.Apply();
        WWWForm form = new WWWForm();
        form.AddBinaryData("image", screenshot.EncodeToPNG(), "Screenshot.png");
        FB.API("me/photos", HttpMethod.POST, result => Debug.Log(string.IsNullOrEmpty(result.Error) ? "Screenshot shared on Facebook." : "Screenshot not shared. " + result.Error), form);
    }

    static string Read(IDictionary<string, object> profile, string key)
    {
        object value;
        return profile.TryGetValue(key, out value) ? value as string : string.Empty;
    }
}
