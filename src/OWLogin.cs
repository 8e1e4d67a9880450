using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Class to operate with web server for user login.
/// </summary>
public class OWLogin : MonoBehaviour
{
    #region ACTIONS
    /// <summary>
    /// Invoke if the request or the database connection fails.
    /// </summary>
    public static event Action<string> OnCantConnectDatabase = (string a) => { };
    /// <summary>
    /// Invoke if the user was registered successfully.
    /// </summary>
    public static event Action<string> OnCreateUserSuccess = (string a) => { };
    /// <summary>
    /// The mail adress is not valid.
    /// </summary>
    public static event Action<string> OnInvalidUserError = (string a) => { };
    /// <summary>
    /// Sending Validation mail error.
    /// </summary>
    public static event Action<string> OnSendingValidationError = (string a) => { };
    /// <summary>
    /// Already Exist a mail adress.
    /// </summary>
    public static event Action<string> OnAlreadyExistUser = (string a) => { };
    /// <summary>
    /// The user login was successfully.
    /// </summary>
    public static event Action<string> OnLoginUserSuccess = (string a) => { };
    /// <summary>
    /// The user not exists or wrong password.
    /// </summary>
    public static event Action<string> OnLoginUserNotExist = (string a) => { };
    /// <summary>
    /// Not validated user
    /// </summary>
    public static event Action<string> OnLoginNotValidatedUser = (string a) => { };
    /// <summary>
    /// Forgot password request was success.
    /// </summary>
    public static event Action<string> OnForgotMailRequestSuccess = (string a) => { };
    /// <summary>
    /// Forgot password error sending mail
    /// </summary>
    public static event Action<string> OnForgotMailRequestError = (string a) => { };
    /// <summary>
    /// Invalid user trying to recover password
    /// </summary>
    public static event Action<string> OnForgotMailRequestInvalidUserError = (string a) => { };
    /// <summary>
    /// Recovery password success
    /// </summary>
    public static event Action<string> OnRecoveryPassSuccess = (string a) => { };
    /// <summary>
    /// Password not match changing password
    /// </summary>
    public static event Action<string> OnPasswordNotMatch = (string a) => { };
    #endregion

    // ATTRIBUTES -------------------------------------
    static OWLogin instance;
    /// <summary>
    /// Login Instance for sending requests to server.
    /// </summary>
    public static OWLogin Instance { get { Initialize(); return instance; } }

#pragma warning disable
    // SET/GET FROM OUTSIDE
    private string userID;

    /// <summary>
    /// Username profile for other method access.
    /// </summary>
    public string UserID { get { return userID; } set { this.userID = value; } }
#pragma warning restore

    // FUNCTIONS --------------------------------------
    /// <summary>
    /// Initialize login instance
    /// </summary>
    public static void Initialize()
    {
        // Unity's null check also treats a destroyed object as null, so once Deinitialize's
        // Destroy has taken effect, the next Instance access builds a new object.
        if (instance == null)
        {
            instance = new GameObject("OWLogin").AddComponent<OWLogin>();
            // Keeps the object across scene loads, so coroutines started on it are not stopped by
            // a scene change.
            DontDestroyOnLoad(instance.gameObject);
        }
    }

    /// <summary>
    /// Destroy login instance
    /// </summary>
    public static void Deinitialize() 
    {
        if (instance != null)
        {
            // instance is not cleared here, and Destroy is deferred to the end of the frame, so
            // Instance keeps returning the old object until then.
            Destroy(instance.gameObject);
        }
    }

    /// <summary>
    /// Create a new user in data base.
    /// </summary>
    /// <param name="user">username</param>
    /// <param name="password">password</param>
    public void CreateUser(string user, string password)
    {
        // The coroutine belongs to the singleton's persistent object rather than this component,
        // so it keeps running across scene loads and stops only if that object is destroyed or
        // deactivated.
        OWLogin.Instance.StartCoroutine(CreateUserRequest(user, password));
    }

    /// <summary>
    /// Try to execute login request whit username and password
    /// </summary>
    /// <param name="user">username</param>
    /// <param name="password">password</param>
    public void Login(string user, string password)
    {
        OWLogin.Instance.StartCoroutine(LoginRequest(user, password));
    }

