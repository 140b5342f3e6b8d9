// Stand-in for Firebase Analytics (Firebase.Analytics): prints each call it would send.
using System.Linq;
using UnityEngine;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name, Parameter[] parameters)
        {
            Debug.Log("[FirebaseAnalytics] LogEvent " + name + " {" + string.Join(", ", parameters.Select(p => p.ToString())) + "}");
        }

        /// <summary>
        /// Only prints the flag; later LogEvent calls still print, unlike Firebase, where disabling
        /// collection stops events being recorded.
        /// </summary>
        public static void SetAnalyticsCollectionEnabled(bool enabled) { Debug.Log("[FirebaseAnalytics] SetAnalyticsCollectionEnabled " + enabled); }

        public static void SetUserId(string id) { Debug.Log("[FirebaseAnalytics] SetUserId " + id); }

        public static void SetUserProperty(string name, string property) { Debug.Log("[FirebaseAnalytics] SetUserProperty " + name + "=" + property); }
    }

    public class Parameter
    {
        readonly string mName;
        readonly object mValue;

        public Parameter(string name, string value) { mName = name; mValue = value; }
        public Parameter(string name, long value) { mName = name; mValue = value; }
        public Parameter(string name, double value) { mName = name; mValue = value; }

        public override string ToString() { return mName + "=" + mValue; }
    }
}
