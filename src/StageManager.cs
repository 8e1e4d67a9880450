/*
 * Turns stage identifiers into loaded StageInfo definitions on the stages of a StageSet.
 * RequestStageDefinition reports success at once for a stage whose definition is already set.
 * Otherwise it starts an asynchronous load through DynamicAssetManager and records the stage
 * identifier with the returned request id. The load callbacks act only on ids recorded here, so
 * replies to other components' requests are ignored. A match drops the record, stores the asset on
 * the stage and raises OnStageLoadSuccess or OnStageLoadFail.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

using Extensions.System.Colections;

public class StageManager : MonoBehaviour
{
    /// <summary>
    /// Both events start with an empty handler, so they can be raised without a null check.
    /// </summary>
    public event Action<int> OnStageLoadSuccess = a => { };
    public event Action<string> OnStageLoadFail = a => { };

    [SerializeField] public StageSet stageSet;

    public IList<int> StageIdentifiers
    {
        get
        {
            return stageSet.Stages.ConvertItems(stage => stage.Identifier);
        }
    }

    public IList<string> StageNames
    {
        get
        {
            return stageSet.Stages.ConvertItems(stage => stage.Name);
        }
    }

    /// <summary>
    /// Pairs of (stage identifier, asset request id) for loads that have not yet answered.
    /// </summary>
    public List<Tuple<int, int>> stageRequests;

    private void Awake()
    {
        stageRequests = new List<Tuple<int, int>>();

        // Clears definitions already set on the shared asset, so each stage is requested anew
        // after this component starts.
        if (stageSet != null)
        {
            //strip down all assets.
            stageSet.Clean();
        }

        GameManager.Get<DynamicAssetManager>().OnAssetLoadError += OnDynamicAssetLoadError;
        GameManager.Get<DynamicAssetManager>().OnAssetLoadSuccess += OnDynamicAssetLoadSuccess;
    }

    private void OnDestroy()
    {
        // Unsubscribing is skipped when no GameManager instance is left.
        var gameManager = Singleton<GameManager>.Instance;
        if (gameManager != null)
        {
            GameManager.Get<DynamicAssetManager>().OnAssetLoadError -= OnDynamicAssetLoadError;
            GameManager.Get<DynamicAssetManager>().OnAssetLoadSuccess -= OnDynamicAssetLoadSuccess;
        }
    }

    /// <summary>
    /// Only the Android path is checked, so the list holds the bundle URIs of stages whose Android
    /// definition lives in an asset bundle.
    /// </summary>
    public IList<string> GetAllURIs()
    {
        var uris = new List<string>(stageSet.Count);
        foreach (var stage in stageSet.Stages)
        {
            if (stage.AndroidDefinitionPath.location == ResourceLocation.AssetBundle)
            {
                uris.Add(stage.AndroidDefinitionPath.bundleUri);
            }
        }

        return uris;
    }

    public Stage GetGameStage(int identifier)
    {
        return stageSet.Stages.Find(stage => stage.Identifier == identifier);
    }

    public void RequestStageDefinition(int identifier)
    {
        // A repeat request for a loaded stage succeeds synchronously, before this method returns,
        // and starts no new load.
        var loadedStage = stageSet.Stages.Find(stage => stage.Identifier == identifier && stage.StageInfo != null);
        if (loadedStage != null)
        {
            OnStageLoadSuccess(identifier);
        }
        else
        {
            var stage = stageSet.Stages.Find(a => a.Identifier == identifier);

            if (stage != null)
            {
                // iPhone players use the iOS path; every other platform, the editor included, uses
                // the Android path.
                var requestId = GameManager.Get<DynamicAssetManager>().LoadAssetAsync<StageInfo>(Application.platform == RuntimePlatform.IPhonePlayer ? stage.IosDefinitionPath : stage.AndroidDefinitionPath);
                stageRequests.Add(Tuple.Create(identifier, requestId));
            }
            else
            {
                OnStageLoadFail("Stage does not exist.");
            }
        }
    }

    private void OnDynamicAssetLoadError(int requestId, string message)
    {
        if (stageRequests.Exists(request => request.Item2 == requestId))
        {
            stageRequests.RemoveAll(request => request.Item2 == requestId);

            OnStageLoadFail(message);
        }
    }

    private void OnDynamicAssetLoadSuccess(int requestId, UnityEngine.Object asset)
    {
        if (stageRequests.Exists(item => item.Item2 == requestId))
        {
            // Example: with pairs (3, 17) and (5, 18), request 18 succeeding stores the asset on
            // stage 5 and leaves only (3, 17).
            var stageIdentifier = stageRequests.Find(r => r.Item2 == requestId).Item1;
            stageRequests.RemoveAll(r => r.Item2 == requestId);

            var stage = stageSet.Stages.Find(s => s.Identifier == stageIdentifier);
            // The explicit cast throws if the loaded object is not a StageInfo.
            stage.StageInfo = (StageInfo)asset;

            OnStageLoadSuccess(stageIdentifier);
        }
    }
}
