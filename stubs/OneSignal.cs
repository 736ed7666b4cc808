// Stand-in for the OneSignal push SDK: the device registers on the frame after EndInit, under an id derived from the
// device (and so from the setting GAME_PLAYER); until then its user id is empty. IdsAvailable's callback runs on a later
// frame, once the device is registered. No notification ever arrives.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class OSNotificationOpenedResult { }

public class OSSubscriptionState
{
    public string userId;
}

public class OSPermissionSubscriptionState
{
    public OSSubscriptionState subscriptionStatus;
}

public class OneSignal
{
    public delegate void NotificationOpened(OSNotificationOpenedResult result);
    public delegate void IdsAvailableCallback(string playerID, string pushToken);

    public class UnityBuilder
    {
        internal NotificationOpened notificationOpened;
        public UnityBuilder HandleNotificationOpened(NotificationOpened inNotificationOpenedDelegate)
        {
            notificationOpened = inNotificationOpenedDelegate;
            return this;
        }
        public void EndInit() { initialized = true; }
    }

    static bool initialized, registered;
    static readonly List<IdsAvailableCallback> waiting = new List<IdsAvailableCallback>();

    static OneSignal()
    {
        Engine.OnFrame += Frame;
        Engine.OnReset += () => { initialized = registered = false; waiting.Clear(); };
    }

    static string DeviceId
    {
        get
        {
            using (MD5 md5 = MD5.Create())
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes("onesignal:" + SystemInfo.deviceUniqueIdentifier))).ToString();
        }
    }

    static void Frame()
    {
        if (!initialized) return;
        registered = true;
        if (waiting.Count == 0) return;
        IdsAvailableCallback[] calls = waiting.ToArray();
        waiting.Clear();
        string id = DeviceId;
        foreach (IdsAvailableCallback call in calls)
            try { call(id, "push-" + id); } catch (Exception e) { Debug.LogException(e); }
    }

    public static UnityBuilder StartInit(string appID) { return new UnityBuilder(); }

    public static OSPermissionSubscriptionState GetPermissionSubscriptionState()
    {
        return new OSPermissionSubscriptionState { subscriptionStatus = new OSSubscriptionState { userId = registered ? DeviceId : "" } };
    }

    public static void IdsAvailable(IdsAvailableCallback inIdsAvailableDelegate) { waiting.Add(inIdsAvailableDelegate); }

    public static void SetSubscription(bool enable) { Console.WriteLine("[OneSignal] subscription " + (enable ? "on" : "off")); }
}
