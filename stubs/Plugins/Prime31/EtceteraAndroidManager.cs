// Stand-in for Prime31's EtceteraAndroidManager, written from the game's calls: the native dialogs' answers.
using System;

public static class EtceteraAndroidManager
{
    public static Action<string> promptFinishedWithTextEvent;
}
