using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

// Shows euro prices in the currency the player chose, with the rates CurrencyQuery fetched.
public static class CurrencyManager
{
    private static readonly string currencyTag = "currency";
    public static Currency cur = Currency.EURO;
    private static Dictionary<Currency, float> rates = new Dictionary<Currency, float> { { Currency.EURO, 1f } };

    public static void init()
    {
        cur = (Currency)PlayerPrefs.GetInt(currencyTag, (int)Currency.EURO);
    }

    // The title of a currency dropdown entry, e.g. "USD" or "EUR".
    public static void setCurrency(string title)
    {
        foreach (Currency c in System.Enum.GetValues(typeof(Currency)))
        {
            if (title.ToUpper().Contains(c.ToString().Substring(0, 3)))
            {
                cur = c;
                PlayerPrefs.SetInt(currencyTag, (int)c);
                PlayerPrefs.Save();
            }
        }
    }

    public static void setRate(Currency currency, float unitsInOneEuro)
    {
        rates[currency] = unitsInOneEuro;
    }

    // Until a rate is known, prices stay in euro.
    private static Currency shown()
    {
        return rates.ContainsKey(cur) ? cur : Currency.EURO;
    }

    public static string getPrice(float euros)
    {
        return (euros * rates[shown()]).ToString("0.##", CultureInfo.InvariantCulture);
    }

    public static string getSign()
    {
        switch (shown())
        {
            case Currency.USD: return "$";
            case Currency.GBP: return "£";
            case Currency.RUB: return "₽";
            default: return "€";
        }
    }

    public static float dollarToEuro(float dollars)
    {
        return rates.ContainsKey(Currency.USD) ? dollars / rates[Currency.USD] : dollars;
    }
}
