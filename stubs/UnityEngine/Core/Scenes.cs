// Stand-in for the Unity engine: SceneManagement (scenes are builders the host registers with EngineHost.RegisterScene).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    /// <summary>
    /// This holds only a name and a build index; Unity's Scene also offers members such as isLoaded
    /// and GetRootGameObjects, which this one lacks.
    /// </summary>
    public struct Scene
    {
        internal Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
        public string name { get; }
        public int buildIndex { get; }
    }

    public static class SceneManager
    {
        internal static readonly List<string> names = new List<string>();
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static Scene activeScene;
        static string pendingName;
        static LoadSceneMode pendingMode;
        static bool loading;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return activeScene; }

        /// <summary>
        /// A build index out of range throws here, because names is indexed directly, unlike Unity,
        /// which logs an error and loads nothing.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { LoadScene(names[sceneBuildIndex], mode); }

        /// <summary>During a frame the load happens at the frame's end, as in Unity; from the host, at once.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            pendingName = sceneName;
            pendingMode = mode;
            if (Engine.frameDepth == 0) LoadPending();
        }

        /// <summary>Loads the scene asked for last; a load asked for while a scene builds follows it.</summary>
        internal static void LoadPending()
        {
            if (loading) return;
            loading = true;
            try { while (pendingName != null) Load(pendingName, pendingMode); }
            finally { loading = false; }
        }

        static void Load(string sceneName, LoadSceneMode mode)
        {
            pendingName = null;
            if (mode == LoadSceneMode.Single)
            {
                foreach (var go in Engine.objects.ToArray())
                    if (!go.destroyed && go.transformValue.parentValue == null && !go.keepOnLoad) Engine.DestroyNow(go);
                Engine.destroyQueue.RemoveAll(entry => entry.Key.destroyed);
            }
            var scene = new Scene(sceneName, names.IndexOf(sceneName));
            if (mode == LoadSceneMode.Single) activeScene = scene;
            Engine.BeginDefer();
            try { builders[sceneName](); }
            finally { Engine.EndDefer(); }
            sceneLoaded?.Invoke(scene, mode);
        }

        internal static void Register(string name, Action build)
        {
            if (!names.Contains(name)) names.Add(name);
            builders[name] = build;
        }

        internal static void Reset()
        {
            names.Clear();
            builders.Clear();
            pendingName = null;
            loading = false;
            activeScene = default;
            sceneLoaded = null;
        }
    }
}
