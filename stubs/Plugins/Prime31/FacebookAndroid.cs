// Stand-in for Prime31's FacebookAndroid, written from the game's calls. The session is valid only while
// Facebook.instance.accessToken is set (a test's doing); login, reauthorisation and dialogs fail.
using System.Collections.Generic;

namespace Prime31
{
    /// <summary>
    /// Failures reach FacebookManager's events through PluginReplies on its next Update; publish
    /// reauthorisation ignores its audience and takes the read path, and logout clears the token
    /// Facebook.instance holds.
    /// </summary>
    public static class FacebookAndroid
    {
        public static void init(bool printKeyHash)
        {
        }

        public static string getAppLaunchUrl()
        {
            return string.Empty;
        }

        public static bool isSessionValid()
        {
            return !string.IsNullOrEmpty(Facebook.instance.accessToken);
        }

        public static void loginWithReadPermissions(string[] permissions)
        {
            PluginReplies.Post(() => FacebookManager.loginFailedEvent?.Invoke(new P31Error { message = "Facebook is not available" }));
        }

        public static void logout()
        {
            Facebook.instance.accessToken = null;
        }

        public static void reauthorizeWithReadPermissions(string[] permissions)
        {
            PluginReplies.Post(() => FacebookManager.reauthorizationFailedEvent?.Invoke(new P31Error { message = "Not signed in to Facebook" }));
        }

        public static void reauthorizeWithPublishPermissions(string[] permissions, FacebookSessionDefaultAudience defaultAudience)
        {
            reauthorizeWithReadPermissions(permissions);
        }

        public static void showDialog(string dialogType, Dictionary<string, string> options)
        {
            PluginReplies.Post(() => FacebookManager.dialogFailedEvent?.Invoke(new P31Error { message = "Facebook is not available" }));
        }
    }
}
