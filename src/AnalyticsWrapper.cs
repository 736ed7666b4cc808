/*
 * Static helpers that forward custom events, logins and purchases to the Answers analytics API.
 * Purchases are also passed to Monetization.ReportTransaction together with the store receipt.
 */
using System.Collections.Generic;
using UnityEngine;
using Fabric.Answers;
using GalvaVia.Reporting;

public class AnalyticsWrapper
{
    public static void logEvent(string eventName, float eventValue)
    {
        // The single numeric value is sent under the attribute key "Value".
        Dictionary<string, System.Object> dict = new Dictionary<string, System.Object>() {
            { "Value", eventValue }
        };
        Answers.LogCustom(eventName, dict);
    }

    public static void logEvent(string eventName)
    {
        Answers.LogCustom(eventName, null);
    }

    public static void logLogin()
    {
        // Any platform other than Android is reported as GameCenter.
        string loginType = Application.platform == RuntimePlatform.Android ? "GooglePlay" : "GameCenter";
        Answers.LogLogin(loginType, true, null);
    }

    public static void logPurchase(string id, decimal price, string itemType, string currency, string receipt)
    {
        // The id is passed as both the item name and the item id, and the purchase is always
        // logged as successful.
        Answers.LogPurchase(price, currency, true, id, itemType, id, null);
        // The decimal price is narrowed to float for this call.
        Monetization.ReportTransaction(id, (float)price, currency, receipt);
    }

    public static void logMysteryPurchase(int amount, decimal price, string currency, string receipt)
    {
        // The item id includes the amount, for example "mystery5" for 5.
        logPurchase("mystery" + amount, price, "MysteryCase", currency, receipt);
    }

    public static void logRemoveAds(decimal price, string currency, string receipt)
    {
        logPurchase("removeAds", price, "RemoveAds", currency, receipt);
    }
}
