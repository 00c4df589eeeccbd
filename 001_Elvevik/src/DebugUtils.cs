using UnityEngine;

/// <summary>
/// Logging helpers. A failed assert is logged as an error when marked so, else as a warning, and
/// throws when asked to stop the caller.
/// </summary>
public static class DebugUtils
{
    public static void Assert(string message, bool isError = false)
    {
        Assert(false, message, isError);
    }

    public static void Assert(bool condition, string message, bool isError = false, bool throwOnFail = false)
    {
        if (condition)
        {
            return;
        }
        if (isError)
        {
            UnityEngine.Debug.LogError("Assert failed: " + message);
        }
        else
        {
            UnityEngine.Debug.LogWarning("Assert failed: " + message);
        }
        if (throwOnFail)
        {
            throw new System.InvalidOperationException(message);
        }
    }

    public static void Debug(string message)
    {
        UnityEngine.Debug.Log(message);
    }

    public static void Warn(string message)
    {
        UnityEngine.Debug.LogWarning(message);
    }
}
