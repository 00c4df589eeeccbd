/*
 * Stores strings and ints in PlayerPrefs as the value, a '|' and a Base64 SHA-1 of the device
 * identifier, key and value; a read splits at the last '|', recomputes that hash and gives back
 * the value only when both match, else null, which the getters turn into their default.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// PlayerPrefs values that carry a hash tied to the key and the device, so a value edited by hand
/// (or copied from another device) reads back as the default.
/// </summary>
public static class SecurePrefs
{
    const char c_separator = '|';

    public static int GetInt(string key, int defaultValue)
    {
        string value = Read(key);
        int result;
        return (value != null && int.TryParse(value, out result)) ? result : defaultValue;
    }

    public static void SetInt(string key, int value)
    {
        Write(key, value.ToString());
    }

    public static string GetString(string key, string defaultValue)
    {
        string value = Read(key);
        return value ?? defaultValue;
    }

    public static void SetString(string key, string value)
    {
        Write(key, value);
    }

    public static T GetKey<T>(string key)
    {
        string value = Read(key);
        // A missing or failed entry gives default(T); otherwise the text goes through
        // Convert.ChangeType, so it must parse as T.
        return value == null ? default(T) : (T)Convert.ChangeType(value, typeof(T));
    }

    public static void DeleteKey(string key)
    {
        PlayerPrefs.DeleteKey(key);
    }

    static void Write(string key, string value)
    {
        PlayerPrefs.SetString(key, value + c_separator + Hash(key, value));
    }

    static string Read(string key)
    {
        // An empty stored string reads the same as a missing key.
        string stored = PlayerPrefs.GetString(key, null);
        if (string.IsNullOrEmpty(stored))
        {
            return null;
        }
        // LastIndexOf lets the value itself hold '|', since the Base64 hash never does.
        int split = stored.LastIndexOf(c_separator);
        if (split < 0 || stored.Substring(split + 1) != Hash(key, stored.Substring(0, split)))
        {
            Debug.LogWarning("SecurePrefs: " + key + " has been tampered with");
            return null;
        }
        return stored.Substring(0, split);
    }

    static string Hash(string key, string value)
    {
        using (SHA1 sha = SHA1.Create())
        {
            byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier + key + value));
            return Convert.ToBase64String(hash);
        }
    }
}
