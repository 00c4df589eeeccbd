// Stand-in for Prime31's EtceteraAndroid (native Android dialogs and composers), written from the game's calls.
// There is no device: no composer is available and nothing is shown. Only a test's own call may give the
// device a mail client (emailComposerAvailable).
public static class EtceteraAndroid
{
    public static bool emailComposerAvailable;

    public static bool isEmailComposerAvailable()
    {
        return emailComposerAvailable;
    }

    public static bool isSMSComposerAvailable()
    {
        return false;
    }

    public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML)
    {
    }

    public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML, string attachmentFilePath)
    {
    }

    public static void showSMSComposer(string body)
    {
    }

    public static void askForReview(int launchesUntilPrompt, int hoursUntilFirstPrompt, int hoursBetweenPrompts, string title, string message)
    {
    }
}
