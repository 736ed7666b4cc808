using UnityEngine;
using Heyzap;
using I2.Loc;
using System;

public class OfferWall : MonoBehaviour {

		/* Offer wall (Free mystery cases) */

		private static OfferWall instance;

		private OfferWall() {
			instance = this;
		}

		public static OfferWall getInstance() {
			return instance;
		}

		void OnEnable() {

			#if !UNITY_WP8 //fails build on Windows

			HZOfferWallAd.VirtualCurrencyResponseListener virtualCurrencyResponseListener = delegate(VirtualCurrencyResponse response) {
				Debug.Log("[OfferWall.cs] Delta of coins: " + response.DeltaOfCurrency + ". Transaction ID: " + 
					response.LatestTransactionID + ".\nCurreny ID: " + response.CurrencyID + ". Currency Name: " +
					response.CurrencyName);
				if (response.DeltaOfCurrency >= 1) {
					MysteryOpeningPrepare.addCases ((int)response.DeltaOfCurrency);
					MysteryOpeningPrepare.getInstance ().updateCount ();
					InfoToast.showToast(Translator.getInstance().getTranslation(Strings.OFFERWALL_REWARD_INFO).Replace("{1}", ((int)response.DeltaOfCurrency).ToString()), 3);
					AnalyticsWrapper.logEvent("offerwallDoneTask", (int)response.DeltaOfCurrency);
					GalvaVia.Reporting.Monetization.ReportAd (GalvaVia.AdType.OFFER_WALL);
				}
			};
			HZOfferWallAd.SetVirtualCurrencyResponseListener(virtualCurrencyResponseListener);

			HZOfferWallAd.VirtualCurrencyErrorListener virtualCurrencyErrorListener = delegate(string errorMessage) {
				Debug.Log("[OfferWall.cs] Offer wall error: " + errorMessage);
			};
			HZOfferWallAd.SetVirtualCurrencyErrorListener(virtualCurrencyErrorListener);

			#endif
		}

		
		void Start ()
		{
			FetchOfferWall ();
		}

		void OnApplicationFocus(bool hasFocus) {
			CheckForVirtualCurrencyReward ();
		}

		void OnApplicationPause(bool pauseStatus) {
			CheckForVirtualCurrencyReward ();
		}

		private void FetchOfferWall() {
			Debug.Log ("[OfferWall.cs] offerwall fetching!");

			#if !UNITY_WP8 //fails build on Windows

			HZOfferWallAd.Fetch();

			#endif
		}

		public void ShowOfferWall() {

			#if !UNITY_WP8 //fails build on Windows

			FetchOfferWall ();
			if (HZOfferWallAd.IsAvailable ()) {
				HZOfferWallShowOptions offerWallOptions = new HZOfferWallShowOptions();
				offerWallOptions.ShouldCloseAfterFirstClick = true;
				HZOfferWallAd.ShowWithOptions(offerWallOptions);
				AnalyticsWrapper.logEvent("offerwallOpened");
				Debug.Log ("[OfferWall.cs] offerwall opened!");
			} else {
				InfoToast.showToast (Translator.getInstance ().getTranslation (Strings.NO_REWARDED_ADS));
				Debug.Log ("[OfferWall.cs] Need to fetch first!");
			}
			
			#endif
		}


		public void CheckForVirtualCurrencyReward() {
			Debug.Log ("[OfferWall.cs] offerwall checking reward!");

			#if !UNITY_WP8 //fails build on Windows

			HZOfferWallAd.RequestDeltaOfCurrency("mystery");

			#endif
		}
		
	
}
