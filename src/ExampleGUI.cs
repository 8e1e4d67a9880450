/*
 * Drives a demo login and save menu. Buttons pass field text to the OWLogin, OWFBLogin and
 * OWDataStorage singletons, and the events those classes raise come back to handlers that print
 * their message to debugText. A successful account or Facebook login switches the visible panel
 * through the GUIGo methods, each of which hides every panel with CloseAll before enabling its
 * own. The singletons are initialized in OnEnable before any handler is attached, and the handlers
 * are detached in OnDisable, so events reach this component only while it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;


public class ExampleGUI : MonoBehaviour
{
    #region EDITOR GUI FIELDS

    [Header("Debugger")]
    [SerializeField] Text debugText;

    [Header("MainMenu")]
    [SerializeField] GameObject mainMenuPanel;

    [Header("CreateUserPanel")]
    [SerializeField] GameObject createUserPanel;
    [SerializeField] InputField createUser;
    [SerializeField] InputField createPass;

    [Header("LoginPanel")]
    [SerializeField] GameObject loginUserPanel;
    [SerializeField] InputField loginUser;
    [SerializeField] InputField loginPass;

    [Header("LoggedinPanel")]
    [SerializeField] GameObject loggedInPanel;

    [Header("FacebookPanel")]
    [SerializeField] GameObject facebookConnectedPanel;
    [SerializeField] Image userProfileImage;
    [SerializeField] Text userNameFB;
    [SerializeField] Text idFB;
    [SerializeField] Text genderFB;
    [SerializeField] Text mailFB;


    [Header("NewPasswordPanel")]
    [SerializeField] GameObject newPasswordPanel;
    [SerializeField] InputField newPasswordUserName;
    [SerializeField] InputField lastPassword;
    [SerializeField] InputField newPassword;
    [Header("CloudSavePanel")]
    [SerializeField] GameObject cloudSavePanel;
    #endregion
    #region DELEGATES SUSCRIPTIONS

    /// <summary>
    /// Initialize runs first so each singleton exists before its events are joined or a button
    /// calls Instance; OWDataStorage.Initialize creates its GameObject only when none exists, so
    /// re-enabling does not make a second one.
    /// </summary>
    private void OnEnable()
    {
        OWLogin.Initialize();
        OWFBLogin.Initialize();
        OWDataStorage.Initialize();

        // These events are reached through the type name and outlive this component, so every +=
        // here has a matching -= in OnDisable; without it a disabled or destroyed menu would go on
        // receiving callbacks.
        OWLogin.OnCantConnectDatabase += OnCantConnectDatabase;
        OWLogin.OnCreateUserSuccess += OnCreateUserSuccess;
        OWLogin.OnInvalidUserError += OnInvalidUserError;
        OWLogin.OnSendingValidationError += OnSendingValidationError;
        OWLogin.OnAlreadyExistUser += OnAlreadyExistUser;
        OWLogin.OnLoginUserSuccess += OnLoginUserSuccess;
        OWLogin.OnLoginNotValidatedUser += OnLoginNotValidatedUser;
        OWLogin.OnLoginUserNotExist += OnLoginUserNotExist;
        OWLogin.OnForgotMailRequestSuccess += OnForgotMailRequestSuccess;
        OWLogin.OnForgotMailRequestError += OnForgotMailRequestError;
        OWLogin.OnForgotMailRequestInvalidUserError += OnForgotMailRequestInvalidUserError;
        OWLogin.OnRecoveryPassSuccess += OnRecoveryPassSuccess;
        OWLogin.OnPasswordNotMatch += OnPasswordNotMatch;

        OWFBLogin.OnLoginFacebookSuccess += OnLoginFacebookSuccess;
        OWFBLogin.OnLoginFacebookError += OnLoginFacebookError;
    }
    private void OnDisable()
    {
        OWLogin.OnCantConnectDatabase -= OnCantConnectDatabase;
        OWLogin.OnCreateUserSuccess -= OnCreateUserSuccess;
        OWLogin.OnInvalidUserError -= OnInvalidUserError;
        OWLogin.OnSendingValidationError -= OnSendingValidationError;
        OWLogin.OnAlreadyExistUser -= OnAlreadyExistUser;
        OWLogin.OnLoginUserSuccess -= OnLoginUserSuccess;
        OWLogin.OnLoginNotValidatedUser -= OnLoginNotValidatedUser;
        OWLogin.OnLoginUserNotExist -= OnLoginUserNotExist;
        OWLogin.OnForgotMailRequestSuccess -= OnForgotMailRequestSuccess;
        OWLogin.OnForgotMailRequestError -= OnForgotMailRequestError;
        OWLogin.OnForgotMailRequestInvalidUserError -= OnForgotMailRequestInvalidUserError;
        OWLogin.OnRecoveryPassSuccess -= OnRecoveryPassSuccess;
        OWLogin.OnPasswordNotMatch -= OnPasswordNotMatch;

        OWFBLogin.OnLoginFacebookSuccess -= OnLoginFacebookSuccess;
        OWFBLogin.OnLoginFacebookError -= OnLoginFacebookError;
    }
    #endregion
    #region DELEGATES CALLBACKS
    /// <summary>
    /// Most outcomes only report: the result string is shown as it is and the current panel stays
    /// unchanged.
    /// </summary>
    void OnCantConnectDatabase(string result)
    {
        ShowDebug(result);
    }

    void OnCreateUserSuccess(string result)
    {
        ShowDebug(result);
    }

    void OnInvalidUserError(string result)
    {
        ShowDebug(result);
    }

    void OnSendingValidationError(string result)
    {
        ShowDebug(result);
    }

    void OnAlreadyExistUser(string result)
    {
        ShowDebug(result);
    }

    void OnLoginUserSuccess(string result)
    {
        ShowDebug(result);
        // Of the account events, only this one changes the screen, opening the logged-in panel
        // together with the cloud save panel.
        GUIGoLoggedInPanel();
    }

    void OnLoginNotValidatedUser(string result)
    {
        ShowDebug(result);
    }

    void OnLoginUserNotExist(string result)
    {
        ShowDebug(result);
    }

    void OnForgotMailRequestSuccess(string result)
    {
        ShowDebug(result);
    }

    void OnForgotMailRequestError(string result)
    {
        ShowDebug(result);
    }

    void OnForgotMailRequestInvalidUserError(string result)
    {
        ShowDebug(result);
    }

    void OnRecoveryPassSuccess(string result)
    {
        ShowDebug(result);
    }

    void OnPasswordNotMatch(string result)
    {
        ShowDebug(result);
    }
    #endregion
    #region Facebook
    void OnLoginFacebookSuccess(string result)
    {
        // The Facebook fields are filled before the panel switch by reading
        // OWFBLogin.Instance.UserData, so that data must already be in place when this event
        // fires.
        ShowFacebookData();
        GUIGoFacebookInPanel();
        ShowDebug(result);
    }
    void OnLoginFacebookError(string result)
    {
        ShowDebug(result);
    }
    #endregion
    #region UI CALLBACKS
    /// <summary>
    /// Method called when a user clicks on "Create" button
    /// </summary>
    public void OnClickCreateUserAction()
    {
        // Field text is passed as typed, with no local checks, so validation is left to OWLogin.
        OWLogin.Instance.CreateUser(createUser.text, createPass.text);
    }
    /// <summary>
    /// Method called when a user clicks on "LogIn" button
    /// </summary>
    public void OnClickLogInAction()
    {
        OWLogin.Instance.Login(loginUser.text, loginPass.text);
    }
    /// <summary>
    /// Method called when a user clicks on "Client" button
    /// </summary>
    public void OnClickPasswordRequestAction()
    {
        // This reuses the login panel's user field, so the user name must be typed there before a
        // password mail is requested.
        OWLogin.Instance.ForgotPassword(loginUser.text);
    }
    /// <summary>
    /// Method called when a user clicks on "Request" button
    /// </summary>
    public void OnClickChangePasswordAction()
    {
        OWLogin.Instance.ChangePassword(newPasswordUserName.text, lastPassword.text, newPassword.text);
    }
    #region FACEBOOK
    /// <summary>
    /// Method called when a user clicks on "Facebook" button
    /// </summary>
    public void OnClickFacebookLogin()
    {
        OWFBLogin.Instance.FBLogin();
    }
    /// <summary>
    /// Method called when a user clicks on "Facebook" button
    /// </summary>
    public void OnClickFacebookShare()
    {
        OWFBLogin.Instance.ShareScrenshot();
    }
    #endregion

    #region CLOUD SAVE/LOAD
    public void OnClickNewData()
    {
        // This only replaces the in-memory save with a fresh OWPersistentData; nothing is written
        // until Save is called.
        OWDataStorage.Instance.NewData();
    }
    public void OnClickSave()
    {
        // OWDataStorage.Save posts to the server when Facebook is logged in or OWLogin has a
        // non-empty UserID, and otherwise writes an XML file under Application.persistentDataPath;
        // its outcome is raised through OWDataStorage's own events, not through ShowDebug.
        OWDataStorage.Instance.Save();
    }
    public void OnClickLoad()
    {
        // A cloud load runs as a coroutine, so SavedData is replaced only after the request
        // finishes, not when this call returns; a guest load reads the file at once, or starts
        // fresh data when no file exists.
        OWDataStorage.Instance.Load();
    }
    #endregion
    #endregion
    #region GUI METHODS
    public void GUIGoMainMenu()
    {
        CloseAll();
        mainMenuPanel.SetActive(true);
    }
    public void GUIGoSignIn()
    {
        CloseAll();
        createUserPanel.SetActive(true);
    }
    public void GUIGoLogIn()
    {
        CloseAll();
        loginUserPanel.SetActive(true);
    }
    void GUIGoLoggedInPanel()
    {
        CloseAll();
        loggedInPanel.SetActive(true);
        cloudSavePanel.SetActive(true);
    }
    void GUIGoChangePasswordPanel()
    {
        CloseAll();
        newPasswordPanel.SetActive(true);
    }
    void GUIGoFacebookInPanel()
    {
        CloseAll();
        facebookConnectedPanel.SetActive(true);
        cloudSavePanel.SetActive(true);
    }
    /// <summary>
    /// Hides all seven panels, so each GUIGo method shows only the panels it enables next; a new
    /// panel has to be added here, or it stays visible across screens. debugText is not touched and
    /// keeps its last message.
    /// </summary>
    void CloseAll()
    {
        cloudSavePanel.SetActive(false);
        newPasswordPanel.SetActive(false);
        facebookConnectedPanel.SetActive(false);
        loggedInPanel.SetActive(false);
        mainMenuPanel.SetActive(false);
        createUserPanel.SetActive(false);
        loginUserPanel.SetActive(false);
    }
    #endregion

    #region PRIVATE METHODS
    /// <summary>
    /// The text is replaced rather than added to, so only the latest message is visible.
    /// </summary>
    public void ShowDebug(string report)
    {
        debugText.text = report;
    }
    void ShowFacebookData()
    {
        idFB.text = OWFBLogin.Instance.UserData.userID;
        userNameFB.text = OWFBLogin.Instance.UserData.userFirstName + " " + OWFBLogin.Instance.UserData.userLastName;
        // The sprite is cut as a 256 by 256 rect from the texture's origin, so the profile image
        // must be a Texture2D of at least that size; the as cast gives null for any other Texture
        // type.
        userProfileImage.sprite = Sprite.Create(OWFBLogin.Instance.UserData.userProfileImage as Texture2D, new Rect(0, 0, 256, 256), new Vector2(0, 0));
        genderFB.text = OWFBLogin.Instance.UserData.userGender;
        mailFB.text = OWFBLogin.Instance.UserData.userMail;
    }
    #endregion
}
