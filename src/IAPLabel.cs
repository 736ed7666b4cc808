/*
 * Fills a store button's label and price on enable; for an IAPType whose name contains MYSTERY,
 * the rest of the name is the case count placed in the translated text and passed to
 * IAPManager.GetPrice.
 */
using UnityEngine;
using UnityEngine.UI;

public class IAPLabel : MonoBehaviour {
	public IAPType type;

	private string count = string.Empty;

	void OnEnable() {
		if (type.ToString().Contains("MYSTERY")) {
			// For example, a type name MYSTERY30 leaves "30", which is then coloured inside the
			// label and parsed as 30 below.
			count = type.ToString().Replace("MYSTERY", string.Empty);
			transform.GetChild(0).GetComponent<Text>().text = Translator.getInstance().getTranslation(Strings.BUY_MYSTERY_CASES).Replace("%","<color=#e8ebf0>"+count+"</color>");
		}

		IAPManager iap = GameObject.Find("IAPManager").GetComponent<IAPManager>();
		if (iap!=null) {
			transform.GetChild(1).GetChild(0).GetChild(0).GetComponent<Text>().text = iap.GetPrice(int.Parse(count));
		}
	}
}
