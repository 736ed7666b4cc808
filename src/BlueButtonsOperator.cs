/*
 * Each enable, shows the fourth child only when AppSettings.giftCodes is true.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlueButtonsOperator : MonoBehaviour {

	void OnEnable () {
        transform.GetChild(3).gameObject.SetActive(AppSettings.giftCodes);
	}
}
