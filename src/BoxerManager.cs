/*
 * Keeps the roster of boxers from a BoxerSet asset and downloads each boxer's definition on demand
 * through the DynamicAssetManager. RequestCharacterDefinition resolves the boxer, picks a platform
 * path, starts an async load and records the pair of character id and request id in
 * pendingRequests. The manager listens to every asset load result and handles only those whose
 * request id is pending. On success it stores the loaded definition on the boxer and raises
 * OnBoxerDownloadSuccess; on failure it raises OnBoxerDownloadError with the loader's message.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Extensions.System.Colections;

using UnityEngine;

[Serializable]
public class Boxer {
  [SerializeField]
  private int identifier;
  [SerializeField]
  private ResourcePath androidDefinitionPath;
  [SerializeField]
  private ResourcePath iosDefinitionPath;

  /// <summary>
  /// Not serialized, so it starts null and is filled only at runtime when a download completes;
  /// IsBoxerDownloaded tests it.
  /// </summary>
  private BoxerDefinition boxerDefinition;

  #region Public properties
  public int Identifier {
    get {
      return identifier;
    }
    
    internal set {
      identifier = value;
    }
  }

  public ResourcePath AndroidDefinitionPath {
    get {
      return androidDefinitionPath;
    }
  }

  public ResourcePath IosDefinitionPath {
    get {
      return iosDefinitionPath;
    }
  }

  public BoxerDefinition BoxerDefinition {
    get {
      return boxerDefinition;
    }
    
    internal set {
      boxerDefinition = value;
    }
  }
  #endregion
}

public class BoxerManager : MonoBehaviour {

  #region Fields

  public event Action<string> OnBoxerDownloadError = delegate { };
  public event Action<int> OnBoxerDownloadSuccess = delegate { };

  /// <summary>
  /// Pairs of (character id, request id). The same character may appear more than once if it is
  /// requested again before its load finishes.
  /// </summary>
  public List<Tuple<int,int>> pendingRequests = new List<Tuple<int, int>>();

  [SerializeField]
  public BoxerSet boxerSet;

  #endregion

  #region Properties
  public int BoxerCount {
    get {
      return boxerSet.Count;
    }
  }

  #endregion

  #region Methods
  private void Awake() {
    GameManager.Get<DynamicAssetManager>().OnAssetLoadError += OnDynamicAssetLoadError;
    GameManager.Get<DynamicAssetManager>().OnAssetLoadSuccess += OnDynamicAssetLoadSuccess;
  }

  private void OnDestroy() {
    var gameManager = GameManager.Instance;

    // Unsubscribes only while GameManager.Instance exists; otherwise the handlers are left
    // attached.
    if (gameManager != null) {
      GameManager.Get<DynamicAssetManager>().OnAssetLoadError -= OnDynamicAssetLoadError;
      GameManager.Get<DynamicAssetManager>().OnAssetLoadSuccess -= OnDynamicAssetLoadSuccess;
    }
  }

  #endregion

  #region Public

  public IList<Boxer> GetAllBoxers() {
    return boxerSet.Boxers;
  }

  public IList<int> GetAllIdentifiers() {
    return boxerSet.Boxers.ConvertItems(c => c.Identifier);
  }

  /// <summary>
  /// Only Android paths stored in an asset bundle are listed. iOS paths are never read here.
  /// </summary>
  public IList<string> GetAllURIs() {
    var result = new List<string>(boxerSet.Count);

    foreach (var b in boxerSet.Boxers) {
      if (b.AndroidDefinitionPath.location == ResourceLocation.AssetBundle) {
        result.Add(b.AndroidDefinitionPath.bundleUri);
      }
    }

    return result;
  }

  /// <summary>
  /// Linear search by identifier. An unknown identifier raises ArgumentException rather than
  /// returning null, so callers that may pass unknown ids should check IsBoxerAvailable first.
  /// </summary>
  public Boxer GetBoxer(int identifier) {
    var result = boxerSet.Boxers.Find(boxer => boxer.Identifier == identifier);

    if (result != null) {
      return result;
    }

    throw new ArgumentException();
  }

  /// <summary>
  /// Loads the iOS path on an iOS device, else the Android path. An unknown id throws before any
  /// request is queued.
  /// </summary>
  public void RequestCharacterDefinition(int characterId) {
    var character = GetBoxer(characterId);
    var path = Application.platform == RuntimePlatform.IPhonePlayer ? character.IosDefinitionPath : character.AndroidDefinitionPath;

    var assetManager = GameManager.Get<DynamicAssetManager>();

    var requestId = assetManager.LoadAssetAsync<BoxerDefinition>(path);

    pendingRequests.Add(Tuple.Create(characterId, requestId));
  }

  public bool IsBoxerAvailable(int id) {
    return boxerSet.Boxers.Exists(boxer => boxer.Identifier == id);
  }

  public bool IsBoxerDownloaded(int id) {
    return boxerSet.Boxers.Exists(boxer => boxer.Identifier == id && boxer.BoxerDefinition != null);
  }

  #endregion

  #region Private ----
  private void ProcessCharacterDefinition(int characterId, BoxerDefinition asset) {
    var boxer = boxerSet.Boxers.Find(gameCharacter => gameCharacter.Identifier == characterId);
    boxer.BoxerDefinition = asset;
  }

  #endregion

  #region Dynamic asset manager
  /// <summary>
  /// Fires for every asset the DynamicAssetManager loads, so loads not requested here are ignored.
  /// The character id is read before RemoveAll clears every entry with this request id; then the
  /// definition is stored and listeners are notified.
  /// </summary>
  private void OnDynamicAssetLoadSuccess(int requestId, UnityEngine.Object asset) {
    if (pendingRequests.Exists(t => t.Item2 == requestId)) {
      var characterId = pendingRequests.Find(t => t.Item2 == requestId).Item1;

      pendingRequests.RemoveAll(t => t.Item2 == requestId);
      ProcessCharacterDefinition(characterId, (BoxerDefinition) asset);
      this.OnBoxerDownloadSuccess(characterId);
    }
  }

  /// <summary>
  /// Drops the pending entry so the request id is not matched again. The boxer's definition stays
  /// as it was, so IsBoxerDownloaded does not change.
  /// </summary>
  private void OnDynamicAssetLoadError(int requestId, string message) {
    if (pendingRequests.Exists(t => t.Item2 == requestId)) {
      pendingRequests.RemoveAll(t => t.Item2 == requestId);
      this.OnBoxerDownloadError(string.Format("Unable to download character definition. {0}", message));
    }
  }
  #endregion

}
