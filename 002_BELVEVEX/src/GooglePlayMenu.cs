/// <summary>
/// Whether the player is signed in to Google Play games, as the main menu last saw it.
/// </summary>
public static class GooglePlayMenu
{
    public static bool m_SingGooglePlay;
}
