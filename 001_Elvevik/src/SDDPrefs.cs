using System;
using UnityEngine;

/// <summary>
/// The game's saved preferences. Values live in PlayerPrefs; with UseCloud on, the save would also
/// be mirrored to the platform's cloud store, which this Android build does not have, so no cloud
/// copy is ever found and there is never a conflict to resolve.
/// </summary>
public static class SDDPrefs
{
    public enum ConflictResult
    {
        None,
        CloudOnly,
        CloudNewer,
        LocalNewer,
        Differ
    }

    const string c_useCloudKey = "sdd_use_cloud";

    static ConflictResult m_conflict = ConflictResult.None;

    /// <summary>
    /// Raised with the old and new user ID when data taken from the cloud belongs to another user;
    /// without a cloud store it never is.
    /// </summary>
#pragma warning disable 67
    public static event Action<string, string> OnUserIdReplace;
#pragma warning restore 67

    public static bool UseCloud
    {
        get { return PlayerPrefs.GetInt(c_useCloudKey, 0) == 1; }
        set { PlayerPrefs.SetInt(c_useCloudKey, value ? 1 : 0); }
    }

    public static ConflictResult getConflictResult()
    {
        return m_conflict;
    }

    /// <summary>
    /// Compares the local save with the cloud copy; true when the player has to choose one.
    /// </summary>
    public static bool checkForConflict()
    {
        m_conflict = ConflictResult.None;
        return m_conflict != ConflictResult.None;
    }

    public static void useLocalData()
    {
        m_conflict = ConflictResult.None;
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Takes the cloud copy over the local save; with no cloud copy the local save stays.
    /// </summary>
    public static void useCloudData()
    {
        m_conflict = ConflictResult.None;
    }

    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    public static int GetInt(string key, int defaultValue)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public static string GetString(string key, string defaultValue)
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }

    public static void DeleteKey(string key)
    {
        PlayerPrefs.DeleteKey(key);
    }

    public static void DeleteAll()
    {
        PlayerPrefs.DeleteAll();
    }
}
