/*
 * Loads stage definitions for training with the same flow as StageManager, with
 * LoadStageDefinition as the entry point. Awake clears the StageSet's loaded definitions and
 * subscribes to DynamicAssetManager. A request either succeeds at once for a stage already holding
 * a StageInfo, or records its stage identifier with the asset request id. The load callbacks
 * handle only recorded ids; they drop the record, store the asset on the stage and raise the
 * matching event.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Extensions.System.Colections;
using UnityEngine.SceneManagement;

public class TrainingStageManager : MonoBehaviour
{
    /// <summary>
    /// Both events start with an empty handler, so raising them needs no null check.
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
    /// Outstanding loads as (stage identifier, request id) pairs. An entry is removed when its load
    /// succeeds or fails.
    /// </summary>
    public List<Tuple<int, int>> stageRequests;

    private void Awake()
    {
        stageRequests = new List<Tuple<int, int>>();

        // With no StageSet assigned, Awake skips the clearing, but the properties and lookups
        // below would then fail.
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
        // Handlers are removed only while a GameManager instance still exists.
        var gameManager = Singleton<GameManager>.Instance;
        if (gameManager != null)
        {
            GameManager.Get<DynamicAssetManager>().OnAssetLoadError -= OnDynamicAssetLoadError;
            GameManager.Get<DynamicAssetManager>().OnAssetLoadSuccess -= OnDynamicAssetLoadSuccess;
        }
    }

    /// <summary>
    /// Collects bundle URIs from the Android paths only; stages whose Android definition is not in
    /// an asset bundle add nothing.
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

    public void LoadStageDefinition(int identifier)
    {
        // A stage whose StageInfo is already set is reported at once, before this method returns,
        // with no new load.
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
                // The iOS path is used on iPhone players and the Android path everywhere else,
                // including the editor.
                var requestId = GameManager.Get<DynamicAssetManager>().LoadAssetAsync<StageInfo>(Application.platform == RuntimePlatform.IPhonePlayer ? stage.IosDefinitionPath : stage.AndroidDefinitionPath);
                stageRequests.Add(Tuple.Create(identifier, requestId));
            }
            else
            {
                OnStageLoadFail("Stage does not exist.");
            }
        }
    }

    /// <summary>
    /// A request id not recorded here belongs to another component and is ignored. A recorded one
    /// is dropped before the failure is raised.
    /// </summary>
    private void OnDynamicAssetLoadError(int requestId, string message)
    {
        if (stageRequests.Exists(request => request.Item2 == requestId))
        {
            stageRequests.RemoveAll(request => request.Item2 == requestId);

            OnStageLoadFail(message);
        }
    }

    private void OnDynamicAssetLoadSuccess(int requestId, UnityEngine.Object o)
    {
        if (stageRequests.Exists(item => item.Item2 == requestId))
        {
            // Example: with pairs (2, 40) and (7, 41), a success for request 40 puts the asset on
            // stage 2 and leaves (7, 41).
            var stageIdentifier = stageRequests.Find(r => r.Item2 == requestId).Item1;
            stageRequests.RemoveAll(r => r.Item2 == requestId);

            var stage = stageSet.Stages.Find(s => s.Identifier == stageIdentifier);
            // The cast throws if the loaded object is not a StageInfo.
            stage.StageInfo = (StageInfo)o;

            OnStageLoadSuccess(stageIdentifier);
        }
    }
}
