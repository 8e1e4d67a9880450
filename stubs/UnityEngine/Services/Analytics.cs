// Stand-in for Unity Analytics: custom events are written to the log.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            // Only logs here; Unity sends the event to its Analytics service.
            string data = eventData == null ? string.Empty : " {" + string.Join(", ", eventData.Select(pair => pair.Key + ": " + pair.Value)) + "}";
            Debug.Log("Analytics event " + customEventName + data);
            return AnalyticsResult.Ok;
        }
    }
}
