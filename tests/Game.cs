using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts a fresh engine with the player's scenes and a save folder of its own.
/// </summary>
public abstract class Game : IDisposable
{
    protected readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "boxing-tests-" + Guid.NewGuid().ToString("N"));

    protected Game()
    {
        EngineHost.Reset();
        // The same numbers every run, so what the game draws (CPU moves, opponents) does not decide a result.
        UnityEngine.Random.InitState(1);
        Directory.CreateDirectory(SaveFolder);
        EngineHost.PersistentDataPath = SaveFolder;
        Player.Scenes.Register();
    }

    protected static void Load(string scene, float seconds = 1f)
    {
        SceneManager.LoadScene(scene);
        EngineHost.Advance(seconds);
    }

    protected static T Newest<T>() where T : Component => (T)Player.Commands.Newest(typeof(T).Name);

    protected static object Call(string type, string method, params string[] args)
    {
        var result = Player.Commands.Call(type, method, args);
        EngineHost.Frame();
        return result;
    }

    protected static OWPersistentData Saved => OWDataStorage.Instance.SavedData;

    public void Dispose()
    {
        EngineHost.Reset();
        Directory.Delete(SaveFolder, true);
    }
}
