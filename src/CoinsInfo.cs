/*
 * On each enable, writes the current coin balance and the translated coins label into this Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinsInfo : MonoBehaviour
{
	void OnEnable ()
	{
		GetComponent<Text>().text = RouletteManager.getInstance().getCoins() + " " + Translator.getInstance().getTranslation(Strings.COINS);
	}
}
