/*
 * Checks the dynamic asset manager, realtime resources, network time, screenshots and the Facebook
 * example menu. Asset loads report through shared success and error events keyed by load id.
 * Answer subscribes, starts one load and runs frames until that id answers with either the asset
 * or an error string. StageInBundle points stage 5's Android definition at a bundle URI,
 * optionally a zip holding the stage JSON, and CacheFile gives where the cached copy of a URI is
 * expected. Realtime resource tests seed PlayerPrefs under the manager's key prefix, and some
 * build a manager on an inactive object so its fields are set before it wakes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Extensions.System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ContentTests : Game
{
    /// <summary>
    /// Key prefix of the realtime resource manager's PlayerPrefs entries, such as
    /// LastValidTimestamp and CurrentValue.Energy.
    /// </summary>
    const string Prefix = "RealtimeResourceManager.";

    static DynamicAssetManager Assets => GameManager.Get<DynamicAssetManager>();

    /// <summary>Runs frames until done, at most 10 s of real time (downloads finish on a worker thread).</summary>
    static void Until(Func<bool> done)
    {
        // Frames run back to back with no sleep; the final assert fails the test once 10 s have
        // passed without an answer.
        for (var clock = Stopwatch.StartNew(); !done() && clock.Elapsed.TotalSeconds < 10;) EngineHost.Frame();
        Assert.True(done());
    }

    /// <summary>The asset or the error message the load with the returned id reports.</summary>
    static object Answer(Func<DynamicAssetManager, int> start)
    {
        // The handlers match on id, which holds -1 until start returns the real one, so answers
        // for other loads are ignored; the answer is the asset or an error string, so callers
        // check its type or cast it.
        object answer = null;
        int id = -1;
        Assets.OnAssetLoadSuccess += (i, asset) => { if (i == id) answer = asset; };
        Assets.OnAssetLoadError += (i, message) => { if (i == id) answer = message; };
        id = start(Assets);
        Until(() => answer != null);
        return answer;
    }

    /// <summary>Points stage 5 at a bundle uri; with a zip of its definition when given a file to write.</summary>
    Stage StageInBundle(string uri, string zipFile = null)
    {
        // Without a file only the URI is set, and it points at nothing, which the failed-download
        // test relies on.
        if (zipFile != null)
            using (var zip = ZipFile.Open(zipFile, ZipArchiveMode.Create))
                zip.CreateEntryFromFile(Path.Combine(AppContext.BaseDirectory, "Resources/Data/Stages/Stage_5.json"), "Stage_5.json");
        // Mutates the stage manager's stage 5 so its Android definition is read from the bundle's
        // Stage_5 asset.
        var stage = GameManager.Get<StageManager>().GetGameStage(5);
        stage.AndroidDefinitionPath.location = ResourceLocation.AssetBundle;
        stage.AndroidDefinitionPath.bundleUri = uri;
        stage.AndroidDefinitionPath.assetName = "Stage_5";
        return stage;
    }

    /// <summary>
    /// The cache file is named by the MD5 of the bundle URI, inside the save folder's cache
    /// directory.
    /// </summary>
    string CacheFile(string uri) => Path.Combine(SaveFolder, "cache", uri.MD5AsString());

    [Fact]
    public void ResourcesLoadsReportFoundMissingAndWrongType()
    {
        Assert.IsType<StageInfo>(Answer(a => a.LoadAssetFromResourcesAsync<StageInfo>("Data/Stages/Stage_0")));
        Assert.Contains("'Data/Stages/Nothing' from resources was not loaded", (string)Answer(a => a.LoadAssetFromResourcesAsync<StageInfo>("Data/Stages/Nothing")));
        // A stage path loaded as a Camera fails like a missing path, while a location cast from 7
        // is not reported through the events but thrown at once.
        Assert.Contains("was not loaded", (string)Answer(a => a.LoadAssetAsync<Camera>(new ResourcePath(ResourceLocation.Resources, "Data/Stages/Stage_0"))));
        Assert.Throws<InvalidOperationException>(() => Assets.LoadAssetAsync<StageInfo>(new ResourcePath((ResourceLocation)7, "Data/Stages/Stage_0")));
    }

    [Fact]
    public void MainMenuCachesABundleStageOnceWithProgressThenLoadsItFromTheCache()
    {
        var zipFile = Path.Combine(SaveFolder, "stage5.bundle");
        var uri = new Uri(zipFile).AbsoluteUri;
        var stage = StageInBundle(uri, zipFile);
        // Zero seconds of loading so the progress text can be sampled frame by frame until the
        // main screen appears.
        Load("MainMenu", 0f);
        var progress = new List<string>();
        var percentage = Newest<BundleManager>().GetComponentsInChildren<TMPro.TextMeshProUGUI>()[0];
        Until(() =>
        {
            if (progress.LastOrDefault() != percentage.text) progress.Add(percentage.text);
            return Newest<MainScreen>() != null;
        });
        // The caching phase fills the bar for its one bundle, then loading restarts it: 1 of 29 items is 3%.
        Assert.Equal(new[] { "100%", "3%" }, progress.SkipWhile(text => text != "100%").Take(2));
        Assert.Equal("100%", percentage.text);
        Assert.Equal("Stage_5", stage.StageInfo.name);
        Assert.True(File.Exists(CacheFile(uri)));

        // With the zip deleted the stage still loads, so it comes from the cache file; a name
        // missing from the cached bundle reports its own error.
        File.Delete(zipFile);
        Assert.IsType<StageInfo>(Answer(a => a.LoadAssetAsync<StageInfo>(stage.AndroidDefinitionPath)));
        Assert.Contains("not found inside the bundle", (string)Answer(a => a.LoadAssetFromBundleAsync<StageInfo>(uri, "Stage_9")));
    }

    [Fact]
    public void FailedBundleDownloadLeavesNoCacheFileAndMainMenuShowsTheError()
    {
        // The URI names a file that does not exist, so caching it fails.
        var uri = new Uri(Path.Combine(SaveFolder, "missing.bundle")).AbsoluteUri;
        StageInBundle(uri);
        Load("MainMenu", 0f);
        Until(() => Newest<MessageBoxPopup>() != null);
        Assert.Contains("Cannot cache asset bundles", Newest<MessageBoxPopup>().CaptionText);
        // Neither the failed caching nor a later direct load leaves a cache file behind.
        Assert.False(File.Exists(CacheFile(uri)));
        Assert.Contains("was not loaded", (string)Answer(a => a.LoadAssetFromBundleAsync<StageInfo>(uri, "Stage_5")));
        Assert.False(File.Exists(CacheFile(uri)));
    }

    [Fact]
    public void RealtimeResourceChargesForTimeAwayAndLiveAndIsKeptInPlayerPrefs()
    {
        // Seeds a last timestamp 1000 s ago and 2 energy before the manager reads them.
        PlayerPrefs.SetString(Prefix + "LastValidTimestamp", (DateTime.Now.ToUnixSeconds() - 1000).ToString());
        PlayerPrefs.SetInt(Prefix + "CurrentValue.Energy", 2);
        var manager = GameManager.Get<RealtimeResourceManager>();
        // 1000 s at one unit per 300 s: 3 units and 100 s into the next, so 200 s to go.
        Assert.Equal(5, manager.GetCurrentValue("Energy"));
        // 199 when the clock turned a second between setting the timestamp and the manager reading it.
        var secondsToCharge = manager.GetChargingTimeSeconds("Energy");
        Assert.InRange(secondsToCharge, 199, 200);
        Assert.StartsWith("3:", manager.GetChargingTimeText("Energy"));
        // -1 is returned for a resource name the manager does not have.
        Assert.Equal(-1, manager.GetCurrentValue("Gold"));
        // Waiting out the countdown in 0.25 s steps earns one unit and restarts the full 300 s
        // countdown.
        EngineHost.Advance(secondsToCharge + 0.5f, 0.25f);
        Assert.Equal(6, manager.GetCurrentValue("Energy"));
        Assert.Equal(300, manager.GetChargingTimeSeconds("Energy"));
        // Leaving for another scene writes the value and a current timestamp back to PlayerPrefs.
        Load("Library", 0.1f);
        Assert.Equal(6, PlayerPrefs.GetInt(Prefix + "CurrentValue.Energy"));
        Assert.InRange(long.Parse(PlayerPrefs.GetString(Prefix + "LastValidTimestamp")), DateTime.Now.ToUnixSeconds() - 2, DateTime.Now.ToUnixSeconds());
    }

    [Fact]
    public void OfflineCreditIsAtMostOneDay()
    {
        // Three days away, but the credit stops at one day: 86400 s at one unit per 3600 s gives
        // 24.
        PlayerPrefs.SetString(Prefix + "LastValidTimestamp", (DateTime.Now.ToUnixSeconds() - 3 * 86400).ToString());
        // The object stays inactive while the component is added, so the resource list is in place
        // before the component wakes.
        var holder = new GameObject("Resources");
        holder.SetActive(false);
        var manager = holder.AddComponent<RealtimeResourceManager>();
        Player.Wiring.Set(manager, "resourceList", new[] { Player.ContentScenes.Resource("Coins", 0, 3600, 100, 100) });
        holder.SetActive(true);
        Assert.Equal(24, manager.GetCurrentValue("Coins"));
    }

    [Fact]
    public void RealtimeResourceKeepsItsCountdownAndGainsAndSavesTheTimeWhileRunningAndOnClose()
    {
        var old = (DateTime.Now.ToUnixSeconds() - 100).ToString();
        PlayerPrefs.SetString(Prefix + "LastValidTimestamp", old);
        PlayerPrefs.SetInt(Prefix + "SecondsToCharge.Coins", 250);
        PlayerPrefs.SetInt(Prefix + "CurrentValue.Gems", 7);
        var holder = new GameObject("Resources");
        holder.SetActive(false);
        var manager = holder.AddComponent<RealtimeResourceManager>();
        Player.Wiring.Set(manager, "ntpServer", Player.ContentScenes.NtpServer);
        Player.Wiring.Set(manager, "resourceList", new[] { Player.ContentScenes.Resource("Coins", 0, 300, 5, 5), Player.ContentScenes.Resource("Gems", 0, 300, 5, 10) });
        holder.SetActive(true);
        // 100 s away with 250 s to go leaves 150 s; 7 gems, above the 5 charging reaches, stay 7.
        Assert.InRange(manager.GetChargingTimeSeconds("Coins"), 149, 150);
        Assert.Equal(7, manager.GetCurrentValue("Gems"));

        // The time request every 15 s saves the time, here after its local-time fallback.
        Until(() => PlayerPrefs.GetString(Prefix + "LastValidTimestamp") != old);
        // Restores the old timestamp and destroys the manager; one frame later the timestamp is
        // current again, so closing saves it.
        PlayerPrefs.SetString(Prefix + "LastValidTimestamp", old);
        UnityEngine.Object.Destroy(holder);
        EngineHost.Frame();
        Assert.InRange(long.Parse(PlayerPrefs.GetString(Prefix + "LastValidTimestamp")), DateTime.Now.ToUnixSeconds() - 2, DateTime.Now.ToUnixSeconds());
    }

    [Fact]
    public void NetworkTimeRequestsFallBackToLocalTimeWithoutHanging()
    {
        // The answer must come within 5 s of real time, must not be from the network, and must lie
        // within 5 s of the local UTC clock.
        TimeManagerResult? result = null;
        var clock = Stopwatch.StartNew();
        GameManager.Get<TimeManager>().RequestTimeWithCallback(answer => result = answer);
        GameManager.Get<RealtimeResourceManager>().RequestNetTime();
        Until(() => result != null);
        Assert.InRange(clock.Elapsed.TotalSeconds, 0, 5);
        Assert.False(result.Value.IsFromNetwork);
        Assert.InRange((DateTime.UtcNow - result.Value.AsDateTime).TotalSeconds, 0, 5);
    }

    [Fact]
    public void ScreenshotIsWrittenAsPngToThePicturesFolder()
    {
        // HOME points at the save folder so the Pictures folder resolves inside it, and the
        // finally block restores it even if the capture throws.
        var home = Environment.GetEnvironmentVariable("HOME");
        var pictures = Directory.CreateDirectory(Path.Combine(SaveFolder, "Pictures")).FullName;
        Environment.SetEnvironmentVariable("HOME", SaveFolder);
        try
        {
            GameManager.Instance.TakeScreenshot();
            EngineHost.Frame();
        }
        finally { Environment.SetEnvironmentVariable("HOME", home); }
        // Exactly one file named with the 1920x1080 size, whose first eight bytes must match the
        // listed header.
        var file = Assert.Single(Directory.GetFiles(pictures, "Screenshot 1920x1080 *.png"));
        Assert.Equal(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, File.ReadAllBytes(file).Take(8));
    }

    [Fact]
    public void FacebookExampleMenuLogsAnAppEvent()
    {
        // The menu button is pressed directly and its status line is read from GUI.LastFrame.
        Load("Library", 0.1f);
        EngineHost.Press(GameObject.Find("Log FB App Event"));
        EngineHost.Frame();
        Assert.Contains("Status: Logged FB.AppEvent", GUI.LastFrame);
    }

    [Fact]
    public void TwoLoadsFromOneBundleAtOnceBothGetTheirAsset()
    {
        var zipFile = Path.Combine(SaveFolder, "stage5.bundle");
        var uri = new Uri(zipFile).AbsoluteUri;
        StageInBundle(uri, zipFile);
        // A first load caches the bundle; then two loads from it start back to back, and each id
        // must get its own StageInfo.
        Assert.IsType<StageInfo>(Answer(a => a.LoadAssetFromBundleAsync<StageInfo>(uri, "Stage_5")));
        var answers = new Dictionary<int, object>();
        // These handlers record every answer by id, and Until waits until both ids have one.
        Assets.OnAssetLoadSuccess += (id, asset) => answers[id] = asset;
        Assets.OnAssetLoadError += (id, message) => answers[id] = message;
        var ids = new[] { Assets.LoadAssetFromBundleAsync<StageInfo>(uri, "Stage_5"), Assets.LoadAssetFromBundleAsync<StageInfo>(uri, "Stage_5") };
        Until(() => ids.All(answers.ContainsKey));
        Assert.All(ids, id => Assert.IsType<StageInfo>(answers[id]));
    }
}
