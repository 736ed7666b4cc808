/*
 * Static platform helpers: detecting Windows Phone and Windows Store players, opening the store
 * page, and scheduling Android local notifications. Scheduling is gated by the notifications
 * setting in StatsManager.
 */
using UnityEngine;

public class PlatformUtils
{

    public static bool isWindows()
    {
        // Covers the WP8 player and every WSA and Metro architecture variant listed; every other
        // platform returns false.
        if (Application.platform == RuntimePlatform.WP8Player
            || Application.platform == RuntimePlatform.WSAPlayerARM
            || Application.platform == RuntimePlatform.WSAPlayerX64
            || Application.platform == RuntimePlatform.WSAPlayerX86
            || Application.platform == RuntimePlatform.MetroPlayerARM
            || Application.platform == RuntimePlatform.MetroPlayerX64
            || Application.platform == RuntimePlatform.MetroPlayerX86)
        {
            return true;
        }
        return false;
    }

    public static void openStore()
    {
        Debug.Log("Opening application store.");
        // The store address is fixed and does not depend on the running platform.
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.obrivio.casesimulator");
    }

    public static void sendLocalNotification(int delayMinutes, string title, string text)
    {
        // When the player has turned notifications off, nothing is scheduled and nothing is
        // logged.
        if (StatsManager.getInstance().notifications)
        {
            Debug.Log("Scheduling notification " + title);
            // Converts minutes to seconds, for example 30 becomes 1800.
            long delaySeconds = 60 * delayMinutes;
            // The notification uses the app icon, the bell small icon and an explicit RGBA accent
            // colour.
            Assets.SimpleAndroidNotifications.NotificationManager.SendWithAppIcon(System.TimeSpan.FromSeconds(delaySeconds), title, text, new Color32(0x62, 0xa6, 0xbf, 255),
                    Assets.SimpleAndroidNotifications.NotificationIcon.Bell);
        }
    }
}
