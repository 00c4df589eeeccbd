// Stand-in for the device's local-notification service (on Android, from Prime31's Etcetera plug-in), with the
// calls LocalNotificationScheduler makes; not Etcetera's own API. There is no device: notifications are kept
// under their key and none is shown; the app was opened from one only when a test sets openedFrom.
using System;
using System.Collections.Generic;

public static class LocalNotificationService
{
    public class Notification
    {
        public DateTime fireDate;
        public string alertBody;
        public string alertAction;
        public int repeatIntervalHours;
        public Dictionary<string, string> userInfo = new Dictionary<string, string>();
    }

    public static readonly Dictionary<string, Notification> scheduled = new Dictionary<string, Notification>();
    public static Notification openedFrom;

    public static void scheduleNotification(string key, Notification notification)
    {
        scheduled[key] = notification;
    }

    public static void cancelNotification(string key)
    {
        scheduled.Remove(key);
    }

    // The notification the app was opened from, reported once.
    public static Notification launchNotification()
    {
        Notification notification = openedFrom;
        openedFrom = null;
        return notification;
    }
}
