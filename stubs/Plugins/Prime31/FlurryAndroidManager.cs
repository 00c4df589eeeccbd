// Stand-in for Prime31's FlurryAndroidManager, written from the game's calls: Flurry's ad answers (none come).
using System;

public static class FlurryAndroidManager
{
    public static Action<string> adAvailableForSpaceEvent;
    public static Action<string> adNotAvailableForSpaceEvent;
}
