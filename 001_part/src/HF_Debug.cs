/*
 * IsAllowed returns a private static flag that this class initializes to false.
 */
using UnityEngine;

public static class HF_Debug {
    private static bool _allowDebugEverywhere = false;

    public static bool IsAllowed {
        get {
            return (
                _allowDebugEverywhere);
        }
    }
}
