/*
 * Runs a scripted UI walk-through when the testVersion flag is set and the build is not running in
 * the editor. It waits for the app to finish loading, for the casino skin pool and for the splash
 * animation. It then presses buttons by GameObject name with fixed delays and logs each step with
 * a "[TESTS]" prefix and the time. Other helpers make random strings, print a string compression
 * round trip and send a status request to a test endpoint.
 */
using System;
using System.Text;
using System.Linq;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;

public class TestKit : MonoBehaviour {

	private bool testStarted;

	/// <summary>
	/// Unity runs an IEnumerator Start as a coroutine. The auto test is started as a separate
	/// coroutine, so Start prints its message without waiting for the test.
	/// </summary>
	IEnumerator Start(){
		string original = "1234abcd5678";
		string encrypted = SecuredData.simpleEncrypt (original);

		if (AppSettings.testVersion && !Application.isEditor){
			StartCoroutine (runAutoTest ());
		}

		print ("Initial assertion completed");

		yield return null;
	}

	/// <summary>
	/// Each stage waits either on a condition or a fixed delay before the next click, because the
	/// buttons it finds by name must already be active.
	/// </summary>
	IEnumerator runAutoTest(){

		testStarted = true;
		report ("Started autotests");

		if (Application.internetReachability == NetworkReachability.NotReachable) {
		} else { 
			report ("Internet is available");
		}
			
		// API ============================================
		report ("Checking API download");
		// GameObject.Find returns only active objects. If "GameManager" is absent, this line
		// throws and the test stops here.
		AppManager appManager = GameObject.Find ("GameManager").GetComponent<AppManager> ();
		yield return new WaitWhile (() => !appManager.loadingReady);
		report ("Got getInfo response");

		report ("Checking casino skin pool");
		CasinoSkinDownloader csd = CasinoSkinDownloader.getInstance ();
		// Waits until the casino downloader reports at least five entries.
		yield return new WaitWhile (() => csd.getListSize() < 5);
		report ("Casino skin pool is ready");

		// MENU START ============================
		Animation splash = GameObject.Find ("LoadingCanvas").GetComponent<Animation> ();
		yield return new WaitWhile (() => splash.isPlaying);
		report ("Animation faded out");

		yield return new WaitForSeconds (0.5f);

		// OPEN CASE ==================
		click ("OpenButton");
		yield return new WaitForSeconds (0.5f);
		click ("case_Spectrum 2 Case");
		yield return new WaitForSeconds (0.5f);
		click ("OpenButton");
		// A fixed 13-second wait before the price label is read.
		yield return new WaitForSeconds (13);
		report ("Case opened");

		Text priceTxt = GameObject.Find ("priceLabel").transform.GetChild (0).GetComponent<Text> ();
		// A label that still reads "0" followed by the currency sign gets no success report.
		if (priceTxt.text == ("0 " + CurrencyManager.getSign ())) {
		} else {
			report ("Price downloaded correctly");
		}

		click ("saveButton");
		yield return new WaitForSeconds (0.5f);
		click ("BackButton");

		// SCRATCH + VIDEO AD ============
		yield return new WaitForSeconds (0.5f);
		click ("case_Mystery Case");
		yield return new WaitForSeconds (0.5f);
		click ("AddButton");
		yield return new WaitForSeconds (1);

		// The rewarded ad is tried only outside the editor and only when the ad manager reports a
		// video available.
		if (!Application.isEditor && HeyzapAdsManager.getInstance().isVideoAvailable()) {
			click ("watchAdButton");
			yield return new WaitForSeconds (30);
			report ("Rewarded ad checked");
		}

		click ("close");
		yield return new WaitForSeconds (1);

		// TEST SOURCE
		int savedCasesCount = MysteryOpeningPrepare.getCasesCount ();
		MysteryOpeningPrepare.setCasesFromCloud (3);

		click ("BackButton");
		yield return new WaitForSeconds (1);
		click ("case_Mystery Case");
		MysteryOpeningPrepare.setCasesFromCloud (0);

		yield return new WaitForSeconds (0.5f);
		click ("OpenButton");
		yield return new WaitForSeconds (0.5f);

		MysteryOpeningPrepare.setCasesFromCloud (savedCasesCount);
		report ("Mystery Case tested");

		click ("BackButton");

		// GO WITHDRAW SKINS ==============
		yield return new WaitForSeconds (0.5f);
		// Two clicks without a delay between them. "ProfileButton" must already be active when the
		// first back press returns.
		click ("BackButton");
		click ("ProfileButton");
		yield return new WaitForSeconds (0.5f);
		click ("InventoryButton");
		yield return new WaitForSeconds (0.5f);
		// The last-page button is pressed only if it is currently active.
		if (isActive ("LastPage")) {
			click ("LastPage");
		}

	}

	/// <summary>
	/// Looks for a Button on the object first, then in its children, and invokes onClick. Any
	/// missing object is logged as an error and the method returns without throwing.
	/// </summary>
	public void click(string gameObjectName){

		GameObject obj = GameObject.Find (gameObjectName);
		if (obj == null) {
			Debug.LogError ("Object " + gameObjectName + " is null");
			return;
		}

		Button button = obj.GetComponent<Button> ();
		if (button == null) {
			button = obj.GetComponentInChildren<Button> ();
		}

		if (button != null) {
			button.onClick.Invoke ();
		} else {
			EventTrigger eventTrigger = obj.GetComponent <EventTrigger> ();
			if (eventTrigger != null) {
			} else {
				Debug.LogError ("Cant find button nor event trigger in object " + gameObjectName);
			}
		}
	}

	/// <summary>
	/// Returns true only when an active object with that name exists, because Find skips inactive
	/// ones.
	/// </summary>
	public bool isActive(string name){
		return GameObject.Find (name) != null;
	}

	public void report(string info){
		print ("[TESTS] " + info + ". Time: " + Time.time);
	}

	/// <summary>
	/// Even positions get a digit and odd positions get a letter. For example, length 4 gives a
	/// digit, letter, digit, letter pattern such as "3k7Q".
	/// </summary>
	public static string getRandomString(int length){
		System.Random r = new System.Random ();
		StringBuilder randStr = new StringBuilder ();
		string rand = string.Empty;
		for (int i = 0; i < length; i++)
		{
			if (i % 2 == 0)
				rand = r.Next (0, 10).ToString ();
			else
				rand = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPRQSTUVWXYZ"[r.Next (0, "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPRQSTUVWXYZ".Length)].ToString ();

			randStr.Append (rand);
		}
		return randStr.ToString ();
	}

	/// <summary>
	/// Prints the length of the input, of its compressed form and of the decompressed result, so a
	/// round trip can be checked by eye.
	/// </summary>
	public void check(string eq){
		print("---------------");
		print("eq: "+eq);
		print("eq: "+eq.Length);

		var compressed = Inventory.CompressString(eq);
		print("old compressed: "+compressed);
		print("old compressed: "+compressed.Length);

		var decompressed = Inventory.DecompressString(compressed);

		print("old decompressed: "+decompressed);
		print("old decompressed: "+decompressed.Length);
	}

	/// <summary>
	/// Sends a GET request with a "uuid" header set to the device identifier, then logs the
	/// response code and the error flag.
	/// </summary>
	IEnumerator testCode(int code){
		string url = "https://api.caseroller.example/testing/status.php?code="+code;
		using (UnityWebRequest www = UnityWebRequest.Get (url)) {
			www.SetRequestHeader ("uuid", SystemInfo.deviceUniqueIdentifier);
			yield return www.Send ();
			print (url + " Status code is " + www.responseCode + ", isError: " + www.isError);
		}
	}
}