    /// <summary>
    /// Try to execute a forgot password request whit username.
    /// </summary>
    /// <param name="user"></param>
    public void ForgotPassword(string user)
    {
        OWLogin.Instance.StartCoroutine(ForgotPasswordRequest(user));
    }

    /// <summary>
    /// Change password request
    /// </summary>
    /// <param name="user"></param>
    /// <param name="password"></param>
    /// <param name="password2"></param>
    public void ChangePassword(string user, string password, string password2)
    {
        OWLogin.Instance.StartCoroutine(ChangePasswordRequest(user, password, password2));
    }

	// PRIVATE METHODS
	/// <summary>
	/// Coroutine for a request change for password
	/// </summary>
	/// <param name="user"></param>
	/// <param name="password"></param>
	/// <param name="password2"></param>
	/// <returns></returns>
	private IEnumerator ChangePasswordRequest(string user, string password, string password2)
	{
		// If the OWSettings asset can't be loaded, Load returns null and this line throws. The
		// script name is appended as is, so phpFolderURL needs a trailing slash.
		string url = Resources.Load<OWSettings>("OWSettings").phpFolderURL + "OWChangePassword.php";

		string outPutMesage = string.Empty;
		WWWForm form = new WWWForm();
		form.AddField("username", user);
		form.AddField("password", password);
		// Its own name: of a repeated name, a PHP script reads only the last value.
		form.AddField("password2", password2);

		WWW www = new WWW(url, form);
		// Resumes once the request has finished, either with a response or with an error.
		yield return www;

		// A non-empty error takes priority; the response text is read only when the request itself
		// succeeded.
		string result = (!string.IsNullOrEmpty(www.error)) ? www.error : www.text;

		// Reply tokens are matched by substring in this order, so if a reply holds several tokens
		// the first branch listed wins. A reply matching none raises no event and logs an empty
		// string.
		if (result == www.error)
		{
			outPutMesage = "Error trying to send request. Check the path where this request is pointing.";
			// Every event starts with an empty handler, so raising one with no subscribers does
			// not throw.
			OWLogin.OnCantConnectDatabase(outPutMesage);
		}
		else if (result.Contains("ResultSuccess"))
		{
			outPutMesage = "Password updated successfully.";
			OWLogin.OnRecoveryPassSuccess(outPutMesage);
		}
		else if (result.Contains("PasswordNotMatch"))
		{
			outPutMesage = "Password not match.";
			OWLogin.OnPasswordNotMatch(outPutMesage);
		}
		else if (result.Contains("CantConnect"))
		{
			outPutMesage = "Couldn´t connect Data Base. Check file: DatabaseConection.php or the php" + url + ".";
			OWLogin.OnCantConnectDatabase(outPutMesage);
		}

		Debug.Log(outPutMesage);
	}
    /// <summary>
    /// Coroutine for the create-user request. The server must answer with one of the tokens below,
    /// otherwise no event is raised.
    /// </summary>
    private IEnumerator CreateUserRequest(string user, string password)
    {
        string url = Resources.Load<OWSettings>("OWSettings").phpFolderURL + "OWCreateUser.php";

        string outPutMesage = string.Empty;
        WWWForm form = new WWWForm();
        form.AddField("username", user);
        form.AddField("password", password);

        WWW www = new WWW(url, form);
        yield return www;

        string result = (!string.IsNullOrEmpty(www.error)) ? www.error : www.text;

        if (result == www.error)
        {
            outPutMesage = "Error trying to send request. Check the path where this request is pointing.";
            // A transport error raises the same event as a database failure reported by the
            // server; only the message differs.
            OWLogin.OnCantConnectDatabase(outPutMesage);
        }
        else if (result.Contains("ResultSuccess"))
        {
			outPutMesage = "New user created successfully. A verification mail has been sended to you.";
            OWLogin.OnCreateUserSuccess(outPutMesage);
        }
        else if (result.Contains("ResultInvalidUserName"))
        {
            outPutMesage = "Invalid user name. you have to type a valid mail adress.";
            OWLogin.OnInvalidUserError(outPutMesage);
        }
        else if (result.Contains("ResultProblemSendingMail"))
        {
			outPutMesage = "An error ocurrend sending mail to your adress. Try again later, or type in different e-mail.";
			OWLogin.OnSendingValidationError(outPutMesage);
        }
        else if (result.Contains("ResultAlreadyExist"))
        {
			outPutMesage = "Already exists an account with this mail adress. Try to recover your password.";
            OWLogin.OnAlreadyExistUser(outPutMesage);
        }
        else if (result.Contains("CantConnect"))
        {
			outPutMesage = "Couldn´t connect Data Base. Check file: DatabaseConection.php or the php" + url + ".";
			OWLogin.OnCantConnectDatabase(outPutMesage);
		}

        Debug.Log(outPutMesage);
    }

