using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using PoqXert.FlipMotion;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using UnityEngine.SocialPlatforms.Impl;
using UnityEngine.UI;

using PoqXert.MessageBox;

public class SocialWrapper : MonoBehaviour
{
	private List<string> cachedAchievements = new List<string>();
	private readonly string loginTag = "loggedIn";

	private bool authenticating = false;

	public Translator translator;

	// Use this for initialization
	void Start()
	{
		translator = Translator.getInstance();

	}

	public static SocialWrapper getInstance()
	{
		return GameObject.Find("GameManager").GetComponent<SocialWrapper>();
	}

	public string getNick()
	{
		string name = "Player";
		if(PlayerPrefs.HasKey(AppSettings.PLAYERNAME_TAG))
			name = PlayerPrefs.GetString(AppSettings.PLAYERNAME_TAG);
		else if(Social.localUser.authenticated)
			name = Social.localUser.userName;
		return name;
	}

	public Sprite defaultAvatar;
	public Sprite avatar;

	public float spendProbability;
	public float sessionPercentile;

	public void downloadAvatar()
	{
		if(Social.localUser.authenticated)
		{
			string avatarURL = GooglePlayGames.PlayGamesPlatform.Instance.GetUserImageUrl(); 
			print("avatarURL:" + avatarURL); 

			avatarURL = avatarURL.Replace("/s96-ns/", "/s150-ns/");
			WebQuery.getInstance().downloadSprite(avatarURL, setAvatar);
		}
		else
		{
			print("Error: user not logged in after login callback");
		}
	}

	public void setAvatar(Sprite sprite)
	{
		avatar = sprite;
	}

	public Sprite getAvatar()
	{
		return avatar != null ? avatar : defaultAvatar;
	}

	// - PUBLIC METHODS FOR OTHER OBJECTS --------------------------
	public void unlockAchievement(string achId)
	{
		if(Social.localUser.authenticated && !cachedAchievements.Contains(achId))
		{
			cachedAchievements.Add(achId);
			Social.ReportProgress(achId, 100.0, success =>
			{
				if(!success) cachedAchievements.Remove(achId);
			});
		}
	}

	public void increaseAchievement(string achId)
	{
		if(Social.localUser.authenticated)
		{
			GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement(achId, 1, success =>
			{
			});
		}
	}

	public void postToLeaderboard(string boardId, int score)
	{
		print("Updating score to " + score);
		if(Social.localUser.authenticated)
		{
			Social.ReportScore(score, boardId, success =>
			{
			});
		}
	}


	public void autoSignIn()
	{
		if(Social.localUser.authenticated || authenticating)
		{
			Debug.LogWarning("Ignoring repeated call to SignIn().");
			return;
		}
		if(PlayerPrefs.HasKey(loginTag))
			Authenticate();
		else
			InfoToast.showToast(Translator.getInstance().getTranslation(Strings.LOGIN_INVITATION), 4f);
	}

	public void SignOut()
	{
		if(Social.localUser.authenticated)
		{
			setAvatar(defaultAvatar);
			MobileNativeMessage msg = new MobileNativeMessage(string.Empty,
						translator.getTranslation(Strings.LOGGED_OUT_SUCCESS));
			PlayerPrefs.DeleteKey(loginTag);
			((GooglePlayGames.PlayGamesPlatform)Social.Active).SignOut();
		}
		else
		{
			MobileNativeMessage msg = new MobileNativeMessage(translator.getTranslation(Strings.ERROR),
						translator.getTranslation(Strings.NOT_LOGGED_IN));
		}
	}

	public void ShowLeaderboardUI()
	{
		if(Social.localUser.authenticated)
		{
			Debug.Log("Showing UI");
			Social.ShowLeaderboardUI();
		}
		else
		{
			Debug.Log("Not authenticated!");
			InfoToast.showToast(Translator.getInstance().getTranslation(Strings.LOGIN_INVITATION), 3f);
		}
	}

	public void ShowAchievementsUI()
	{
		if(Social.localUser.authenticated)
		{
			Debug.Log("Showing UI");
			Social.ShowAchievementsUI();
		}
		else
		{
			Debug.Log("Not authenticated!");
			InfoToast.showToast(Translator.getInstance().getTranslation(Strings.LOGIN_INVITATION), 3f);
		}
	}

