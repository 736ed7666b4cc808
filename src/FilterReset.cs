/*
 * On enable, shows the translated string for text in upper case.
 */
using UnityEngine;
using UnityEngine.UI;

public class FilterReset : MonoBehaviour {

	void OnEnable () {
		GetComponent<Text>().text = Translator.getInstance().getTranslation(text).ToUpper();
	}
	
	public Strings text;
}
