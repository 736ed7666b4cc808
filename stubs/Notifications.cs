// Stand-in for Simple Android Notifications' NotificationManager: each scheduled notification logs one line. Its
// NotificationIcon enum ships with the game's scripts (src/Assets/SimpleAndroidNotifications).
using System;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public static class NotificationManager
    {
        public static int SendWithAppIcon(TimeSpan delay, string title, string message, Color32 smallIconColor, Enum smallIcon)
        {
            Console.WriteLine("[Notification] in " + delay.TotalSeconds + "s: " + title + ": " + message);
            return 0;
        }
    }
}
