/*
 * Drives a promotional overlay from campaign data passed to HandleJSON. It records reward-campaign
 * details and picks a landscape or portrait image, loading it from a cache file under persistent
 * data or downloading it. It then sizes the canvas to the image and plays the panel animation once
 * a delay measured from Start has passed. Every failure path (empty data, no image URLs, HTTP
 * errors or timeouts, tiny textures) ends in ResumeGame, which only clears isVisible. Start must
 * run before an image arrives, since it fetches the Animation and CanvasScaler and records the
 * timer start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Ucss;
using System.IO;

public class CrossPromotionModuleController : MonoBehaviour {

	string GAME_URL;
	string ANDROID_API_URL = "http://promo.example/crosspromotion/android.json";
	string IOS_API_URL = "http://promo.example/crosspromotion/ios.json";
	string WP_API_URL = "http://promo.example/crosspromotion/wp.json";
	string PromotedAppName = string.Empty;

	Animation adAnimation;
	CanvasScaler scaler;

	public float TIMEOUT = 5.0f;
	float TimerStart;

	public bool forceLandscape = false;
	public bool forcePortrait = false;

	string DownloadCampaignPackageID = string.Empty;
	int DownloadCampaignRewardCount = 0;

	Sprite promotedLogo = null;

	private static CrossPromotionModuleController instance = null;

	/// <summary>
	/// Returns the cached instance, otherwise searches the scene; may still return null if no
	/// controller exists.
	/// </summary>
	public static CrossPromotionModuleController getInstance() {
		if (instance == null) {
			instance = GameObject.FindObjectOfType<CrossPromotionModuleController>();
		}

		return instance;
	}

	public bool isVisible = true;

	void Start()
	{
		// With SHOW_ADS stored as 0, the instance is registered before the object and component
		// are disabled, and no timer or components are set up.
		if (PlayerPrefs.GetInt ("SHOW_ADS", 1) == 0) {
			instance = GameObject.FindObjectOfType<CrossPromotionModuleController>();
			isVisible = false;
			this.gameObject.SetActive (false);
			this.enabled = false;
			return;
		}

		// Blocked mode hides the panel the same way but leaves instance to the lazy lookup in
		// getInstance.
		if (AppSettings.tabsBlockedMode) {
			isVisible = false;
			this.gameObject.SetActive (false);
			this.enabled = false;
			return;
		}

		string URL = ANDROID_API_URL;

		adAnimation = GetComponent<Animation> ();
		scaler = GetComponent<CanvasScaler> ();

		// Reference point for the remaining display delay computed in HandleTexture.
		TimerStart = Time.time;
	}

	/// <summary>
	/// An empty "crosspromotion" dictionary ends the promotion at once; otherwise the
	/// reward-campaign part and the start-image part are decided independently.
	/// </summary>
	public void HandleJSON(Dictionary<string, object> json) {
		Dictionary<string, object> data = (Dictionary<string, object>) json["crosspromotion"];

		if (data.Count < 1) {
			ResumeGame ();
			return;
		}

		PromotedAppName = (string)data ["name"];

		// Reward data is recorded only for another app, preferring package_id over url_scheme; the
		// logo is fetched and only stored for getPromotedLogo.
		if (JsonHelper.fetchInt(data, "download_campaign") == 1 && PromotedAppName != Application.productName) {
			if (data.ContainsKey ("package_id")) {
				DownloadCampaignPackageID = (string)data ["package_id"];
			} else if (data.ContainsKey ("url_scheme")) {
				DownloadCampaignPackageID = (string)data ["url_scheme"];
			}
			DownloadCampaignRewardCount = JsonHelper.fetchInt (data, "reward_count");

			if (data.ContainsKey ("logo_url")) {
				UCSS.HTTP.GetTexture ((string)data ["logo_url"], new EventHandlerHTTPTexture (HandleLogoTexture), new EventHandlerServiceError (OnHTTPError), new EventHandlerServiceTimeOut (OnHTTPTimeOut), 10);
			}
		}

		// Shown only for another app that is not installed and whose PlayerPrefs flag is unset;
		// the key replaces dots with underscores, so "a.b" gives "DownloadCampaignCasesAdded" +
		// "a_b". CheckIfInstalled relies on DownloadCampaignPackageID set just above.
		if (JsonHelper.fetchInt(data, "image_on_start") == 1 && (string)data ["name"] != Application.productName && !CheckIfInstalled() && PlayerPrefs.GetInt ("DownloadCampaignCasesAdded" + getPromotedPackageID ().Replace (".", "_"), 0) == 0) {
			GAME_URL = (string)data ["game_url"];

			string promoImagePath = GetPromoImagePath ();
			if (promoImagePath == null) {
				ResumeGame ();
				return;
			}

			// The cache file is named by app name only, so while it exists no download happens.
			if (!File.Exists (promoImagePath)) {
				bool hasHorizontal = data.ContainsKey ("horizontal_img_url");
				bool hasVertical = data.ContainsKey ("vertical_img_url");
				
				if (!hasHorizontal && !hasVertical) {
					ResumeGame ();
					return;
				}
				
				// Both landscape orientations count as landscape, and forcePortrait is applied last, so it
				// wins when both flags are set; the other orientation's image is the fallback.
				bool landscapeOrientation = Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeRight;
				if (forceLandscape) {
					landscapeOrientation = true;
				}
				if (forcePortrait) {
					landscapeOrientation = false;
				}
				
				if (landscapeOrientation) {
					if (hasHorizontal) {
						UCSS.HTTP.GetTexture ((string)data ["horizontal_img_url"], new EventHandlerHTTPTexture (HandleTexture), new EventHandlerServiceError (OnHTTPError), new EventHandlerServiceTimeOut (OnHTTPTimeOut), 10);
					} else {
						UCSS.HTTP.GetTexture ((string)data ["vertical_img_url"], new EventHandlerHTTPTexture (HandleTexture), new EventHandlerServiceError (OnHTTPError), new EventHandlerServiceTimeOut (OnHTTPTimeOut), 10);
					}
				} else {
					if (hasVertical) {
						UCSS.HTTP.GetTexture ((string)data ["vertical_img_url"], new EventHandlerHTTPTexture (HandleTexture), new EventHandlerServiceError (OnHTTPError), new EventHandlerServiceTimeOut (OnHTTPTimeOut), 10);
					} else {
						UCSS.HTTP.GetTexture ((string)data ["horizontal_img_url"], new EventHandlerHTTPTexture (HandleTexture), new EventHandlerServiceError (OnHTTPError), new EventHandlerServiceTimeOut (OnHTTPTimeOut), 10);
					}
				}
			} else {
				Debug.Log ("Loading cross promotion texture from cache.");
				byte[] fileData;
				fileData = File.ReadAllBytes (promoImagePath);
				// LoadImage resizes the 1x1 placeholder to the decoded image, and the empty
				// transaction id marks this cached path.
				Texture2D tex = new Texture2D (1, 1);
				tex.LoadImage (fileData);
				HandleTexture (tex, string.Empty);
			}
		
		} else {
			ResumeGame ();
		}
	}

	void HandleTexture(Texture texture, string transactionId) {
		// Images under 20 pixels wide count as failed loads.
		if (texture == null || texture.width < 20) {
			ResumeGame ();
			return;
		}

		Debug.Log ("[HandleTexture] texture.width = " + texture.width + ", texture.height = " + texture.height);

		// A 200-pixel margin is added: a 1000x500 image gives a 1200x700 reference matched on
		// width, while a portrait image matches on height.
		if (texture.width > texture.height) {
			scaler.referenceResolution = new Vector2 (texture.width + 200, texture.height + 200);
			scaler.matchWidthOrHeight = 0.0f;
		} else {
			scaler.referenceResolution = new Vector2 (texture.width + 200, texture.height + 200);
			scaler.matchWidthOrHeight = 1.0f;
		}

		GetComponentInChildren<Image> ().sprite =  Sprite.Create ((Texture2D)texture, new Rect (0, 0, texture.width, texture.height), new Vector2 (0.5f, 0.5f));

		// The second child receives the texture's native size.
		transform.GetChild (1).GetComponent<RectTransform>().sizeDelta = new Vector2(texture.width, texture.height);

		string promoImagePath = GetPromoImagePath ();
		if (promoImagePath != null) {
			// The cache file is written on every show, including when the image was just read from
			// it.
			byte[] bytes = ((Texture2D)texture).EncodeToPNG();
			File.WriteAllBytes(promoImagePath, bytes);
		}

		// Waits out what remains of TIMEOUT since Start: with TIMEOUT 5 and the texture ready 3.2
		// s in, the panel plays after 1.8 s; past 5 s it plays at once.
		float toWait = TIMEOUT - (Time.time - TimerStart);
		if (toWait < 0.0f)
			toWait = 0.0f;

		StartCoroutine (Timeout (toWait));
	}

	void HandleLogoTexture(Texture texture, string transactionId) {
		if (texture != null && texture.width > 0) {
			Debug.Log ("[HandleLogoTexture] texture.width = " + texture.width + ", texture.height = " + texture.height);
			promotedLogo = Sprite.Create ((Texture2D)texture, new Rect (0, 0, texture.width, texture.height), new Vector2 (0.5f, 0.5f));
		}
	}

	public void ResumeGame() {
		isVisible = false;
	}

	public void AcceptButton () {
		Application.OpenURL (GAME_URL);
	}

	public void DeclineButton () {
		adAnimation.clip = adAnimation.GetClip ("AdvertOut");
		adAnimation.Play ();
		ResumeGame ();
	}

	public void OnHTTPError(string error, string transactionId) {
		Debug.Log ("[HTTPError] error = " + error + " (transaction [" + transactionId + "])");

		ResumeGame ();
	}
	
	public void OnHTTPTimeOut(string transactionId) {
		Debug.LogError ("[HTTPTimeOut] transactionId = " + transactionId);
		
		// The timed-out transaction is removed from the HTTP service before hiding.
		Ucss.UCSS.HTTP.RemoveTransaction(transactionId);
		
		ResumeGame ();
	}

	/// <summary>
	/// Plays whatever clip the Animation currently holds.
	/// </summary>
	IEnumerator Timeout(float time) {
		yield return new WaitForSeconds(time);

		adAnimation.Play ();
	}

	public string GetPromotedAppName() {
		return PromotedAppName;
	}

	private string GetPromoImagePath() {
		string baseDir = Path.GetFullPath (Application.persistentDataPath);
		string prefix = baseDir.EndsWith (Path.DirectorySeparatorChar.ToString ()) ? baseDir : baseDir + Path.DirectorySeparatorChar;
		// Combines the app name into a file name under persistent data and resolves it. A result
		// outside that directory, such as from a name containing "../", yields null, which callers
		// treat as no cache.
		string path = Path.GetFullPath (Path.Combine (baseDir, GetPromotedAppName () + "-CrossPromoImg.png"));
		if (!path.StartsWith (prefix, System.StringComparison.Ordinal)) {
			return null;
		}
		return path;
	}

	//Download Campaign functions

	public string getPromotedPackageID(){
		return DownloadCampaignPackageID;
	}

	public int GetDownloadCampaignReward(){
		return DownloadCampaignRewardCount;
	}

	public Sprite getPromotedLogo(){
		return promotedLogo;
	}

	public string GetPromotedGameUrl() {
		return GAME_URL;
	}

	/// <summary>
	/// True once HandleJSON has stored a package_id or url_scheme.
	/// </summary>
	public bool IsDownloadCampaignActive() {
		return DownloadCampaignPackageID != string.Empty;
	}

	public bool CheckIfInstalled(){
		Debug.Log ("[CrossPromotion] Checking if: " + getPromotedPackageID() + " is installed on device (reward count: " + DownloadCampaignRewardCount + ")");
		// Returns false without asking Android when no campaign id is set or the reward flag for
		// this package is already set.
		if (DownloadCampaignPackageID != string.Empty && PlayerPrefs.GetInt ("DownloadCampaignCasesAdded" + getPromotedPackageID ().Replace (".", "_"), 0) == 0) {
			return isPackageInstalled(DownloadCampaignPackageID);
		}
		return false;
	}

	public static bool isPackageInstalled(string package){
		// Asks the current activity's PackageManager for a launch intent; a null intent or a
		// caught exception both mean not installed.
		AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject pm = currentActivity.Call<AndroidJavaObject>("getPackageManager");
		AndroidJavaObject intento = null;
		try{
		intento = pm.Call<AndroidJavaObject>("getLaunchIntentForPackage", package);
		}catch(System.Exception excepcion){
			Debug.Log("exception"+excepcion.Message);
		}
		if (intento ==null) {
			return false;
		}
		return true;
	}

}
