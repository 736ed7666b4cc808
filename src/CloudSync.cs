/*
 * Keeps the player's inventory and other saved data in step with a backend, keyed by a
 * social-platform player ID and an access token held in PlayerPrefs. Start launches two coroutines
 * that restart themselves: ChangeData waits for pending local data and posts it, and
 * SendDataIntervalHandler periodically asks Inventory to commit changes when no upload has
 * succeeded for a while. SocialMediumVerificationCallback runs after platform sign-in; for a new
 * player ID it wipes the previous account's local state, logs in for a token and starts GetData to
 * pull the cloud inventory. PlayerPrefs keys are the state these coroutines share, and
 * GetDataProcessing holds uploads back while a download runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class CloudSync : MonoBehaviour {
	/// <summary>
	/// Label for the synchronized or not-synchronized message; Start, the sign-in callback,
	/// ChangeData and GetData all overwrite it.
	/// </summary>
	public Text SyncStatus;	
	/// <summary>
	/// True while GetData runs; ChangeData waits on it, so an upload form is not built while a
	/// download is in progress.
	/// </summary>
	private bool GetDataProcessing;
	private bool onesignalAlreadySent = false; //so that it sends only once
	/// <summary>
	/// Network time of the last successful upload, seeded in Start so the interval handler measures
	/// from launch until the first upload succeeds.
	/// </summary>
	DateTime LatestSuccessfullSyncTime = DateTime.MinValue;

	/// <summary>
	/// Looks the component up by GameObject name on every call, so the scene needs an object named
	/// CloudSync carrying this component.
	/// </summary>
	public static CloudSync getInstance() {
		return GameObject.Find ("CloudSync").GetComponent<CloudSync> ();
	}

	void Start () {
		LatestSuccessfullSyncTime = NetworkTime.GetInstance().GetDateTime();
		// The synchronized message is shown only when all five keys exist: player ID, name, token,
		// a completed download and a recorded sync date.
		if(PlayerPrefs.HasKey(AppSettings.PLAYERID_TAG) && PlayerPrefs.HasKey(AppSettings.PLAYERNAME_TAG) && PlayerPrefs.HasKey(AppSettings.TOKEN_TAG) && PlayerPrefs.HasKey(AppSettings.GET_DATA_SUCCESS_TAG) && PlayerPrefs.HasKey(AppSettings.SYNC_DATE_TAG)) {
			// Placeholder {3} gets the platform service name, {2} the stored player name and {1}
			// the stored sync date.
			SyncStatus.text = Translator.getInstance ().getTranslation (Strings.EQ_SYNCHRONIZED).Replace ("{3}", Application.platform == RuntimePlatform.Android ? "Google Play" : "Game Center").Replace ("{2}", PlayerPrefs.GetString (AppSettings.PLAYERNAME_TAG)).Replace ("{1}", PlayerPrefs.GetString(AppSettings.SYNC_DATE_TAG));
		} else {
			SyncStatus.text = Translator.getInstance ().getTranslation (Strings.EQ_NOT_SYNCHRONIZED).Replace ("{1}", Application.platform == RuntimePlatform.Android ? "Google Play" : "Game Center");
		}
		// Both coroutines start themselves again at their ends, so they keep running for the
		// lifetime of this component.
		StartCoroutine(ChangeData());
		StartCoroutine(SendDataIntervalHandler());
	}

	/// <summary>
	/// Called once the social platform has verified the local user; signature, ts, pubkeyurl and
	/// salt are passed unchanged to the token login.
	/// </summary>
	public void SocialMediumVerificationCallback(string playerID, string signature, string ts, string pubkeyurl, string salt) {
		if(playerID == null || signature == null || playerID == string.Empty || signature == string.Empty) {
			Debug.LogError("[CloudSync] Wrong SocialMediumVerificationCallback parameters! - missing playerID or signature");
			InfoToast.showToast("Social platform verification error!", 3f);
			return;
		}
		// A stored ID that differs from playerID means a different or first account; with no key
		// stored, GetString returns an empty string, which never equals the non-empty playerID.
		if(PlayerPrefs.GetString(AppSettings.PLAYERID_TAG) != playerID) { //probably new login
			// When an earlier account is stored, its skins, coins, cases, experience and level are
			// reset locally and its token is logged out before switching.
			if(PlayerPrefs.HasKey(AppSettings.PLAYERID_TAG)) { //probably account change
				//clear old account data
				Inventory.getInstance().ClearSkins(true, PlayerPrefs.GetString(AppSettings.PLAYERID_TAG));
				RouletteManager.getInstance().setCoinsFromCloud(0);
				MysteryOpeningPrepare.ClearCasesFromCloud();
				LevelSystem.getInstance().setExpFromCloud(0);
				LevelSystem.getInstance().setCurrentLevelFromCloud();
				BackendAccessTokenUpdater.getInstance().Logout(PlayerPrefs.GetString(AppSettings.PLAYERID_TAG), PlayerPrefs.GetString(AppSettings.TOKEN_TAG));
			}
			//clear temp data and reload new
			PlayerPrefs.DeleteKey(AppSettings.CLOUD_EQ_STATE);
			// Dropping the cloud snapshot, pending uploads, token, download flag and sync date
			// keeps ChangeData blocked until the new account has a token and a completed GetData.
			PlayerPrefs.DeleteKey(AppSettings.EQDATA_TAG);
			PlayerPrefs.DeleteKey(AppSettings.DATA_TAG);
			PlayerPrefs.DeleteKey(AppSettings.TOKEN_TAG);
			PlayerPrefs.DeleteKey(AppSettings.GET_DATA_SUCCESS_TAG);
			PlayerPrefs.DeleteKey(AppSettings.SYNC_DATE_TAG);
			// The stored name comes from the Unity social API's local user, not from the callback
			// arguments.
			PlayerPrefs.SetString(AppSettings.PLAYERNAME_TAG, UnityEngine.Social.localUser.userName);
			PlayerPrefs.SetString(AppSettings.PLAYERID_TAG, playerID);
			SyncStatus.text = Translator.getInstance ().getTranslation (Strings.EQ_NOT_SYNCHRONIZED).Replace ("{1}", Application.platform == RuntimePlatform.Android ? "Google Play" : "Game Center");
			// GetData waits until TOKEN_TAG exists before requesting, so it can be started right
			// after Login.
			BackendAccessTokenUpdater.getInstance().Login(signature, ts, pubkeyurl, salt);
			StartCoroutine(GetData());
		} else {	// the same user
			// For the same user, only the missing pieces are redone: a login if no token is
			// stored, a download if none has completed.
			if(!PlayerPrefs.HasKey(AppSettings.TOKEN_TAG)) {
				BackendAccessTokenUpdater.getInstance().Login(signature, ts, pubkeyurl, salt);
			}
			if(!PlayerPrefs.HasKey(AppSettings.GET_DATA_SUCCESS_TAG)) {
				StartCoroutine(GetData());	
			}
		}
	}

	/// <summary>
	/// Upload loop: waits for pending data (EQDATA_TAG or DATA_TAG), a player, a token, a finished
	/// download and connectivity, then posts either an incremental change or a full send, and
	/// finally restarts itself.
	/// </summary>
	IEnumerator ChangeData() {
		if(Application.internetReachability == NetworkReachability.NotReachable) {
			// The toast shows only once on entry; the offline case itself is handled by the wait
			// below.
			InfoToast.showToast("Error with sending EQ to server, check Your internet connection!",1);
		}
		yield return new WaitUntil(() => ((PlayerPrefs.HasKey(AppSettings.EQDATA_TAG) || PlayerPrefs.HasKey(AppSettings.DATA_TAG)) && (PlayerPrefs.HasKey(AppSettings.PLAYERID_TAG) && PlayerPrefs.HasKey(AppSettings.TOKEN_TAG) && PlayerPrefs.HasKey(AppSettings.GET_DATA_SUCCESS_TAG)) && !(Application.internetReachability == NetworkReachability.NotReachable)));
		// After the condition holds, a quarter-second delay, then a wait for any running GetData
		// to finish.
		yield return new WaitForSeconds (0.25f);
		yield return new WaitWhile (() => GetDataProcessing);
		// Seconds since the Unix epoch in UTC, truncated to Int32; one day after the epoch gives
		// "86400".
		string unixTimestamp = ((Int32)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds).ToString();
		// An incremental change is possible only when both the last-uploaded cloud snapshot and
		// the new local inventory are non-empty.
		bool changeEQ = (PlayerPrefs.GetString(AppSettings.CLOUD_EQ_STATE, string.Empty).Length > 0 && PlayerPrefs.GetString(AppSettings.EQDATA_TAG, string.Empty).Length > 0);
		string toAdd = string.Empty;
		string toRemove = string.Empty;
		WWWForm form = new WWWForm();
		form.AddField("playerID", PlayerPrefs.GetString(AppSettings.PLAYERID_TAG));
		if(PlayerPrefs.HasKey(AppSettings.DATA_TAG)) {
			form.AddField("data", PlayerPrefs.GetString(AppSettings.DATA_TAG));
		}
		//prepare eq data
		if(changeEQ) {
			string cloudEQ = string.Empty;
			string localEQ = string.Empty;
			// Both values are stored compressed; if either fails to decompress, the snapshot is
			// deleted and the loop restarts, and the next pass then takes the full-send path.
			try {
				Debug.Log("[CloudSync] ChangeData() - decompressing CLOUD_EQ_STATE: " + PlayerPrefs.GetString(AppSettings.CLOUD_EQ_STATE));
				cloudEQ = Inventory.DecompressString(PlayerPrefs.GetString(AppSettings.CLOUD_EQ_STATE));
				Debug.Log("[CloudSync] ChangeData() - decompressing EQDATA_TAG: " + PlayerPrefs.GetString(AppSettings.EQDATA_TAG));
				localEQ = Inventory.DecompressString(PlayerPrefs.GetString(AppSettings.EQDATA_TAG));
			} catch (Exception ex) {
				Debug.Log("[CloudSync] ChangeData() - decompress exception: " + ex.StackTrace);
				PlayerPrefs.DeleteKey(AppSettings.CLOUD_EQ_STATE);
				StartCoroutine(ChangeData());
				yield break;
			}
			Debug.Log("[CloudSync] ChangeData() - cloudEQ: " + cloudEQ);
			Debug.Log("[CloudSync] ChangeData() - localEQ: " + localEQ);
			List<string> newCloudEQ = new List<string>();
			List<string> newLocalEQ = new List<string>();
			// Decompressed inventories are read as runs of 4-character skin codes, so "ab12cd34"
			// splits into "ab12" and "cd34".
			for(int i = 0; i < cloudEQ.Length; i += 4) {
				newCloudEQ.Add(cloudEQ.Substring(i, 4));
			}
			for(int i = 0; i < localEQ.Length; i += 4) {
				newLocalEQ.Add(localEQ.Substring(i, 4));
			}
			// These are multiset differences: each cloud code removes one matching entry from the
			// local copy, so duplicates count. Local [A,A,B] against cloud [A,C] gives added [A,B]
			// and removed [C].
			List<string> addedSkins = new List<string>(newLocalEQ);
			List<string> removedSkins = new List<string>(newCloudEQ);
			foreach(string skin in newCloudEQ) {
				addedSkins.Remove(skin);
			}
			foreach(string skin in addedSkins) {
				toAdd += skin;
			}
			foreach(string skin in newLocalEQ) {
				removedSkins.Remove(skin);
			}
			foreach(string skin in removedSkins) {
				toRemove += skin;
			}
			form.AddField("add", toAdd);
			form.AddField("remove", toRemove);
		}
		// Any removal abandons the incremental request: the form is rebuilt with only playerID and
		// data, and the full inventory is sent instead.
		if (toRemove.Length > 0) {
			// force sendEQ and reset data
			changeEQ = false;
			form = new WWWForm();
			form.AddField("playerID", PlayerPrefs.GetString(AppSettings.PLAYERID_TAG));
			if(PlayerPrefs.HasKey(AppSettings.DATA_TAG)) {
				form.AddField("data", PlayerPrefs.GetString(AppSettings.DATA_TAG));
			}
		}
		//prepare other data
		if(!changeEQ) {
			if(PlayerPrefs.HasKey(AppSettings.EQDATA_TAG)) {
				form.AddField("eqdata", PlayerPrefs.GetString(AppSettings.EQDATA_TAG));
			}
			form.AddField("timestamp", unixTimestamp);
			form.AddField("version", Application.version);
			form.AddField("platform", Application.platform == RuntimePlatform.IPhonePlayer ? "1" : "0");
			// The notification user ID is fetched once and cached in AppSettings, and it is
			// attached until one full send carrying it succeeds.
			if(string.IsNullOrEmpty(AppSettings.oneSignalUserId)) {
				AppSettings.oneSignalUserId = OneSignal.GetPermissionSubscriptionState().subscriptionStatus.userId;
			}
			if(!string.IsNullOrEmpty(AppSettings.oneSignalUserId) && !onesignalAlreadySent) {
				print("Sending additional onesignal info");
				form.AddField("onesignalid", AppSettings.oneSignalUserId);
			}
		}
		//perform post
		using(UnityWebRequest www = UnityWebRequest.Post(changeEQ ? AppSettings.CHANGE_EQ_URL : AppSettings.SEND_EQ_URL, form))
		{
			// The change URL is used only when changeEQ survived the removal check above.
			www.SetRequestHeader("Content-type", "application/x-www-form-urlencoded");
			www.SetRequestHeader("Token", PlayerPrefs.GetString(AppSettings.TOKEN_TAG));
			// Cookie1 is an MD5 of a reversed string. For a change it is built from the added and
			// removed codes plus a fixed suffix, and for a full send from the same timestamp that
			// goes in the form.
			if(changeEQ) {
				www.SetRequestHeader("Cookie1", SecuredData.toMD5(SecuredData.ReverseString(toAdd + toRemove + "SECRET_PLACEHOLDER")));
			} else {
				www.SetRequestHeader("Cookie1", SecuredData.toMD5(SecuredData.ReverseString(unixTimestamp)));
			www.SetRequestHeader("uuid", SystemInfo.deviceUniqueIdentifier);
			}
			// Developer mode logs the request with the token masked.
			if(AppSettings.developerMode) {
				if(!changeEQ) {
				Debug.Log("[CloudSync] sendEQ\nURL: " + www.url + 
				          "\nForm params\neqdata: " + PlayerPrefs.GetString(AppSettings.EQDATA_TAG) + "\ndata: " + PlayerPrefs.GetString(AppSettings.DATA_TAG) + "\ntimestamp: " + unixTimestamp + "\nplayerID: " + PlayerPrefs.GetString(AppSettings.PLAYERID_TAG) + "\nversion: " + Application.version + "\nplatform: " + (Application.platform == RuntimePlatform.IPhonePlayer ? "1" : "0") + "\nHeaders\nContent-type: " + www.GetRequestHeader("Content-type") + "\nToken " + "[hidden]" + "\nCookie1: " + www.GetRequestHeader("Cookie1") + "\nuuid: " + www.GetRequestHeader("uuid"));
				} else {
					Debug.Log("[CloudSync] changeEQ\nURL: " + www.url + 
					          "\nForm params\nplayerID: " + PlayerPrefs.GetString(AppSettings.PLAYERID_TAG) + "\ndata: " + PlayerPrefs.GetString(AppSettings.DATA_TAG) + "\nadd: " + toAdd + "\nremove: " + toRemove + "\nHeaders\nContent-type: " + www.GetRequestHeader("Content-type") + "\nToken " + "[hidden]" + "\nCookie1: " + www.GetRequestHeader("Cookie1"));
				}
			}
			yield return www.Send();
			// A 401 skips this branch and is handled below together with the other server answers.
			if(www.responseCode != 401 && (www.isError || www.responseCode != 200)) {
				Debug.LogError("[CloudSync]"+ (changeEQ ? "Changing" : "Sending") + " data error: " + www.error);
				// An invalid-token reply clears the token, so the restarted loop waits at its
				// first condition until ReAuth stores a new one.
				if(www.downloadHandler.text.Contains("invalid token")) {
					Debug.Log("[CloudSync] Invalid token. ReAuthenticating user.");
					PlayerPrefs.DeleteKey(AppSettings.TOKEN_TAG);
					StartCoroutine(SocialWrapper.getInstance().ReAuth());
					yield return new WaitForSeconds(AppSettings.RE_AUTH_INTERVAL_TIME);
				} else {
					// Other failures keep the pending data, which is sent again after
					// SEND_ERROR_INTERVAL_TIME seconds.
					InfoToast.showToast("Error with sending EQ to server, retrying in "+ AppSettings.SEND_ERROR_INTERVAL_TIME +" seconds...",1);
					//if error repeat in AppSettings.SEND_ERROR_INTERVAL_TIME seconds
					yield return new WaitForSeconds(AppSettings.SEND_ERROR_INTERVAL_TIME);
				}
			} else {
				Debug.Log("[CloudSync] " + (changeEQ ? "Changing" : "Sending") + " data response: "+ www.downloadHandler.text);
				if(www.responseCode == 200) { //everything looks fine
					// Marks the notification ID as delivered only after a successful full send
					// that included it.
					onesignalAlreadySent |= !changeEQ && !string.IsNullOrEmpty(AppSettings.oneSignalUserId);
					// The uploaded inventory becomes the snapshot the next incremental diff
					// compares against, and the pending data is cleared.
					PlayerPrefs.SetString(AppSettings.CLOUD_EQ_STATE, PlayerPrefs.GetString(AppSettings.EQDATA_TAG));
					PlayerPrefs.DeleteKey(AppSettings.EQDATA_TAG);
					PlayerPrefs.DeleteKey(AppSettings.DATA_TAG);
					LatestSuccessfullSyncTime = NetworkTime.GetInstance().GetDateTime(); 
					// Stored as day/month/year, hour:minute text, which Start puts in the label on
					// the next launch.
					PlayerPrefs.SetString (AppSettings.SYNC_DATE_TAG, LatestSuccessfullSyncTime.ToString("dd/MM/yyyy, HH:mm"));
					SyncStatus.text = Translator.getInstance().getTranslation(Strings.EQ_SYNCHRONIZED).Replace("{3}", Application.platform == RuntimePlatform.Android ? "GooglePlay" : "Gamecenter").Replace("{2}", PlayerPrefs.GetString (AppSettings.PLAYERNAME_TAG)).Replace("{1}", DateTime.Now.ToString("dd/MM/yyyy, HH:mm"));
				} else if(www.downloadHandler.text.Contains("invalid token")) {
					Debug.Log("[CloudSync] Invalid token. ReAuthenticating user.");
					PlayerPrefs.DeleteKey(AppSettings.TOKEN_TAG);
					StartCoroutine(SocialWrapper.getInstance().ReAuth());
					yield return new WaitForSeconds(AppSettings.RE_AUTH_INTERVAL_TIME);
				} else if(www.downloadHandler.text.Contains("old format")) {
					Debug.Log("[CloudSync] Old format. Using sendEQ.");
					PlayerPrefs.DeleteKey(AppSettings.CLOUD_EQ_STATE);
				} else {
					PlayerPrefs.DeleteKey(AppSettings.EQDATA_TAG);
					PlayerPrefs.DeleteKey(AppSettings.DATA_TAG);
				}
			}
		}
		// Restarting re-enters the wait; if a failure left pending data in place, the same data is
		// sent again.
		StartCoroutine(ChangeData());
	}

	/// <summary>
	/// Every SEND_INTERVAL_TIME seconds, if more than SEND_INTERVAL_EXECUTE_TIME seconds of network
	/// time have passed since the last successful upload (or since Start), Inventory is asked to
	/// commit its inventory and value changes.
	/// </summary>
	IEnumerator SendDataIntervalHandler()
	{
		yield return new WaitForSeconds(AppSettings.SEND_INTERVAL_TIME);
		double diffInSeconds = (NetworkTime.GetInstance().GetDateTime() - LatestSuccessfullSyncTime).TotalSeconds;
		if (diffInSeconds > AppSettings.SEND_INTERVAL_EXECUTE_TIME)
		{
			Inventory.getInstance().CommitImportantEQChange();
			Inventory.getInstance().CommitImportantValuesChange();
		}
		StartCoroutine(SendDataIntervalHandler());
	}

	/// <summary>
	/// Download path: waits for a player and a token, requests the cloud inventory, and on success
	/// sets GET_DATA_SUCCESS_TAG, which ChangeData needs before it uploads.
	/// </summary>
	IEnumerator GetData() {
		if(Application.internetReachability == NetworkReachability.NotReachable) {
			InfoToast.showToast("Error with loading EQ from server, check Your internet connection!",1);
		}
		// Set before the wait, so uploads stay paused for the whole time the token is awaited.
		GetDataProcessing = true;
		Debug.Log("[CloudSync] GetData() - waiting for playerID and Token...");
		yield return new WaitUntil(() => (PlayerPrefs.HasKey(AppSettings.PLAYERID_TAG) && PlayerPrefs.HasKey(AppSettings.TOKEN_TAG) && !(Application.internetReachability == NetworkReachability.NotReachable)));
		Debug.Log("[CloudSync] GetData() - playerID and Token collected...");
		string unixTimestamp = ((Int32)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds).ToString();
		string url = AppSettings.GET_EQ_URL + "?playerID=" + PlayerPrefs.GetString(AppSettings.PLAYERID_TAG) + "&version=" + Application.version + "&platform=" + (Application.platform == RuntimePlatform.IPhonePlayer ? "1" : "0");
		using(UnityWebRequest www = UnityWebRequest.Get(url))
		{
			www.SetRequestHeader("Token", PlayerPrefs.GetString(AppSettings.TOKEN_TAG));
			// Here Cookie1 carries the plain timestamp rather than a hash.
			www.SetRequestHeader("Cookie1", unixTimestamp);
			www.SetRequestHeader("uuid", SystemInfo.deviceUniqueIdentifier);
			Debug.Log("[CloudSync] getEQ\nURL: " + www.url + 
			          "\nHeaders\nToken " + "[hidden]" + "\nCookie1: " + www.GetRequestHeader("Cookie1"));
			yield return www.Send();
			if(www.responseCode != 401 && (www.isError || www.responseCode != 200)) {
				Debug.LogError("[CloudSync] Getting data error: " + www.error);
				if(www.downloadHandler != null) {
					Debug.Log("Answer is " + www.downloadHandler.text);
				}
				// On invalid token the success flag is cleared as well, keeping ChangeData
				// blocked; after the re-auth wait this coroutine ends without restarting itself.
				if(www.downloadHandler.text.Contains("invalid token")) {
					Debug.Log("[CloudSync] Invalid token. ReAuthenticating user.");
					PlayerPrefs.DeleteKey(AppSettings.TOKEN_TAG);
					PlayerPrefs.DeleteKey(AppSettings.GET_DATA_SUCCESS_TAG);
					StartCoroutine(SocialWrapper.getInstance().ReAuth());
					yield return new WaitForSeconds(AppSettings.RE_AUTH_INTERVAL_TIME);
				} else {
					// Other errors retry the whole download after GET_ERROR_INTERVAL_TIME seconds
					// in a fresh coroutine.
					InfoToast.showToast("Error with loading EQ from server, retrying in "+ AppSettings.GET_ERROR_INTERVAL_TIME +" seconds...",1);
					yield return new WaitForSeconds(AppSettings.GET_ERROR_INTERVAL_TIME);
					//retry again
					StartCoroutine(GetData());
					yield break;
				}
			} else {
				Debug.Log("[CloudSync] Getting data response: "+ www.downloadHandler.text);
				//load CrashFix in case of weird behavior that fired that event twice
				yield return new WaitForSeconds(1);
				if(PlayerPrefs.GetInt(AppSettings.GET_DATA_SUCCESS_TAG, 0) == 1) {
					//this is second callback
					GetDataProcessing = false;
					yield break;
				} else {
					PlayerPrefs.SetInt(AppSettings.GET_DATA_SUCCESS_TAG, 1);
				}
				// Only 200 or 401 responses reach this branch; a 401 whose body says "user not
				// found" or "no eq" is still passed to Inventory for parsing.
				if(www.responseCode == 200 || www.downloadHandler.text.Contains("user not found") || www.downloadHandler.text.Contains("no eq")) {
					StartCoroutine(Inventory.getInstance().ParseServerEQ(www.downloadHandler.text));
				}
				if(www.responseCode == 200) { //everything looks fine
					SyncStatus.text = Translator.getInstance().getTranslation(Strings.EQ_SYNCHRONIZED).Replace("{3}", Application.platform == RuntimePlatform.Android ? "GooglePlay" : "Gamecenter").Replace("{2}", PlayerPrefs.GetString (AppSettings.PLAYERNAME_TAG)).Replace("{1}", DateTime.Now.ToString("dd/MM/yyyy, HH:mm"));
				} else if(www.downloadHandler.text.Contains("invalid token")) { //not sure if this can happen anyway
					Debug.Log("[CloudSync] Invalid token. ReAuthenticating user.");
					PlayerPrefs.DeleteKey(AppSettings.TOKEN_TAG);
					PlayerPrefs.DeleteKey(AppSettings.GET_DATA_SUCCESS_TAG);
					StartCoroutine(SocialWrapper.getInstance().ReAuth());
					yield return new WaitForSeconds(AppSettings.RE_AUTH_INTERVAL_TIME);
				}
				// Reached for every 200 or 401 outcome, after any re-auth wait, which lets
				// ChangeData continue.
				GetDataProcessing = false;
			}
		}
	}
}
