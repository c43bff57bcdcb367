// Stand-in for UniAndroidPermission: Android runtime permissions; the device's user grants every one unless a test makes them refuse.
using System;

public enum AndroidPermission
{
    WRITE_EXTERNAL_STORAGE
}

public static class UniAndroidPermission
{
    // The user's answer to the system's request: refuse it, and tick "never ask again" with it.
    public static bool Refuses { get; set; }

    public static bool NeverAskAgain { get; set; }

    public static bool IsPermitted(AndroidPermission permission)
    {
        return !Refuses;
    }

    public static void RequestPremission(AndroidPermission permission, Action onAllow, Action<bool> onDeny)
    {
        if (Refuses)
        {
            onDeny?.Invoke(NeverAskAgain);
        }
        else
        {
            onAllow?.Invoke();
        }
    }
}
