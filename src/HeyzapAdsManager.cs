using UnityEngine;
using Heyzap;
using I2.Loc;

public class HeyzapAdsManager {

	private Translator translator;

	private static HeyzapAdsManager instance = null;
	public HeyzapAdsManager() {
		Debug.Log ("Initializing Heyzap Ads Manager");
		translator = Translator.getInstance ();

		#if UNITY_ANDROID
			
			HeyzapAds.Start("HEYZAP_ANDROID_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);

		#elif UNITY_IOS
			
			HeyzapAds.Start("HEYZAP_IOS_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);

		#endif

		#if !UNITY_WP8 //fails build on Windows

		HZInterstitialAd.Fetch();
		HZIncentivizedAd.Fetch();

		HZIncentivizedAd.AdDisplayListener IncentivizedListener = delegate(string adState, string adTag) {
			if ( adState.Equals("incentivized_result_complete")) {
				// The user has watched the entire video and should be given a reward.

				if (adTag == "mystery") {
					MysteryOpeningPrepare.getInstance ().reward ();
				} else if(adTag != null) {
					CustomCasesManager.getInstance().reportCaseAcquireFromRewardedAd(adTag);
				}
				GalvaVia.Reporting.Monetization.ReportAd (GalvaVia.AdType.REWARDED);
			}

			if ( adState.Equals("incentivized_result_incomplete")) {
				// The user did not watch the complete video and should not be rewarded.
			}
		};
		HZIncentivizedAd.SetDisplayListener(IncentivizedListener);

		HZBannerAd.AdDisplayListener banerListener = delegate(string adState, string adTag) {
			if(adState=="loaded" ) {
				Debug.Log("HeyZap banner loaded - callback info");
				TabManager manager = TabManager.getInstance();
				if(manager != null && manager.getActiveTab() != TabManager.MENU) {
					HZBannerAd.Hide();
				}

			}
			if(adState=="error") {
				// Optional - called when HZBannerAd.fetch finds no new ads to display
			}
			if(adState=="click") {
				// Optional - called when the user clicks on a banner ad. 
			}
		};
		HZBannerAd.SetDisplayListener(banerListener);

		HZInterstitialAd.AdDisplayListener interstitalListener = delegate(string adState, string adTag) {
			if (adState.Equals("show")) {
				// Optional - The interstitial has been displayed on the screen.
			}
			if (adState.Equals("click")) {
				// Optional - The interstitial has been clicked by the user.
				GalvaVia.Reporting.Monetization.ReportAd(GalvaVia.AdType.CLICK);
			}
		};
		HZInterstitialAd.SetDisplayListener(interstitalListener);

		#endif

	}
		

	public static HeyzapAdsManager getInstance() {

		if (instance == null) {
			instance = new HeyzapAdsManager ();
		}

		return instance;
	}

	public void showTestSuite() {
		HeyzapAds.ShowMediationTestSuite ();
	}

	public void ShowInterstitial() {
		if (PlayerPrefs.GetInt ("SHOW_ADS", 1) == 1) {

			#if !UNITY_WP8 //fails build on Windows

			HZInterstitialAd.Show();
			GalvaVia.Reporting.Monetization.ReportAd (GalvaVia.AdType.NORMAL);

			#endif
		}
	}

	public void showVideo() {
		if (PlayerPrefs.GetInt ("SHOW_ADS", 1) == 1) {
			if (HZInterstitialAd.IsAvailable ()) {
				HZInterstitialAd.Show ();
				HZInterstitialAd.Fetch (); //reload add
				GalvaVia.Reporting.Monetization.ReportAd (GalvaVia.AdType.NORMAL);
			}
		}
	}

	public void showBanner() {
		if (PlayerPrefs.GetInt ("SHOW_ADS", 1) == 1) {
			HZBannerShowOptions options = new HZBannerShowOptions ();
			options.Position = HZBannerShowOptions.POSITION_TOP;
			HZBannerAd.ShowWithOptions (options);
		}
	}

	public void hideBanner() {
		if (PlayerPrefs.GetInt ("SHOW_ADS", 1) == 1) {
			HZBannerAd.Hide();
		}
	}

	public bool isVideoAvailable() {

		#if !UNITY_WP8 //fails build on Windows

		return HZIncentivizedAd.IsAvailable();

		#endif

		return false;
	}

	public void showRewardedVideo(string tag, System.Action success) {
		#if !UNITY_WP8 //fails build on Windows

		if (HZIncentivizedAd.IsAvailable ()) {
			AdHub.getInstance().resetAdTime();
			success.Invoke ();
			HZIncentivizedShowOptions options = new HZIncentivizedShowOptions();
			options.Tag = tag;
			HZIncentivizedAd.ShowWithOptions (options);
			HZIncentivizedAd.Fetch ();
		} else {
			InfoToast.showToast (Translator.getInstance().getTranslation(Strings.NO_REWARDED_ADS), 2);
			if (Application.internetReachability != NetworkReachability.NotReachable) {
				AnalyticsWrapper.logEvent ("no_rewarded_ads");
			}
		}
		#endif
	}

}
