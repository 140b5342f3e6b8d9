// Stand-in for UniAndroidPermission (Android runtime permissions): granted, unless a test denies.
using System;

public enum AndroidPermission { WRITE_EXTERNAL_STORAGE }

public static class UniAndroidPermission
{
    // Test-only: true makes every permission denied.
    public static bool TestDenied;

    public static bool IsPermitted(AndroidPermission permission) { return !TestDenied; }

    public static void RequestPremission(AndroidPermission permission, Action onAllow, Action onDeny, Action onDenyAndNeverAskAgain = null)
    {
        if (TestDenied)
        {
            onDeny();
        }
        else
        {
            onAllow();
        }
    }
}
