// Stand-in for Prime31's FlurryAndroid (Flurry analytics), written from the game's calls: records nothing.
public static class FlurryAndroid
{
    public static void onStartSession(string apiKey, bool initializeAds, bool enableTestAds)
    {
    }

    public static void logEvent(string eventName, bool isTimed)
    {
    }
}
