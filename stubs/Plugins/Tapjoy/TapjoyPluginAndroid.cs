// Stand-in for Tapjoy's TapjoyPluginAndroid (the calls into the Android library), written from the game's calls.
// There is no device, so nothing is fetched or shown and no answer comes back.
public static class TapjoyPluginAndroid
{
    public static void GetFullScreenAd()
    {
    }

    public static void ShowFullScreenAd()
    {
    }
}
