// Stand-in for Prime31's FacebookBinding (the iOS side), written from the game's calls: dialogs fail, the rest
// does nothing.
using System.Collections.Generic;

namespace Prime31
{
    public static class FacebookBinding
    {
        public static void init()
        {
        }

        public static bool wasLastLoginUIWebView()
        {
            return false;
        }

        public static void setShouldClearCurrentFacebookSession(bool shouldClear)
        {
        }

        public static void reloadSession()
        {
        }

        public static void call(string method, string param)
        {
        }

        public static void showDialog(string dialogType, Dictionary<string, string> options)
        {
            FacebookAndroid.showDialog(dialogType, options);
        }
    }
}
