// Stand-in for GameAnalytics (GameAnalyticsSDK): prints each event it would send.
using UnityEngine;

namespace GameAnalyticsSDK
{
    /// <summary>
    /// Prints only. GameAnalytics sends these events.
    /// </summary>
    public static class GameAnalytics
    {
        public static void SetCustomId(string customId) { Debug.Log("[GameAnalytics] SetCustomId " + customId); }

        public static void NewDesignEvent(string eventName) { Debug.Log("[GameAnalytics] NewDesignEvent " + eventName); }

        public static void NewDesignEvent(string eventName, float eventValue) { Debug.Log("[GameAnalytics] NewDesignEvent " + eventName + " " + eventValue); }

        public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt)
        {
            Debug.Log("[GameAnalytics] NewBusinessEventGooglePlay " + currency + " " + amount + " " + itemType + " " + itemId + " {cartType=" + cartType + ", receipt=" + receipt + "}");
        }
    }
}
