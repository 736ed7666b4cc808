/*
 * Chooses between a dated custom banner campaign and the platform banner from AdHub. analyzeAds
 * scans the "ads" list for today's date and the device language, then downloads the image through
 * WebQuery. setImage or queryFailed then ends in setReady, which records whether the custom banner
 * won and sets queryReady. After that, OnEnable reshows the platform banner only when no custom
 * banner loaded, and OnDisable hides it. getInstance looks the component up on the GameObject
 * named "bannerAd".
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using I2.Loc;

public class BannerOperator : MonoBehaviour {

	private bool customBanner = false;
	private bool queryReady = false;

	private int customAdCampaignID;
	private string customAdURL = string.Empty;
	private AdHub adhub;

	public static BannerOperator getInstance() {
		GameObject bannerAd = GameObject.Find ("bannerAd");

		if (bannerAd != null) {
			return bannerAd.GetComponent<BannerOperator> ();
		} 
		return null;

	}

	void OnEnable () {

		if(adhub == null) {
			adhub = AdHub.getInstance();
		}

		if (!customBanner && queryReady) {
			adhub.showBanner (true);
		}
	}

	void Start () {

	}


	void OnDisable () {
		adhub.showBanner(false);
	}

	public void customAdClick () {

		print ("Custom ad clicked");
		AnalyticsWrapper.logEvent ("customAdClick", customAdCampaignID);
		Application.OpenURL (customAdURL);
	}

	public void analyzeAds(Dictionary<string, object> json) {

		if (!gameObject.activeSelf) {
			print("CUSTOM BANNER - GAMEOBJECT IS NOT ACTIVE");
		}

		List<object> ads = new List<object>();
		ads = (List<object>)json["ads"];

		// Dates compare as "dd/MM" strings, so a campaign dated "05/03" matches 5 March of any
		// year.
		string currentDate = System.DateTime.Now.ToString ("dd/MM");

		bool matchingCampaign = false;

		// The loop does not stop at a match: each later matching entry overwrites the campaign ID
		// and URL and starts its own download.
		for (int i = 0; i < ads.Count; i++) {

			Dictionary<string, object> ad = (Dictionary<string, object>)ads [i];
			string campaignID = (string)ad ["campaignID"];
			string campaignDate = (string)ad ["date"];
			string campaignTargetLanguage = (string)ad ["lang"];
			string imageURL = (string)ad ["img_url"];

			if (currentDate == campaignDate) {


				// Compares against the lowercased SystemLanguage name, such as "english", or the
				// literal "all".
				if (Application.systemLanguage.ToString().ToLower() == campaignTargetLanguage || campaignTargetLanguage == "all") {


					matchingCampaign = true;
					print ("Matching campaign found!");
					// A non-numeric campaignID ends the whole scan and falls back to the platform
					// banner.
					if (int.TryParse (campaignID, out customAdCampaignID)) {
						print ("Custom banner customAdCampaignID: " + customAdCampaignID);
					} else {
						Debug.LogWarning ("Could not convert string to int in adCampaignID");
						setReady (false);
						return;

					}
					customAdURL = (string)ad ["url"];
					print ("Preparing customAd image...");
					// When SHOW_ADS is 0 nothing calls setReady for a matched campaign, so
					// queryReady stays false.
					if (PlayerPrefs.GetInt ("SHOW_ADS", 1) == 1) {
						WebQuery.getInstance ().downloadSprite (imageURL, setImage, queryFailed, false);
					}
				}
			}
		}

		if (!matchingCampaign) {
			print ("[Custom ads] No matching campaign found!");
			setReady(false);
		}

	}

	public void setImage(Sprite image) {
		if (PlayerPrefs.GetInt ("SHOW_ADS", 1) == 1) {
			GetComponent<Image> ().sprite = image;
			GetComponent<Image> ().color = new Color (1f, 1f, 1f, 1f);
			if (adhub == null) {
				adhub = AdHub.getInstance();
			}
			// Hides the platform banner before marking the custom one ready so the two are not
			// shown together.
			adhub.showBanner (false);
			setReady (true);
		}
	}

	public void queryFailed(string text) {
		setReady (false);
	}

	/// <summary>
	/// With SHOW_ADS at 0 the call changes no state.
	/// </summary>
	public void setReady(bool custom) {
		if (PlayerPrefs.GetInt ("SHOW_ADS", 1) == 1) {
		
			if (custom) {
				print ("Custom ad successfully loaded.");
				customBanner = true;
				AnalyticsWrapper.logEvent ("customBannerShowed", customAdCampaignID);
			} else {
				// An inactive object skips this; setting queryReady lets OnEnable show the
				// platform banner later.
				if (gameObject.activeSelf) {
					if (adhub == null) {
						adhub = AdHub.getInstance();
					}
					adhub.showBanner (true); //timer problem, need to be called in OnEnable
				}
			}


			queryReady = true;
		}
	}

}
