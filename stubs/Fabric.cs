// Stand-in for Fabric's Crashlytics and Answers SDKs: each call logs one line.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fabric.Crashlytics
{
    /// <summary>
    /// Nothing is kept or sent; the Crashlytics SDK attaches these keys and user details to crash
    /// reports, while this stub only prints them.
    /// </summary>
    public static class Crashlytics
    {
        public static void SetKeyValue(string key, string value) { Console.WriteLine("[Crashlytics] " + key + " = " + value); }
        public static void SetUserName(string name) { Console.WriteLine("[Crashlytics] user name " + name); }
        public static void SetUserIdentifier(string identifier) { Console.WriteLine("[Crashlytics] user id " + identifier); }
    }
}

namespace Fabric.Answers
{
    public static class Answers
    {
        static string Attributes(Dictionary<string, object> attributes)
        {
            return attributes == null ? "" : " {" + string.Join(", ", attributes.Select(a => a.Key + ": " + a.Value)) + "}";
        }

        public static void LogCustom(string eventName, Dictionary<string, object> customAttributes)
        {
            Console.WriteLine("[Answers] " + eventName + Attributes(customAttributes));
        }

        public static void LogLogin(string method, bool? success, Dictionary<string, object> customAttributes)
        {
            Console.WriteLine("[Answers] login " + method + " success " + success + Attributes(customAttributes));
        }

        public static void LogPurchase(decimal? price, string currency, bool? success, string itemName, string itemType, string itemId,
            Dictionary<string, object> customAttributes)
        {
            Console.WriteLine("[Answers] purchase " + itemName + " (" + itemType + ", " + itemId + ") " + price + " " + currency + " success " + success + Attributes(customAttributes));
        }
    }
}
