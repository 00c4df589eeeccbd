// Stand-in for the Fuse SDK's FuseAPI, written from the game's calls: no game configuration comes from a server
// and no ad is shown. The answers are plain delegates so that a test can raise one itself.
using System;

public static class FuseAPI
{
    public static Action<int, int> AdAvailabilityResponse;
    public static Action AdWillClose;

    public static string GetGameConfigurationValue(string key)
    {
        return null;
    }
}
