// Stand-in for the Unity engine: the host entry. Not a Unity API: the player and the tests call it to run frames, load scenes and give input.
using System;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        static string persistentDataPath;

        /// <summary>Where Resources.Load reads; null means the Resources folder beside the assembly.</summary>
        public static string ResourcesRoot { get; set; }

        /// <summary>Application.persistentDataPath; by default ~/.local/share/Boxing (a real folder).</summary>
        public static string PersistentDataPath
        {
            get { return persistentDataPath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), Application.productName); }
            set { persistentDataPath = value; }
        }

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; set; }

        /// <summary>The object last pressed; the EventSystem stand-in reports it as the current selection.</summary>
        public static GameObject Selected { get; set; }

        public static void RegisterScene(string name, Action build) { SceneManager.Register(name, build); }

        /// <summary>Resources.Load of this path builds the prefab once, as an asset (not in the scene, no messages).</summary>
        public static void RegisterPrefab(string path, Func<GameObject> build) { Resources.RegisterPrefab(path, build); }

        /// <summary>One frame: Start, fixed steps (0.02 s of scaled time each), Update, coroutines, animators, LateUpdate, OnGUI, end-of-frame work.</summary>
        public static void Frame(float deltaTime = 1f / 60f) { Engine.Frame(deltaTime); }

        /// <summary>Runs frames until that much unscaled time has passed.</summary>
        public static void Advance(float seconds, float deltaTime = 1f / 60f)
        {
            for (double left = seconds; left > 1e-6;)
            {
                float step = (float)Math.Min(deltaTime, left);
                Frame(step);
                left -= step;
            }
        }

        public static void TouchBegin(int fingerId, Vector2 position) { Input.TouchBegin(fingerId, position); }
        public static void TouchMove(int fingerId, Vector2 position) { Input.TouchMove(fingerId, position); }
        public static void TouchEnd(int fingerId) { Input.TouchEnd(fingerId); }
        public static void KeyDown(KeyCode key) { Input.KeyDown(key); }
        public static void KeyUp(KeyCode key) { Input.KeyUp(key); }

        /// <summary>Selects the object and clicks its Button as a tap would; false (with a warning) if it is inactive or not there.
        /// Destroys and scene loads it causes happen when it returns, as at the end of a frame.</summary>
        public static bool Press(GameObject go)
        {
            if (go == null || !go.activeInHierarchy)
            {
                Debug.LogWarning("EngineHost.Press: " + (go == null ? "no object" : go.name + " is not active"));
                return false;
            }
            Engine.frameDepth++;
            try
            {
                Selected = go;
                go.GetComponent<UI.Button>()?.Click();
            }
            finally { Engine.frameDepth--; }
            if (Engine.frameDepth == 0) Engine.EndOfFrameWork();
            return true;
        }

        /// <summary>For tests: destroys every object (also DontDestroyOnLoad ones), sets time back to 0 and forgets scenes, prefabs, loaded assets, input and unsaved PlayerPrefs.</summary>
        public static void Reset()
        {
            Engine.Reset();
            SceneManager.Reset();
            Resources.Reset();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Forget();
            QuitRequested = false;
            Selected = null;
        }
    }
}
