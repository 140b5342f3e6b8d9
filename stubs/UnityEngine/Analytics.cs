// Stand-in for Unity Analytics (UnityEngine.Analytics): prints each event it would send.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        /// <summary>
        /// Only logs; Unity's sends the event and returns an AnalyticsResult.
        /// </summary>
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Debug.Log("[UnityAnalytics] CustomEvent " + customEventName + " {" + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)) + "}");
        }

        public static void SetUserId(string userId) { Debug.Log("[UnityAnalytics] SetUserId " + userId); }
    }
}
