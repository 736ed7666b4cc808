/*
 * Lazily created singleton whose banner and interstitial methods do nothing; AdHub calls them when
 * running on Windows.
 */
using UnityEngine;

public class WindowsAdsManager {

	private bool cached = false;

	private static WindowsAdsManager instance = null;
	public WindowsAdsManager() {
		Debug.Log ("Initializing Windows Ads Manager");


	}

	public static WindowsAdsManager getInstance() {
		if(instance == null) {
			instance = new WindowsAdsManager ();
		}

		return instance;
	}

	public void showBanner() {

	}

	public void hideBanner() {

	}

	public void showInterstital() {

	}
		
	public void loadInterstital() {

	}

}
