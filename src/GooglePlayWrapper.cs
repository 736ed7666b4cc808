/*
 * Wraps Play Games sign-in for the game. autoSignIn calls Authenticate only when a PlayerPrefs key
 * from an earlier successful login exists. Authenticate activates the platform and, on success,
 * stores that key, fetches the avatar and opens the login menu. The authenticated property reads
 * the active social platform's user. Every achievement, leaderboard and UI call is skipped, or
 * answered with a toast, while it is false. SignOut deletes the key, so the next start waits for a
 * manual login.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Events;
using GooglePlayGames.BasicApi.Quests;
using GooglePlayGames.BasicApi.Multiplayer;
using PlayGamesPlatform = GooglePlayGames.PlayGamesPlatform;
using PoqXert.MessageBox;

public class GooglePlayWrapper : MonoBehaviour {

	/// <summary>
	/// Set while a sign-in request is waiting for its answer and cleared in its callback, so
	/// repeated calls to autoSignIn or Authenticate are ignored until then.
	/// </summary>
	private bool authenticating = false;
	private Translator translator;
	public Sprite defaultAvatar;
	private Sprite avatar;
	/// <summary>
	/// In-memory list of achievement ids already reported this run, so unlockAchievement sends each
	/// one at most once per session; it is never saved.
	/// </summary>
	List<string> cachedAchievements = new List<string>();
	/// <summary>
	/// Only the presence of this key is checked; its stored value is never read.
	/// </summary>
	readonly string loginTag = "loggedIn";

	void Start(){
		translator = Translator.getInstance();
	}

	public static GooglePlayWrapper getInstance() {
		return GameObject.Find ("GameManager").GetComponent<GooglePlayWrapper>();
	}

    public string getNick() {
        if (authenticated) {
            return Social.localUser.userName;
        }
        return "Player";
    }

	public void downloadAvatar() {
		if (authenticated) {
			string avatarURL = PlayGamesPlatform.Instance.GetUserImageUrl ();
            print("avatarURL:"+avatarURL);
			// Swaps that path segment in the image URL, leaving the string unchanged if the
			// segment is absent; setAvatar is passed as the callback that receives the sprite.
			avatarURL = avatarURL.Replace ("/s96-ns/", "/s150-ns/");
            WebQuery.getInstance().downloadSprite(avatarURL, setAvatar);
		}else{
            print("Error: user not logged in after login callback");
		}
	}

    public void setAvatar(Sprite sprite)
    {
        avatar = sprite;
    }

    /// <summary>
    /// Returns defaultAvatar until a download has delivered a sprite.
    /// </summary>
    public Sprite getAvatar() {
        if (avatar != null)
            return avatar;
        else
            return defaultAvatar;
    }
    		
	public void unlockAchievement(string achId){
		if (authenticated && !cachedAchievements.Contains(achId)) {
			Social.ReportProgress(achId, 100.0f, (bool success) => {

			});
			cachedAchievements.Add(achId);
		}
	}

	/// <summary>
	/// Adds one step per call with no cache, so every call is sent.
	/// </summary>
	public void increaseAchievement(string achId){
		if (authenticated) {
			PlayGamesPlatform.Instance.IncrementAchievement(achId, 1, (bool success) => {

			});
		}
	}
	public void postToLeaderboard(string boardId, int score){
		if (authenticated) {
			Social.ReportScore(score, boardId, (bool success) => {
				if(success) {
					Debug.Log("Successfully updated score!");
				} else {
					Debug.LogWarning("Cant update score!");
				}
			});
		}
	}
	public void autoSignIn () {
		if (authenticated || authenticating) { 
			Debug.LogWarning("Ignoring repeated call to SignIn().");
			return; 
		}
		//only login on startup if logged in in close session
		if(PlayerPrefs.HasKey(loginTag)){
			// A saved key means the last session ended signed in, so sign in without asking;
			// otherwise only invite the player with a toast.
			Authenticate();
		} else {
            InfoToast.showToast(Translator.getInstance().getTranslation(Strings.LOGIN_INVITATION), 4f);
        }
	}

	public void SignOut () {
		if (authenticated) {
			((PlayGamesPlatform) Social.Active).SignOut();
			MsgBox.Show(0, translator.getTranslation(Strings.LOGGED_OUT_SUCCESS), string.Empty, click, false, string.Empty, string.Empty, string.Empty);
			//clear login key
            PlayerPrefs.DeleteKey(loginTag);
		} else {
			MsgBox.Show(0, translator.getTranslation(Strings.NOT_LOGGED_IN), translator.getTranslation(Strings.ERROR), click, false, string.Empty, string.Empty, string.Empty);
		}
	}

	public void ShowLeaderboardUI () {
		if (authenticated) {
			Debug.Log("Showing UI");
			Social.ShowLeaderboardUI();
		} else {
			Debug.Log("Not authenticated!");
            InfoToast.showToast(Translator.getInstance().getTranslation(Strings.LOGIN_INVITATION), 3f);
		}
	}

	public void ShowAchievementsUI () {
		if (authenticated) {
			Debug.Log("Showing UI");
			Social.ShowAchievementsUI();
		} else {
			Debug.Log("Not authenticated!");
            InfoToast.showToast(Translator.getInstance().getTranslation(Strings.LOGIN_INVITATION), 3f);
		}
	}
		
	/// <summary>
	/// Shared callback for both sign-out boxes; any button just closes the box.
	/// </summary>
	public void click(int id, DialogResult btn)
	{
		MsgBox.Close();
	}
		
	public void fetchInfo(){
		(Social.localUser as PlayGamesLocalUser).GetStats((CommonStatusCodes rc, PlayerStats stats) => {
			// Only a status code of zero or below is taken as a result with usable stats.
			if (rc <= 0) {
				if(stats.HasDaysSinceLastPlayed()) {
					Debug.Log("It has been " + stats.DaysSinceLastPlayed + " days");
				}
			}
		});
	}

	public void Authenticate () {
        Debug.Log("authenticating...");
		if (authenticated || authenticating) { 
			Debug.LogWarning("Ignoring repeated call to Authenticate().");
			return; 
		}
		// The platform is configured and activated before Social.localUser is used, because
		// Activate makes it the active platform that authenticated and the cast in SignOut depend
		// on.
		PlayGamesPlatform.DebugLogEnabled = false;
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
		PlayGamesPlatform.InitializeInstance(config);
		PlayGamesPlatform.Activate();

		authenticating = true;
		Social.localUser.Authenticate ((bool success) => {
			authenticating = false;
			if (success) {
				Debug.Log("Login successful!");

				AnalyticsWrapper.logEvent("googlePlayLogin");
                
				//show welcome info
				InfoToast.showToast(Translator.getInstance().getTranslation(Strings.WELCOME).Replace("%", getNick()), 4f);
				//store login key
                PlayerPrefs.SetInt(loginTag, 1);
                // The key is set before the avatar request and flushed with Save, so the next
                // start signs in on its own even if the app closes soon after.
                downloadAvatar();
                PlayerPrefs.Save();
				MenuManager.loginMenu();
			} else {
				Debug.LogWarning("Failed to sign in with Google Play Games.");
                InfoToast.showToast(Translator.getInstance().getTranslation(Strings.SIGN_IN_FAILED), 3.5f);
			}
		});
	}

    /// <summary>
    /// Read from the active platform on every access; no flag is kept here.
    /// </summary>
    public bool authenticated {
		get {
            return Social.Active.localUser.authenticated;
		}
	}
}
