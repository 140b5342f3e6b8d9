/*
 * Maps a one-based happy-bundle position to a product id from the "a" id set, so index 1 returns
 * the first entry and index 5 the last.
 */
using UnityEngine;

public class ABTestingUtils
{
    private readonly static string[] BundleIdType1 =
     {
        Constants.IAP_HAPPY_BUNDLE1,
        Constants.IAP_HAPPY_BUNDLE2,
        Constants.IAP_HAPPY_BUNDLE3,
        Constants.IAP_HAPPY_BUNDLE4,
        Constants.IAP_HAPPY_BUNDLE5
    };

    private readonly static string[] BundleIdType2 =
    {
        Constants.IAP_HAPPY_BUNDLE1a,
        Constants.IAP_HAPPY_BUNDLE2a,
        Constants.IAP_HAPPY_BUNDLE3a,
        Constants.IAP_HAPPY_BUNDLE4a,
        Constants.IAP_HAPPY_BUNDLE5a
    };

    public static string GetHappyBundleAccordingToAB(int bundleIndex)
    {
        // bundleIndex is one-based; a value of 0 or above 5 falls outside the five-entry array and
        // throws IndexOutOfRangeException.
        var currentBundleId = BundleIdType2[bundleIndex - 1];

        return currentBundleId;
    }
}
