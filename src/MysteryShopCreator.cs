/*
 * Prepares the mystery-case shop panel: it hides the IAP and offer entries, keeps the
 * cross-promotion download offer only while a campaign is active and its reward hasn't been
 * granted, and resizes the scroll content to its visible rows. Tapping the offer opens the
 * promoted game's page; the next focus loss starts a two-second wait and an install check. A
 * confirmed install saves a per-package PlayerPrefs flag, hides the offer and credits the campaign
 * reward through MysteryOpeningPrepare.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MysteryShopCreator : MonoBehaviour
{
	private CrossPromotionModuleController CrossPromo;

	public GameObject WatchAd;
	public GameObject IAP1;
	public GameObject IAP2;
	public GameObject IAP3;
	public GameObject DownloadCampaign;
	public GameObject Offer;
	public GameObject saleIcon1, saleIcon2, saleIcon3;
	public GameObject ScrollRectContent;

	private Translator translator;
	private bool DownloadClicked;

	public void Init ()
	{		
		translator = Translator.getInstance ();
		CrossPromo = FindObjectOfType<CrossPromotionModuleController> ();

		IAP1.SetActive (false);
		IAP2.SetActive (false);
		IAP3.SetActive (false);
		Offer.SetActive (false);
		transform.GetChild (1).gameObject.SetActive (false);

		// The key is the promoted package ID with dots turned into underscores; a non-zero value
		// means the reward was already granted, and a missing CrossPromo short-circuits before the
		// ID is read.
		if (CrossPromo == null || !CrossPromo.IsDownloadCampaignActive () || PlayerPrefs.GetInt ("DownloadCampaignCasesAdded" + CrossPromo.getPromotedPackageID ().Replace (".", "_"), 0) != 0) {
			DownloadCampaign.SetActive (false);
		}

		if (DownloadCampaign.activeSelf) {
			// %1 and %2 receive the app name and reward count, and " [" is moved onto a new line.
			DownloadCampaign.transform.GetChild (0).GetComponent<Text> ().text = translator.getTranslation (Strings.INSTALL_LABEL).Replace ("%1", CrossPromo.GetPromotedAppName ()).Replace ("%2", CrossPromo.GetDownloadCampaignReward ().ToString ()).Replace (" [", "\n[");
			if (CrossPromo.getPromotedLogo () != null) {
				DownloadCampaign.transform.GetChild (0).GetChild (0).GetComponent<Image> ().sprite = CrossPromo.getPromotedLogo ();
			}
		}

		//adjust scrollrect height
		Vector2 size = ScrollRectContent.GetComponent<RectTransform> ().sizeDelta;
		// Height becomes the sum of active children's heights, but never less than the content's
		// grandparent, so short lists still fill that area.
		size.y = 0;
		for (int i = 0; i < ScrollRectContent.transform.childCount; i++) {
			if (ScrollRectContent.transform.GetChild (i).gameObject.activeSelf) {
				size.y = size.y + ScrollRectContent.transform.GetChild (i).GetComponent<RectTransform> ().sizeDelta.y;
			}
		}
		if (size.y < ScrollRectContent.transform.parent.parent.GetComponent<RectTransform> ().sizeDelta.y) {
			size.y = ScrollRectContent.transform.parent.parent.GetComponent<RectTransform> ().sizeDelta.y;
		}
		ScrollRectContent.GetComponent<RectTransform> ().sizeDelta = size;

		int active = 0;
		// Counts active offers under a fixed child path; five or six lower the bottom edge by
		// fixed offsets, any other count resets it to 0.
		Transform parent = transform.GetChild (1).GetChild (1).GetChild (0).GetChild (0);
		for (int i = 0; i < parent.childCount; i++) {
			if (parent.GetChild (i).gameObject.activeSelf) {
				active++;
			}
		}
		print ("Active offers: " + active);
		RectTransform rect = parent.GetComponent<RectTransform> ();
		if (active == 5) {
			rect.offsetMin = new Vector2 (rect.offsetMin.x, -166);
		} else if (active == 6) {
			rect.offsetMin = new Vector2 (rect.offsetMin.x, -286);
		} else {
			rect.offsetMin = new Vector2 (rect.offsetMin.x, 0);
		}

		//sale icon
		saleIcon1.SetActive (AppSettings.sale);
		saleIcon2.SetActive (AppSettings.sale);
		saleIcon3.SetActive (AppSettings.sale);
	}

	public void DownloadButtonClicked ()
	{
		DownloadClicked = true;
		AnalyticsWrapper.logEvent ("PROMOCLICKED_" + CrossPromo.getPromotedPackageID ().Replace (".", "_"));
		Application.OpenURL (CrossPromo.GetPromotedGameUrl ());
	}

	void OnApplicationFocus (bool focusStatus)
	{
		// Only the first focus loss after a download tap starts a check; clearing the flag makes
		// later focus changes do nothing.
		if (!focusStatus && DownloadClicked) {
			DownloadClicked = false;
			InfoToast.showToast (translator.getTranslation (Strings.VERIFYING), 2f);
			StartCoroutine (WaitAndCheckIfInstalled (2f));
		}
	}

	private IEnumerator WaitAndCheckIfInstalled (float waitTime)
	{
		yield return new WaitForSeconds (waitTime);
		// On success the offer is hidden and rewarded once thanks to the saved flag; otherwise a
		// toast names the app that wasn't found.
		if (CrossPromo.CheckIfInstalled ()) {
			string download = "DownloadCampaignCasesAdded" + CrossPromo.getPromotedPackageID ().Replace (".", "_");
			print ("saving " + download);
			PlayerPrefs.SetInt (download, 1);
			DownloadCampaign.SetActive (false);
			FindObjectOfType<MysteryOpeningPrepare> ().casesReedemFromDownloadCampaign (CrossPromo.GetDownloadCampaignReward ());
			PlayerPrefs.Save ();
			AnalyticsWrapper.logEvent ("PROMOINSTALLED_" + CrossPromo.getPromotedPackageID ().Replace (".", "_"));
		} else {
			InfoToast.showToast (translator.getTranslation (Strings.NOT_INSTALLED).Replace ("%", CrossPromo.GetPromotedAppName ()), 2f);
		}
	}
}
