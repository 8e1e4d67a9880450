using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using Facebook.Unity;

public class OWDataStorage : MonoBehaviour
{
    #region DELEGATES
    /// <summary>
    /// Each event starts with an empty handler, so raising it with no subscribers never throws a
    /// NullReferenceException.
    /// </summary>
    public static Action OnSaveDataSuccess = () => { };
    public static Action OnSaveDataError = () => { };
    public static Action OnLoadDataSuccess = () => { };
    public static Action OnLoadDataError = () => { };
    public static Action OnEmptyLoad = () => { };
    #endregion
    /// <summary>
    /// This class has the methods to save and load data for guest users.
    /// Save and load data in a local file in XMLFormat
    /// </summary>
    public class GuestSave : OWDataStorage
    {
        public static void SaveData(string path)
        {
            bool success = true;
            try
            {
                Debug.Log(path);
                byte[] dataBytes = OWSerializer.SerializeXML(Instance.SavedData, typeof(OWPersistentData));
                File.WriteAllBytes(path, dataBytes);
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
                success = false;
            }
            // The event is raised after the try block, so an exception thrown by a success handler
            // is not reported as a save error.
            if (success)
                OnSaveDataSuccess();
            else
                OnSaveDataError();
        }
        public static void LoadData(string path)
        {
            // Only a missing file is handled here. Read or parse exceptions propagate to the
            // caller. With no file, fresh data is created and OnEmptyLoad fires before
            // OnLoadDataSuccess.
            if (!File.Exists(path))
            {
                Debug.Log("Not data found. Creating new save data file...");
                CreateData();
                OnEmptyLoad();
            }
            else
            {
                Debug.Log("SavedGame Loaded Successfully");
                byte[] dataBytes = File.ReadAllBytes(path);
                Instance.SavedData = (OWPersistentData)OWSerializer.DeserializeXML(dataBytes, typeof(OWPersistentData));
            }
            OnLoadDataSuccess();
        }
        /// <summary>
        /// Call this method only in the first time your game run. Call it also when you need to rest your persistent data.
        /// </summary>
        public static void CreateData()
        {
            Instance.SavedData = new OWPersistentData();

        }
    }
    /// <summary>
    /// This class has the methods to save and load data for logged users
    /// Save and load data in XMLFormat
    /// </summary>
    public class CloudSave : OWDataStorage
    {
        /// <summary>
        /// Saves data in cloud. Data is accesible from any device
        /// </summary>
        public static void SaveData()
        {
            Instance.StartCoroutine(Instance.SaveRequest());
        }
        /// <summary>
        /// Loads data from cloud. Data is accesible from any device
        /// </summary>
        public static void LoadData()
        {
            Instance.StartCoroutine(Instance.LoadRequest());
        }
        /// <summary>
        /// Call this method only in the first time your game run. Call it also when you need to rest your persistent data.
        /// </summary>
        public static void CreateData()
        {
            Instance.SavedData = new OWPersistentData();
        }
    }

    static OWDataStorage instance;
    //all the data to save in the server
    OWPersistentData savedData;
    string fileName = "savedata.dat";

    public static OWDataStorage Instance
    {
        get
        {
            // Never returns null. Unity's overloaded == also treats a destroyed object as null, so
            // Initialize recreates the object after Deinitialize has taken effect.
            Initialize();
            return instance;
        }
    }
    public OWPersistentData SavedData
    {
        get
        {
            return savedData;
        }

        set
        {
            savedData = value;
        }
    }
    protected string Path
    {
        get
        {
            // For example, persistentDataPath followed by "/savedata.dat".
            return Application.persistentDataPath + "/" + fileName;
        }
    }


    public static void Initialize()
    {
        if (instance == null)
        {
            instance = new GameObject("OWDataStorage").AddComponent<OWDataStorage>();
            // Kept across scene loads so running coroutines and the saved data survive scene
            // changes.
            DontDestroyOnLoad(instance.gameObject);
        }
    }

