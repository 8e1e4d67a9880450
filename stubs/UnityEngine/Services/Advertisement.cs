// Stand-in for Unity Ads: no video is played; Show reports Advertisement.NextResult to the callback.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        // Not a Unity API: the result the next shows report (tests may set it).
        public static ShowResult NextResult = ShowResult.Finished;

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Debug.Log("Advertisement.Show(" + placementId + "): " + NextResult);
            showOptions?.resultCallback?.Invoke(NextResult);
        }
    }
}
