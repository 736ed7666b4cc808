/*
 * Routes ad requests to one platform manager chosen once in the constructor: the Heyzap manager on
 * Android and iOS, the Windows manager when PlatformUtils reports Windows, and neither on other
 * platforms. A lazily created singleton holds the interstitial throttle state (lastAdTime,
 * adSecondsDelay). reportInterstitalPlace checks that state, and resetAdTime and afterResume move
 * it. Banner requests are dropped until TabManager's tabsChanges reaches 2.
 */
using UnityEngine;
using GalvaVia.Utils.Phone;
using System;

public class AdHub  {
	private static AdHub instance = null;

	public  AdHub() {
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
			heyzapManager = HeyzapAdsManager.getInstance ();
		}else if(PlatformUtils.isWindows()) {
			windowsAdsManager = WindowsAdsManager.getInstance ();
		}

	}

	public static AdHub getInstance() {
		if(instance == null) {
			instance = new AdHub ();
		}

		return instance;
	}

	private HeyzapAdsManager heyzapManager; // only for Android and iOS
	private WindowsAdsManager windowsAdsManager;

	/// <summary>
	/// The initializer runs when the first getInstance call constructs the object, placing
	/// lastAdTime 10 seconds earlier. With the default 110-second delay, the first interstitial
	/// therefore needs just over 100 seconds of game time.
	/// </summary>
	private float lastAdTime = Time.time - 10;
	private float adSecondsDelay = 110;

	public void showBanner(bool show) {
		//Does not show banner, if it is a first launch and user skipped tutorial
		if (TabManager.getInstance () != null && TabManager.getInstance ().tabsChanges < 2) {
			return;
		}
			
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
			if (show) {
				heyzapManager.showBanner ();
			} else {
				heyzapManager.hideBanner ();
			}
		} else if(PlatformUtils.isWindows()) { // windows
			if (show) {
				windowsAdsManager.showBanner ();
			} else {
				windowsAdsManager.hideBanner ();
			}
		}
	}

	public void setAdDelay(float delay) {
		Debug.Log ("Setting new adDelay: " + delay);
		adSecondsDelay = delay;
	}

	public void reportInterstitalPlace(float extraDelay) {
		// While a GameObject with this name exists, the call is ignored and the timer is left
		// untouched.
		if (GameObject.Find ("MSG(Clone)") != null) {
			return;
		}

		// Example: with delay 110 and extraDelay 20, an ad fires only once more than 130 seconds
		// have passed. lastAdTime is then reset whether or not a platform branch ran.
		if (Time.time - lastAdTime > adSecondsDelay + extraDelay) {
			Debug.Log ("Time for interstital");
			if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
				heyzapManager.ShowInterstitial();
			} else if (PlatformUtils.isWindows ()) {
				windowsAdsManager.showInterstital ();
			}
				
			lastAdTime = Time.time;
		}

	}

	public void reportInterstitalPlace() {
		reportInterstitalPlace (0);
	}

	public void resetAdTime() {
		lastAdTime = Time.time;
	}

	public void afterResume() {
		// Example: if the last ad was 10 seconds ago, it is treated as 30 seconds ago, so with
		// delay 110 the next one comes after 80 more seconds instead of 100.
		if(Time.time - lastAdTime < 30) {
			lastAdTime = Time.time - 30;
		}
	}

	/// <summary>
	/// On other platforms success is never invoked.
	/// </summary>
	public void showRewardedVideo(string tag, Action success) {
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
			heyzapManager.showRewardedVideo (tag, success);
		} else {
			Debug.Log ("Rewarded video is not supported on this platform");
		}
	}
}
