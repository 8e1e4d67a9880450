/*
 * Loads Unity objects either from Resources or from asset bundles fetched by URI and kept on disk,
 * and reports results through events instead of return values. Each public load or cache call
 * takes the next number from a static counter, starts a coroutine and returns that number at once.
 * The coroutine later raises a success or error event that carries the same number, so callers can
 * match results to requests. Bundle loads first make sure the bundle file is in the cache folder,
 * downloading it if needed, then load it from that file and unload it after taking one asset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Extensions.System;
using UnityEngine;
using Object = UnityEngine.Object;

public class DynamicAssetManager : MonoBehaviour
{
    /// <summary>
    /// Every event starts with an empty handler, so it can be raised without a null check even when
    /// nothing has subscribed.
    /// </summary>
    public event Action<int, string> OnAssetLoadError = (a, b) => { };

    public event Action<int, Object> OnAssetLoadSuccess = (a, b) => { };

    public event Action<int, string> OnBundleCachingError = (a, b) => { };

    public event Action<int> OnBundleCachingSuccess = a => { };

    #region Public Members

    /// <summary>
    /// The id is taken before the location is checked, so an invalid location still uses up a
    /// number before it throws. For example, with the counter at 5, a bundle request returns 5, and
    /// the later events for that load carry 5.
    /// </summary>
    public int LoadAssetAsync<T>(ResourcePath resource) where T : Object
    {
        var id = currentAssetId;
        ++currentAssetId;
        switch (resource.location)
        {
            case ResourceLocation.AssetBundle:
                StartCoroutine(StartLoadingAssetFromBundleURLAsync<T>(resource.bundleUri, resource.assetName, id));
                break;
            case ResourceLocation.Resources:
                StartCoroutine(StartLoadingResourceAsync<T>(resource.assetName, id));
                break;
            default:
                throw new InvalidOperationException("Resource location is invalid.");
        }
        return id;
    }

    public int LoadAssetFromBundleAsync<T>(string uri, string assetName) where T : Object
    {
        var id = currentAssetId;
        ++currentAssetId;
        StartCoroutine(StartLoadingAssetFromBundleURLAsync<T>(uri, assetName, id));
        return id;
    }

    public int LoadAssetFromResourcesAsync<T>(string assetName) where T : Object
    {
        var id = currentAssetId;
        ++currentAssetId;
        StartCoroutine(StartLoadingResourceAsync<T>(assetName, id));
        return id;
    }

    /// <summary>
    /// The cache file is named by bundleUri.MD5AsString() inside CacheFolder, the same name the
    /// download coroutines write to, so a true result lets a load skip its download.
    /// </summary>
    public bool IsBundleCached(string bundleUri)
    {
        if (!Directory.Exists(CacheFolder))
            return false;
        var bundleFilePath = Path.Combine(CacheFolder, bundleUri.MD5AsString());
        return File.Exists(bundleFilePath);
    }

    public int CacheBundle(string bundleUri)
    {
        var id = currentAssetId;
        ++currentAssetId;

        StartCoroutine(StartCachingBundle(bundleUri, id));
        return id;
    }

    #endregion

    #region Private Members

    /// <summary>
    /// An already cached bundle skips the download and raises neither caching event. Only a fresh
    /// download raises success or error, and the request is polled every 0.1 seconds until it is
    /// done.
    /// </summary>
    private IEnumerator StartCachingBundle(string bundleUri, int id)
    {
        if (!IsBundleCached(bundleUri))
        {
            if (!Directory.Exists(CacheFolder))
                Directory.CreateDirectory(CacheFolder);
            var bundleFilePath = Path.Combine(CacheFolder, bundleUri.MD5AsString());

            var www = new WWW(bundleUri);
            while (!www.isDone)
                yield return new WaitForSeconds(0.1f);

            if (string.IsNullOrEmpty(www.error))
            {
                File.WriteAllBytes(bundleFilePath, www.bytes);
                www.Dispose();
                OnBundleCachingSuccess(id);
            }
            else
            {
                var message = $"[DynamicAssetManager] The bundle at uri '{bundleUri}' was not cached. Error message: {www.error}";
                www.Dispose();
                OnBundleCachingError(id, message);
                Debug.LogWarning(message);
                yield break;
            }
        }
        yield return null;
    }

    /// <summary>
    /// Downloads into the cache the same way as StartCachingBundle but polls every 0.5 seconds and
    /// reports a failed download through OnAssetLoadError. A failed download leaves by yield break
    /// before the uri enters loadingBundleUris, so nothing there has to be removed.
    /// </summary>
    private IEnumerator StartLoadingAssetFromBundleURLAsync<T>(string bundleUri, string assetName, int id) where T : Object
    {
        if (!IsBundleCached(bundleUri))
        {
            if (!Directory.Exists(CacheFolder))
                Directory.CreateDirectory(CacheFolder);
            var bundleFilePath = Path.Combine(CacheFolder, bundleUri.MD5AsString());

            var www = new WWW(bundleUri);
            while (!www.isDone)
                yield return new WaitForSeconds(0.5f);

            if (string.IsNullOrEmpty(www.error))
            {
                File.WriteAllBytes(bundleFilePath, www.bytes);
                www.Dispose();
            }
            else
            {
                var message = $"[DynamicAssetManager] The asset '{assetName}' from bundle at uri '{bundleUri}' was not loaded. Error message: {www.error}";
                www.Dispose();
                OnAssetLoadError(id, message);
                Debug.LogWarning(message);
                yield break;
            }
        }
        // A bundle cannot be loaded twice at once, so a load of the same uri waits until the one
        // before it has unloaded the bundle.
        while (loadingBundleUris.Contains(bundleUri))
            yield return null;
        loadingBundleUris.Add(bundleUri);
        // The bundle is always opened from the cached file, never straight from the network, so
        // the download above or an earlier CacheBundle must have written it.
        var bundleLoadRequest = AssetBundle.LoadFromFileAsync(Path.Combine(CacheFolder, bundleUri.MD5AsString()));
        yield return bundleLoadRequest;
        var assetBundle = bundleLoadRequest.assetBundle;
        if (assetBundle != null)
        {
            // LoadAsset runs synchronously and returns null when the bundle has no asset of that
            // name and type T, which leads to the not-found error.
            var asset = assetBundle.LoadAsset<T>(assetName);
            if (asset != null)
            {
                OnAssetLoadSuccess(id, asset);
                Debug.LogFormat("[DynamicAssetManager] The asset '{1}' from bundle at uri '{0}' was loaded successfully.", bundleUri, assetName);
            }
            else
            {
                var message = $"[DynamicAssetManager] The asset '{assetName}' from bundle at uri '{bundleUri}' was not loaded. Error message: The asset was not found inside the bundle.";
                OnAssetLoadError(id, message);
                Debug.LogWarning(message);
            }
            // Unload(false) frees the bundle but leaves the asset already passed to
            // OnAssetLoadSuccess usable. It runs whether or not the asset was found, so the next
            // waiting load of this uri can open the bundle.
            assetBundle.Unload(false);
        }
        else
        {
            var message = $"[DynamicAssetManager] The asset '{assetName}' from bundle at uri '{bundleUri}' was not loaded. Error message: The asset bundle cannot be readed.";
            OnAssetLoadError(id, message);
            Debug.LogWarning(message);
        }
        // Runs after both the loaded and the unreadable paths, which releases any coroutine
        // waiting in the loop above.
        loadingBundleUris.Remove(bundleUri);
    }

    private IEnumerator StartLoadingResourceAsync<T>(string assetName, int id) where T : Object
    {
        var request = Resources.LoadAsync<T>(assetName);
        if (request == null)
        {
            OnAssetLoadError(id, string.Format("[DynamicAssetManager] The asset '{0}' from resources was not requested.", assetName));
            yield break;
        }
        yield return request;
        // The as-cast gives null both when nothing was loaded and when the result is not a T, and
        // either case raises OnAssetLoadError.
        var asset = request.asset as T;
        if (asset != null)
            OnAssetLoadSuccess(id, asset);
        else
        {
            var message = string.Format("[DynamicAssetManager] The asset '{0}' from resources was not loaded.", assetName);
            OnAssetLoadError(id, message);
            Debug.LogWarning(message);
        }
    }

    /// <summary>
    /// Holds the uris whose bundle is open right now. Each uri is added before its bundle is loaded
    /// and removed after it is unloaded.
    /// </summary>
    private readonly HashSet<string> loadingBundleUris = new HashSet<string>();

    /// <summary>
    /// The path is rebuilt from Application.persistentDataPath on every read, and the first
    /// download creates the folder.
    /// </summary>
    private string CacheFolder
    {
        get { return Path.Combine(Application.persistentDataPath, "cache"); }
    }

    #endregion

    /// <summary>
    /// Because the counter is static, ids keep counting across every DynamicAssetManager instead of
    /// once per component.
    /// </summary>
    private static int currentAssetId =
        0;
}
