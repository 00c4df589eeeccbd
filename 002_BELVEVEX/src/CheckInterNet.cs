using UnityEngine;

/// <summary>
/// Whether the device has a network to reach the store through.
/// </summary>
public static class CheckInterNet
{
    public static bool CheckForInternetConnection()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }
}
