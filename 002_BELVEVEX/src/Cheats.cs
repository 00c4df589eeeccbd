using UnityEngine;

/// <summary>
/// The game's debug log: lines go to the console in debug builds only.
/// </summary>
public static class Cheats
{
    public static void Log(string message)
    {
        if (Debug.isDebugBuild)
        {
            Debug.Log(message);
        }
    }

    /// <summary>
    /// Logs as a warning or an error when asked.
    /// </summary>
    public static void Log(string message, bool warning, bool error)
    {
        if (error)
        {
            LogError(message);
        }
        else if (warning && Debug.isDebugBuild)
        {
            Debug.LogWarning(message);
        }
        else
        {
            Log(message);
        }
    }

    public static void LogError(string message)
    {
        if (Debug.isDebugBuild)
        {
            Debug.LogError(message);
        }
    }
}
