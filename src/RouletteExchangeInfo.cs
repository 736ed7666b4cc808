using UnityEngine;
using UnityEngine.UI;
[RequireComponent(typeof(Text))]
public class RouletteExchangeInfo : MonoBehaviour
{
    void OnEnable()
    {
        string eurToCryrptoRate = string.Empty;
        if (CurrencyManager.cur == Currency.EURO)
        {
            eurToCryrptoRate = "1€";
        }
        else
        {
            eurToCryrptoRate = "1€ = " + CurrencyManager.getPrice(1f) + CurrencyManager.getSign();
        }
        GetComponent<Text>().text = eurToCryrptoRate + " = " + AppSettings.coinsInOneEuro + " " + Translator.getInstance().getTranslation(Strings.COINS);
    }
}