	public void click(int id, DialogResult btn)
	{
		MsgBox.Close();
	}

	public void Authenticate()
	{
		if(!CrossPromotionModuleController.isPackageInstalled("com.google.android.play.games"))
		{
			InfoToast.showToast("Google Play Games is not installed", 4f);
		}
		Debug.Log("authenticating...");
		if(Social.localUser.authenticated || authenticating)
		{
			Debug.LogWarning("Ignoring repeated call to Authenticate().");
			return;
		}

		GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = false;

		var config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder()
				.RequestServerAuthCode(false)//Replace with true if you need across-device persistence via server
				.Build();

		GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
		// Activate the Google Play Games platform
		GooglePlayGames.PlayGamesPlatform.Activate();

		// Authenticate
		authenticating = true;
		Social.localUser.Authenticate(success =>
	  {
		  authenticating = false;
		  if(success)
		  {
			  Debug.Log("Login successful!");
			  PlayerPrefs.SetInt(loginTag, 1);
			  downloadAvatar();
			  PlayerPrefs.Save();
			  Fabric.Crashlytics.Crashlytics.SetUserIdentifier(Social.localUser.id);
			  AnalyticsWrapper.logLogin();
			  #if !UNITY_EDITOR
			  CloudSync.getInstance().SocialMediumVerificationCallback(GooglePlayGames.PlayGamesPlatform.Instance.GetUserId(), GooglePlayGames.PlayGamesPlatform.Instance.GetServerAuthCode(), string.Empty, string.Empty, string.Empty);
			  #endif
		  }
		  else
		  {
			  Debug.LogWarning("Failed to sign in with Google Play Games/GameCenter.");
			  showErrorInfo();
			  GameObject.Find("ProfileButton").GetComponent<Button>().interactable = true;
		  }
	  });
	}

	public IEnumerator ReAuth()
	{
		if(Social.localUser.authenticated)
		{
			setAvatar(defaultAvatar);
			PlayerPrefs.DeleteKey(loginTag);
			((GooglePlayGames.PlayGamesPlatform)Social.Active).SignOut();
		}
		yield return new WaitWhile(() => ((GooglePlayGames.PlayGamesPlatform)Social.Active).IsAuthenticated());
		yield return new WaitWhile(() => Social.localUser.authenticated);
		Authenticate();

	}

	public void showErrorInfo()
	{
		string info = Translator.getInstance().getTranslation(Strings.SIGN_IN_FAILED);
		if(Application.platform == RuntimePlatform.IPhonePlayer)
			info = info.Replace("%", "GameCenter");
		else if(Application.platform == RuntimePlatform.Android)
			info = info.Replace("%", "Google Play Games");
		else
			info = info.Replace("%", "social platform");
		InfoToast.showToast(info, 3.5f);
	}

	public void OpenGamecenter()
	{
		Application.OpenURL("gamecenter:");
	}

	public void SaveTexture(string PlayerPrefsKey, Sprite sprite)
	{
		Texture2D tex = sprite.texture;
		// Encode texture into PNG
		byte[] bytes = tex.EncodeToPNG();
		// Save as Base64 encoded string
		string s = Convert.ToBase64String(bytes);
		// Save texture informations
		PlayerPrefs.SetString(PlayerPrefsKey, s);
		PlayerPrefs.SetInt(PlayerPrefsKey + "_w", tex.width);
		PlayerPrefs.SetInt(PlayerPrefsKey + "_h", tex.height);
	}

	public Sprite RetriveTexture(string PlayerPrefsKey)
	{
		// Now get the texture informations
		string s = PlayerPrefs.GetString(PlayerPrefsKey);
		int w = PlayerPrefs.GetInt(PlayerPrefsKey + "_w");
		int h = PlayerPrefs.GetInt(PlayerPrefsKey + "_h");
		// Convert Base64 string to bytes
		byte[] bytes = Convert.FromBase64String(s);
		// Create new texture and load bytes into it
		Texture2D tex = new Texture2D(w, h);
		tex.LoadImage(bytes);
		// Return texture
		Sprite spr = Sprite.Create(tex,
								  new Rect(0.0f, 0.0f, tex.width, tex.height),
								  new Vector2(0.5f, 0.5f));
		return spr;
	}
}
