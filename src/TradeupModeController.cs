/*
 * Puts the trade-up manager into fast mode, with its icon, whenever this object is enabled.
 */
using UnityEngine;

public class TradeupModeController : MonoBehaviour {

	void OnEnable(){
		TradeupManager.fastMode = true;
		TradeupManager.getInstance().showMultipleIcon(false);
	}
}
