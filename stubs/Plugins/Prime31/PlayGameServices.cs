// Stand-in for Prime31's PlayGameServices (Google Play game services), written from the game's calls: nobody is
// signed in and sign-in does not happen.
public static class PlayGameServices
{
    public static bool isSignedIn()
    {
        return false;
    }

    public static void authenticate()
    {
    }
}
