/*
 * A single shared instance, made on the first getInstance call, sends the URL given to setUrl
 * through WebQuery, and on reply passes each currency found in the JSON object to
 * CurrencyManager.setRate.
 */
using System.Collections.Generic;

// Fetches the exchange rates (units of each currency in one euro) from the settings' currencyURL.
public class CurrencyQuery
{
    private static CurrencyQuery instance;

    public static CurrencyQuery getInstance()
    {
        if (instance == null)
        {
            instance = new CurrencyQuery();
        }
        return instance;
    }

    public void setUrl(string url)
    {
        if (url != string.Empty)
        {
            WebQuery.getInstance().sendQuery(url, respond, null, false);
        }
    }

    private void respond(string text)
    {
        Dictionary<string, object> json = MiniJSON.Json.Deserialize(text) as Dictionary<string, object>;
        foreach (Currency c in System.Enum.GetValues(typeof(Currency)))
        {
            string key = c.ToString().Substring(0, 3);
            // A reply that is not a JSON object leaves json null, and then no rate changes;
            // currencies missing from the reply keep their rates.
            if (json != null && json.ContainsKey(key))
            {
                CurrencyManager.setRate(c, JsonHelper.fetchFloat(json, key));
            }
        }
    }
}
