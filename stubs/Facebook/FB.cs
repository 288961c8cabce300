// Stand-in for the Facebook SDK's FB class (Facebook Unity SDK 6.x, global namespace): no sign-in, the calls are printed.
using System;
using UnityEngine;

public static class FB
{
    public static bool IsInitialized { get; private set; }

    public static void Init(Action onInit)
    {
        IsInitialized = true;
        Debug.Log("Facebook: Init");
        if (onInit != null) onInit();
    }

    public static void ActivateApp() { Debug.Log("Facebook: ActivateApp"); }
}
