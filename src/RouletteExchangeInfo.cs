/*
 * On each enable, writes the coin exchange rate into the attached Text; for a non-euro currency it
 * also shows one euro's converted price and sign before the coin count.
 */
using UnityEngine;
using UnityEngine.UI;
[RequireComponent(typeof(Text))]
public class RouletteExchangeInfo : MonoBehaviour
{
    void OnEnable()
    {
        string euroRate = string.Empty;
        if (CurrencyManager.cur == Currency.EURO)
        {
            euroRate = "1€";
        }
        else
        {
            euroRate = "1€ = " + CurrencyManager.getPrice(1f) + CurrencyManager.getSign();
        }
        GetComponent<Text>().text = euroRate + " = " + AppSettings.coinsInOneEuro + " " + Translator.getInstance().getTranslation(Strings.COINS);
    }
}