    public static void Deinitialize()
    {
        if (instance != null)
        {
            Destroy(instance.gameObject);
        }
    }
    /// <summary>
    /// Save the savedGame depending on the kind of login the user has done
    /// </summary>
    public void Save()
    {
        // The cloud is used when there is a Facebook session or a non-empty OW user ID. Otherwise
        // the local file is used.
        if (FB.IsLoggedIn || !string.IsNullOrEmpty(OWLogin.Instance.UserID))
        {
            CloudSave.SaveData();
        }
        else
        {
            GuestSave.SaveData(Path);
        }
    }
    /// <summary>
    /// Load the savedata depending on the kind of login the user has done
    /// </summary>
    public void Load()
    {
        if (FB.IsLoggedIn || !string.IsNullOrEmpty(OWLogin.Instance.UserID))
        {
            CloudSave.LoadData();
        }
        else
        {
            GuestSave.LoadData(Path);
        }
    }
    /// <summary>
    /// Creates a new data for this session
    /// </summary>
    public void NewData()
    {
        Instance.SavedData = new OWPersistentData();
    }












    /// <summary>
    /// Coroutine to save the information of a logged user
    /// </summary>
    public IEnumerator SaveRequest()
    {
        Debug.Log(Application.identifier + "   " + OWFBLogin.Instance.UserData.userID + "   " + OWLogin.Instance.UserID);
        WWWForm form = new WWWForm();
        // "-1" marks an absent ID, since the user may be logged in through only one of the two
        // services.
        string userID = !string.IsNullOrEmpty(OWLogin.Instance.UserID) ? OWLogin.Instance.UserID : "-1";
        string facebookID = FB.IsLoggedIn ? OWFBLogin.Instance.UserData.userID : "-1";
        Debug.Log(userID);
        form.AddField("userID", userID);
        form.AddField("facebookID", facebookID);
        form.AddField("gameBundle", Application.identifier);
        // The XML bytes are sent as a UTF-8 string. LoadRequest turns the response text back into
        // bytes with the same encoding.
        form.AddField("savedData", Encoding.UTF8.GetString(OWSerializer.SerializeXML(SavedData, typeof(OWPersistentData))));
        UnityWebRequest request = UnityWebRequest.Post(Resources.Load<OWSettings>("OWSettings").phpFolderURL + "OWSaveGame.php", form);
        yield return request.Send();
        // isError covers only network errors, so an HTTP error page is checked for as well.
        if (!request.isError && !request.isHttpError)
        {
            Debug.Log("SUCCESS: " + request.downloadHandler.text);
            OnSaveDataSuccess();
        }
        else
        {
            Debug.Log("ERROR: " + request.downloadHandler.text);
            OnSaveDataError();
        }
        request.Dispose();
    }
    /// <summary>
    /// Coroutine to load the information of a logged user
    /// </summary>
    public IEnumerator LoadRequest()
    {
        WWWForm form = new WWWForm();
        // A Facebook-only user has no OW user ID; the save sends "-1" for it, and a null value would throw.
        form.AddField("userID", !string.IsNullOrEmpty(OWLogin.Instance.UserID) ? OWLogin.Instance.UserID : "-1");
        form.AddField("facebookID", FB.IsLoggedIn ? OWFBLogin.Instance.UserData.userID : string.Empty);
        form.AddField("gameBundle", Application.identifier);

        UnityWebRequest request = UnityWebRequest.Post(Resources.Load<OWSettings>("OWSettings").phpFolderURL + "OWLoadGame.php", form);
        yield return request.Send();
        if (!request.isError && !request.isHttpError)
        {
            // Any response containing this marker counts as no save. Fresh data replaces the
            // current data and OnLoadDataSuccess is still raised.
            if (request.downloadHandler.text.Contains("NotDataFound"))
            {
                Debug.Log("Not data found. Creating new save data file...");
                Instance.SavedData = new OWPersistentData();
            }
            else
            {
                byte[] dataBytes = Encoding.UTF8.GetBytes(request.downloadHandler.text);
                Instance.SavedData = (OWPersistentData)OWSerializer.DeserializeXML(dataBytes, typeof(OWPersistentData));
                Debug.Log("SavedGame Loaded Successfully");
            }
            OnLoadDataSuccess();
        }
        else
        {
            OnLoadDataError();
        }
        request.Dispose();
    }
}
