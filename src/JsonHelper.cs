/*
 * Every getter falls back to its default for a null dictionary, a missing key or a null value;
 * numbers are read through their invariant-culture text, so a JSON number and a numeric string
 * such as "2.5" both work.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

// Reads values out of the dictionaries that MiniJSON returns, with a default when a key is missing or unreadable.
public static class JsonHelper
{
    public static string fetchString(Dictionary<string, object> json, string key)
    {
        return fetchString(json, key, string.Empty);
    }

    public static string fetchString(Dictionary<string, object> json, string key, string defaultValue)
    {
        if (json == null || !json.ContainsKey(key) || json[key] == null)
        {
            // A null default becomes an empty string, so fetchString never returns null.
            return defaultValue ?? string.Empty;
        }
        // Invariant culture keeps the text the same on every device: 2.5 gives "2.5", never "2,5".
        return Convert.ToString(json[key], CultureInfo.InvariantCulture);
    }

    public static int fetchInt(Dictionary<string, object> json, string key)
    {
        return fetchInt(json, key, 0);
    }

    public static int fetchInt(Dictionary<string, object> json, string key, int defaultValue)
    {
        double value;
        // The cast truncates toward zero, so 2.9 gives 2 and -2.9 gives -2.
        return tryNumber(json, key, out value) ? (int)value : defaultValue;
    }

    public static float fetchFloat(Dictionary<string, object> json, string key)
    {
        return fetchFloat(json, key, 0f);
    }

    public static float fetchFloat(Dictionary<string, object> json, string key, float defaultValue)
    {
        double value;
        return tryNumber(json, key, out value) ? (float)value : defaultValue;
    }

    // Accepts true/false, 0/1 and "true"/"1".
    public static bool fetchBool(Dictionary<string, object> json, string key)
    {
        return fetchBool(json, key, false);
    }

    public static bool fetchBool(Dictionary<string, object> json, string key, bool defaultValue)
    {
        if (json == null || !json.ContainsKey(key) || json[key] == null)
        {
            return defaultValue;
        }
        object value = json[key];
        if (value is bool)
        {
            return (bool)value;
        }
        // Other values go through their text, so " TRUE " and the number 1 give true, while "yes",
        // 2 or "0" give false.
        string text = Convert.ToString(value, CultureInfo.InvariantCulture).Trim().ToLower();
        return text == "true" || text == "1";
    }

    // A JSON true or false only; anything else is false.
    public static bool fetchBoolStandard(Dictionary<string, object> json, string key)
    {
        return json != null && json.ContainsKey(key) && json[key] is bool && (bool)json[key];
    }

    private static bool tryNumber(Dictionary<string, object> json, string key, out double value)
    {
        value = 0;
        // A bool never counts as a number, so fetchInt on true gives the default, not 1.
        if (json == null || !json.ContainsKey(key) || json[key] == null || json[key] is bool)
        {
            return false;
        }
        // NumberStyles.Float accepts a sign, an exponent and surrounding spaces, so " 1e3 " reads
        // as 1000; a thousands separator, as in "1,000", fails and gives the default.
        return double.TryParse(Convert.ToString(json[key], CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }
}
