using System;
using System.IO;
using UnityEngine;

/// <summary>
/// What the device says about itself for the start-up analytics: time zone, audio, memory and
/// storage.
/// </summary>
public static class IntrospectionForAnalytics
{
    public static string TimeZoneName { get { return TimeZoneInfo.Local.StandardName; } }

    /// <summary>
    /// The device gives no word of its mute switch or a headset here.
    /// </summary>
    public static bool IsSystemAudioMuted { get { return false; } }

    public static bool IsHeadsetPluggedIn { get { return false; } }

    public static int KbFreeRAM
    {
        get
        {
            GCMemoryInfo info = GC.GetGCMemoryInfo();
            return (int)((info.TotalAvailableMemoryBytes - info.MemoryLoadBytes) / 1024);
        }
    }

    public static int MbFreeStore { get { return (int)(Drive.AvailableFreeSpace / (1024 * 1024)); } }

    public static int MbTotalStore { get { return (int)(Drive.TotalSize / (1024 * 1024)); } }

    private static DriveInfo Drive
    {
        get { return new DriveInfo(Path.GetPathRoot(Path.GetFullPath(Application.persistentDataPath))); }
    }
}
