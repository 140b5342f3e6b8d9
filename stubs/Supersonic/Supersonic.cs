// Stand-in for the Supersonic rewarded-video SDK (Supersonic): no video is ever ready unless a test says so.
using System;
using UnityEngine;

namespace Supersonic
{
    public static class Agent
    {
        // Test-only: true makes a rewarded video available; showing it then completes and rewards at once.
        public static bool TestVideoAvailable;

        public static void initRewardedVideo(string appKey, string userId) { Debug.Log("[Supersonic] initRewardedVideo " + appKey); }

        public static bool isRewardedVideoAvailable() { return TestVideoAvailable; }

        /// <summary>
        /// Rewards synchronously here. The SDK rewards after playback ends.
        /// </summary>
        public static void showRewardedVideo(string placementName, Action onRewarded)
        {
            Debug.Log("[Supersonic] showRewardedVideo " + placementName + (TestVideoAvailable ? ": watched" : ": no video"));
            if (TestVideoAvailable)
            {
                onRewarded();
            }
        }
    }
}
