// Stand-in for UniAndroidPermission: Android runtime permissions; this machine grants every one.
using System;

public enum AndroidPermission
{
    WRITE_EXTERNAL_STORAGE
}

public static class UniAndroidPermission
{
    public static bool IsPermitted(AndroidPermission permission)
    {
        return true;
    }

    public static void RequestPremission(AndroidPermission permission, Action onAllow, Action<bool> onDeny)
    {
        onAllow?.Invoke();
    }
}
