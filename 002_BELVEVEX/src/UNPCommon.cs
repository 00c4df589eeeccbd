/// <summary>
/// The device's own music player, which the game gives way to.
/// </summary>
public static class UNPCommon
{
    /// <summary>
    /// No outside player is known to be playing where the game runs without one.
    /// </summary>
    public static bool IsMusicPlaying()
    {
        return false;
    }
}
