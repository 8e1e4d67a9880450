/*
 * Preloads game content in two phases and shows progress on a fill bar and a percentage label.
 * StartProcess first collects every bundle URI from the boxer, stage and training stage managers
 * and asks the asset manager to cache each one that is not cached yet. It then requests every
 * boxer, stage and training stage definition by identifier. After each request the coroutine waits
 * on a flag that the matching success or error callback clears, so requests run one at a time. The
 * first error ends the run through OnError, and a complete pass raises OnSuccess.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BundleManager : MonoBehaviour
{
    /// <summary>
    /// Shared by both phases: the bar climbs from 0 to 1 while bundles are cached, then starts
    /// again from the first definition loaded.
    /// </summary>
    [SerializeField] private Image progressBarFill;
    [SerializeField] private TextMeshProUGUI progressBarPercentage;

    /// <summary>
    /// Run state is exposed through the read-only properties below; isRunning also stops
    /// StartLoading from starting a second coroutine.
    /// </summary>
    private bool isRunning = false;
    private bool isDone = false;
    private bool isError = false;
    private string errorMessage;

    /// <summary>
    /// waitingForBundle is the flag the caching step waits on. requestId holds the value returned
    /// by CacheBundle for the bundle in flight, and both caching callbacks ignore any other request
    /// id.
    /// </summary>
    private bool waitingForBundle = false;
    private int requestId;

    /// <summary>
    /// Definitions use the same pattern. waitingItemId stays int.MinValue until the first item
    /// request sets it, and the success callbacks release the wait only for that identifier.
    /// </summary>
    private bool waitingForItem = false;
    private int waitingItemId = int.MinValue;

    /// <summary>
    /// Both events start with an empty handler, so they can be raised without a null check even
    /// when nothing else is subscribed.
    /// </summary>
    public event Action OnSuccess = () => { };
    public event Action<string> OnError = (a) => { };

    public bool IsRunning
    {
        get { return this.isRunning; }
    }

    public bool IsDone
    {
        get { return this.isDone; }
    }

    public bool IsError
    {
        get { return this.isError; }
    }

    public string ErrorMessage
    {
        get { return this.errorMessage; }
    }

    /// <summary>
    /// The stage and training stage managers share the same two handlers, so their success events
    /// are told apart only by identifier value.
    /// </summary>
    private void Awake()
    {
        GameManager.Get<BoxerManager>().OnBoxerDownloadSuccess += this.OnBoxerLoadSuccess;
        GameManager.Get<BoxerManager>().OnBoxerDownloadError += this.OnBoxerLoadError;

        GameManager.Get<StageManager>().OnStageLoadSuccess += this.OnStageLoadSuccess;
        GameManager.Get<StageManager>().OnStageLoadFail += this.OnStageLoadError;

        GameManager.Get<TrainingStageManager>().OnStageLoadSuccess += this.OnStageLoadSuccess;
        GameManager.Get<TrainingStageManager>().OnStageLoadFail += this.OnStageLoadError;
    }

    private void BundleManager_Instance_OnError(string message)
    {
    }

    private void BundleManager_Instance_OnSuccess()
    {
        UnityEngine.Debug.Log("All bundles were downloaded successfully!");
    }

    /// <summary>
    /// The caching handlers that StartProcess adds to DynamicAssetManager are removed here as well
    /// as the load handlers.
    /// </summary>
    private void OnDestroy()
    {
        if (Singleton<GameManager>.Instance != null)
        {
            GameManager.Get<BoxerManager>().OnBoxerDownloadSuccess -= this.OnBoxerLoadSuccess;
            GameManager.Get<StageManager>().OnStageLoadSuccess -= this.OnStageLoadSuccess;
            GameManager.Get<TrainingStageManager>().OnStageLoadSuccess -= this.OnStageLoadSuccess;

            GameManager.Get<BoxerManager>().OnBoxerDownloadError -= this.OnBoxerLoadError;
            GameManager.Get<StageManager>().OnStageLoadFail -= this.OnStageLoadError;
            GameManager.Get<TrainingStageManager>().OnStageLoadFail -= this.OnStageLoadError;

            GameManager.Get<DynamicAssetManager>().OnBundleCachingSuccess -= this.OnBundleCachingSuccess;
            GameManager.Get<DynamicAssetManager>().OnBundleCachingError -= this.OnBundleCachingError;
        }
    }

    /// <summary>
    /// StartProcess sets isRunning before its first yield, so a second call made while a run is
    /// waiting is ignored.
    /// </summary>
    public void StartLoading()
    {
        if (this.isRunning)
            return;

        this.StartCoroutine(this.StartProcess());
    }

    private IEnumerator StartProcess()
    {
        this.isDone = false;
        this.isError = false;
        this.isRunning = true;

        // A handler left from an earlier run is removed first, so repeated runs keep one
        // subscription; OnDestroy removes it.
        DynamicAssetManager dynamicAssetManager = GameManager.Get<DynamicAssetManager>();
        dynamicAssetManager.OnBundleCachingSuccess -= this.OnBundleCachingSuccess;
        dynamicAssetManager.OnBundleCachingError -= this.OnBundleCachingError;
        dynamicAssetManager.OnBundleCachingSuccess += this.OnBundleCachingSuccess;
        dynamicAssetManager.OnBundleCachingError += this.OnBundleCachingError;

        List<string> uriList = new List<string>();
        uriList.AddRange(GameManager.Get<BoxerManager>().GetAllURIs());
        uriList.AddRange(GameManager.Get<StageManager>().GetAllURIs());
        uriList.AddRange(GameManager.Get<TrainingStageManager>().GetAllURIs());

        int downloadedAssets = 0;
        float downloadingPercentage = 0f;

        // Each URI adds one step whether it was already cached or has just been cached. With four
        // URIs the bar is 0.75 after the third and the label reads "75%". The format rounds, so
        // two of three shows "67%".
        foreach (string uri in uriList)
        {
            // Let's download the asset bundle for this uri if it's not cached
            if (!dynamicAssetManager.IsBundleCached(uri))
            {
                // The WaitUntil ends only when OnBundleCachingSuccess or OnBundleCachingError sees
                // a matching request id and clears this flag.
                this.waitingForBundle = true;
                this.requestId = dynamicAssetManager.CacheBundle(uri);
                yield return new WaitUntil(() => { return !this.waitingForBundle; });
            }

            // Here we check for errors within the callback from the caching method
            if (this.isError)
            {
                // An abort sets isDone as well as clearing isRunning, so IsDone alone does not
                // mean success; IsError gives the outcome.
                this.isRunning = false;
                this.isDone = true;
                this.OnError(string.Format("Cannot cache asset bundles. {0}", this.errorMessage));
                yield break;
            }

            downloadedAssets++;
            downloadingPercentage = (float)downloadedAssets / uriList.Count;
            this.progressBarFill.fillAmount = downloadingPercentage;
            this.progressBarPercentage.text = $"{downloadingPercentage * 100f:0}%";
        }

        if (this.isError)
        {
            this.isRunning = false;
            this.isDone = true;
            this.OnError(string.Format("Cannot cache asset bundles. {0}", this.errorMessage));
            yield break;
        }

        // In the second phase totalAssets counts all three lists, so one percentage covers every
        // definition. For example, 2 boxers, 3 stages and 1 training stage give 6, and each load
        // adds about 17%.
        IList<int> boxerIdentifiers = GameManager.Get<BoxerManager>().GetAllIdentifiers();
        IList<int> stageIdentifiers = GameManager.Get<StageManager>().StageIdentifiers;
        IList<int> trainingStageIdentifiers = GameManager.Get<TrainingStageManager>().StageIdentifiers;
        
        int loadedAssets = 0;

        int totalAssets = boxerIdentifiers.Count + stageIdentifiers.Count + trainingStageIdentifiers.Count;
        float loadingPercentage = 0f;

        foreach (int identifier in boxerIdentifiers)
        {
            // The identifier is stored before the request so OnBoxerLoadSuccess can match it. The
            // wait ends on that success or on any boxer error.
            this.waitingForItem = true;
            this.waitingItemId = identifier;
            GameManager.Get<BoxerManager>().RequestCharacterDefinition(identifier);
            yield return new WaitUntil(() => { return !this.waitingForItem; });

            if (this.isError)
            {
                this.isRunning = false;
                this.isDone= true;
                this.OnError(string.Format("Cannot load game characters. {0}", this.errorMessage));
                yield break;
            }

            loadedAssets++;
            loadingPercentage= (float)loadedAssets / totalAssets;
            this.progressBarFill.fillAmount = loadingPercentage;
            this.progressBarPercentage.text = $"{loadingPercentage * 100f:0}%";
        }

        foreach (int identifier in stageIdentifiers)
        {
            this.waitingForItem = true;
            this.waitingItemId = identifier;
            GameManager.Get<StageManager>().RequestStageDefinition(identifier);
            yield return new WaitUntil(() => { return !this.waitingForItem; });

            if (this.isError)
            {
                this.isRunning = false;
                this.isDone = true;
                this.OnError(string.Format("Cannot load stages. {0}", this.errorMessage));
                yield break;
            }

            loadedAssets++;
            loadingPercentage = (float)loadedAssets / totalAssets;
            this.progressBarFill.fillAmount = loadingPercentage;
            this.progressBarPercentage.text = (loadingPercentage * 100f).ToString("0") + "%";
        }

        // Training stages use LoadStageDefinition rather than a Request call, but they report back
        // through the same OnStageLoadSuccess and OnStageLoadError handlers.
        foreach (int identifier in trainingStageIdentifiers)
        {
            this.waitingForItem = true;
            this.waitingItemId = identifier;
            GameManager.Get<TrainingStageManager>().LoadStageDefinition(identifier);
            yield return new WaitUntil(() => { return !this.waitingForItem; });

            if (this.isError)
            {
                this.isRunning = false;
                this.isDone = true;
                this.OnError($"Cannot load training stages. {this.errorMessage}");
                yield break;
            }

            loadedAssets++;
            loadingPercentage = (float)loadedAssets / totalAssets;
            this.progressBarFill.fillAmount = loadingPercentage;
            this.progressBarPercentage.text = (loadingPercentage * 100f).ToString("0") + "%";
        }

        if (this.isError)
        {
            this.isRunning = false;
            this.isDone = true;
            this.OnError($"Cannot cache asset bundles. {this.errorMessage}");
            yield break;
        }

        // Reached only when every URI and every definition completed without an error.
        this.isRunning = false;
        this.isDone = true;
        this.OnSuccess();
    }

    /// <summary>
    /// Clears the wait only for the identifier being awaited; callbacks for other boxers leave the
    /// coroutine waiting.
    /// </summary>
    private void OnBoxerLoadSuccess(int requestedIdentifier)
    {
        if (requestedIdentifier != this.waitingItemId)
            return;

        this.waitingForItem = false;
    }

    /// <summary>
    /// Errors carry no identifier, so any boxer error ends the current wait. The isError check
    /// after the WaitUntil then stops the run with this message.
    /// </summary>
    private void OnBoxerLoadError(string errorMessage)
    {
        this.waitingForItem = false;

        this.isRunning = false;
        this.isError = true;
        this.errorMessage = errorMessage;
    }

    /// <summary>
    /// Serves both StageManager and TrainingStageManager.
    /// </summary>
    private void OnStageLoadSuccess(int requestedIdentifier)
    {
        if (requestedIdentifier != this.waitingItemId)
            return;

        this.waitingForItem = false;
    }

    private void OnStageLoadError(string errorMessage)
    {
        this.waitingForItem = false;

        this.isRunning = false;
        this.isError = true;
        this.errorMessage = errorMessage;
    }

    /// <summary>
    /// Filters by request id like the success handler, then records the error so the check after
    /// the wait in StartProcess aborts the run.
    /// </summary>
    private void OnBundleCachingError(int requestId, string errorMessage)
    {
        if (this.requestId != requestId)
            return;

        this.waitingForBundle = false;

        this.isError = true;
        this.errorMessage = errorMessage;
    }

    private void OnBundleCachingSuccess(int requestId)
    {
        if (this.requestId != requestId)
            return;

        this.waitingForBundle = false;
    }
}