	/// <summary>
	/// Coroutine for login request
	/// </summary>
	/// <param name="user"></param>
	/// <param name="password"></param>
	/// <returns></returns>
	private IEnumerator LoginRequest(string user, string password)
	{
		string url = Resources.Load<OWSettings>("OWSettings").phpFolderURL + "OWLoginRequest.php";

		string outPutMesage = string.Empty;
		WWWForm form = new WWWForm();

		form.AddField("username", user);
		form.AddField("password", password);

		WWW www = new WWW(url, form);
		yield return www;

		string result = (!string.IsNullOrEmpty(www.error)) ? www.error : www.text;

		if (result == www.error)
		{
			outPutMesage = "Error trying to send request. Check the path where this request is pointing.";
			OWLogin.OnCantConnectDatabase(outPutMesage);
		}
		else if (result.Contains("ResultSuccess"))
		{
			// UserID is set only on a successful login; failed attempts leave the previous value
			// in place.
			Instance.UserID = user;

			outPutMesage = "Login Successfull.";
			OWLogin.OnLoginUserSuccess(outPutMesage);
		}
		else if (result.Contains("ResultNotExist"))
		{
			outPutMesage = "Invalid username/password.";
			OWLogin.OnLoginUserNotExist(outPutMesage);
		}
		else if (result.Contains("UserNotVerified"))
		{
			outPutMesage = "This account is not verified yet, check your mailbox.";
			OWLogin.OnLoginNotValidatedUser(outPutMesage);
		}
		else if (result.Contains("CantConnect"))
		{
			outPutMesage = "Couldn´t connect Data Base. Check file: DatabaseConection.php or the php" + url + ".";
			OWLogin.OnCantConnectDatabase(outPutMesage);
		}

		Debug.Log(outPutMesage);
	}

	/// <summary>
	/// Forgot password request
	/// </summary>
	/// <param name="user"></param>
	/// <returns></returns>
	private IEnumerator ForgotPasswordRequest(string user)
	{
		string url = Resources.Load<OWSettings>("OWSettings").phpFolderURL + "OWForgotPasswordRequest.php";

		string outPutMesage = string.Empty;
		WWWForm form = new WWWForm();

		form.AddField("username", user);

		WWW www = new WWW(url, form);
		yield return www;

		string result = (!string.IsNullOrEmpty(www.error)) ? www.error : www.text;

		// A failed mail is reported as MailSendingError here but as ResultProblemSendingMail when
		// creating a user, so the tokens are not interchangeable.
		if (result == www.error)
		{
			outPutMesage = "Error trying to send request. Check the path where this request is pointing.";
			OWLogin.OnCantConnectDatabase(outPutMesage);
		}
		else if (result.Contains("ResultSuccess"))
		{
			outPutMesage = "Check your mailbox to create your new password.";
			OWLogin.OnForgotMailRequestSuccess(outPutMesage);
		}
		else if (result.Contains("MailSendingError"))
		{
			outPutMesage = "Not has been posible to send mail.";
			OWLogin.OnForgotMailRequestError(outPutMesage);
		}
		else if (result.Contains("ResultNotExist"))
		{
			outPutMesage = "Invalid username.";
			OWLogin.OnForgotMailRequestInvalidUserError(outPutMesage);
		}
		else if (result.Contains("CantConnect"))
		{
			outPutMesage = "Couldn´t connect Data Base. Check file: DatabaseConection.php or the php" + url + ".";
			OWLogin.OnCantConnectDatabase(outPutMesage);
		}

		Debug.Log(outPutMesage);
	}
}
