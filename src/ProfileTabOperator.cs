/*
 * Refreshes the profile tab whenever it is enabled: nick, avatar, rank icon, XP text and progress
 * slider, plus a platform-dependent edit or login button. On Windows and Tizen the button reads as
 * customize-profile; elsewhere it shows login or logout according to
 * Social.localUser.authenticated. Click handlers first switch back to the menu tab, then either
 * authenticate or open a native dialog whose callback signs out or opens a help page.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProfileTabOperator : MonoBehaviour
{
	public Sprite androidEditIcon, windowsEditIcon;

	private SocialWrapper socialWrapper;
	private LevelSystem levelsystem;
	private Translator translator;

	void OnEnable ()
	{		
		socialWrapper = SocialWrapper.getInstance ();
		CustomProfile cp = CustomProfile.getInstance ();
		// This local shadows the field; both come from Translator.getInstance, and the field is
		// what the click handlers use later.
		Translator translator = Translator.getInstance ();
		levelsystem = LevelSystem.getInstance ();
		this.translator = Translator.getInstance ();

		setNick (cp.getNick ());
		setAvatar (cp.getAvatar ());
		if (!AppSettings.tradeUnlocked) {
			transform.GetChild (3).GetChild (1).gameObject.SetActive (false);
		}

		if (PlatformUtils.isWindows () || Application.platform == RuntimePlatform.TizenPlayer) {
			setButtonText (translator.getTranslation (Strings.CUSTOMIZE_PROFILE));
			setButtonIcon (windowsEditIcon);
		} else {
			if (Application.platform == RuntimePlatform.Android) {
				setButtonIcon (androidEditIcon);
			} else {
				setButtonIcon (windowsEditIcon);
			}

			if (Social.localUser.authenticated) {
				setButtonText (translator.getTranslation (Strings.LOGOUT));
				// When signed in, the separate EditProfileButton is also hidden if it can be
				// found.
				GameObject editProfileObj = GameObject.Find ("EditProfileButton");
				if (editProfileObj != null) {
					editProfileObj.SetActive (false);
				}
			} else {
				setButtonText (translator.getTranslation (Strings.LOGIN));
			}
		}

		//exp
		GameObject.Find ("ExpInfo").GetComponent<Text> ().text = levelsystem.getExp () + "/" + levelsystem.nextLevelTreshold () + " XP";
		float slider = 1;
		// At level 17 or above the bar stays full; otherwise it is progress between the reached
		// and next thresholds, e.g. exp 150 with thresholds 100 and 200 gives 0.5.
		if (levelsystem.getCurrentLevel () >= 17) {
			slider = 1;
		} else {
			slider = (float)(levelsystem.getExp () - levelsystem.getCurrentReachedTreshold ()) / (levelsystem.nextLevelTreshold () - levelsystem.getCurrentReachedTreshold ());
		}
		GameObject.Find ("XPSlider").GetComponent<Slider> ().value = slider;

		//rank icon
		int rank = levelsystem.getCurrentLevel ();

		// Rank sprites are numbered from 1, so level 0 loads "ranks/1".
		Sprite rankSprite = Resources.Load<Sprite> ("ranks/" + (rank + 1));
		setRankImage (rankSprite);
	}


	/// <summary>
	/// Signed-in users get a logout confirmation whose YES signs out; others start authentication.
	/// </summary>
	public void logClick ()
	{
		TabManager.getInstance ().openTab (TabManager.MENU);
		if (Social.localUser.authenticated) {
			MobileNativeDialog dialog = new MobileNativeDialog (translator.getTranslation (Strings.LOGOUT), translator.getTranslation (Strings.LOGOUT_CONFIRM), translator.getTranslation (Strings.YES), translator.getTranslation (Strings.NO));
			dialog.OnComplete += logoutDialogCallback;
		} else {
			socialWrapper.Authenticate ();
		}
	}

	private void logoutDialogCallback (MNDialogResult result)
	{
		switch (result) {
		case MNDialogResult.YES:
			socialWrapper.SignOut ();
			break;
		case MNDialogResult.NO:
			//cancel
			break;
		}
	}

	public void editClick ()
	{
		TabManager.getInstance ().openTab (TabManager.MENU);
		if (Social.localUser.authenticated) {
			// Signed-in users on other platforms get no dialog here.
			if (Application.platform == RuntimePlatform.Android) {
				MobileNativeDialog dialog = new MobileNativeDialog (translator.getTranslation (Strings.PROFILE), translator.getTranslation (Strings.PLAYGAMES_TIP), translator.getTranslation (Strings.LEARN_MORE), translator.getTranslation (Strings.CANCEL));
				dialog.OnComplete += EditProfileDialogCallback;
			}
		} else {
			socialWrapper.Authenticate ();
		}
	}

	/// <summary>
	/// YES corresponds to the LEARN_MORE button and opens a help page in the browser; NO does
	/// nothing.
	/// </summary>
	private static void EditProfileDialogCallback (MNDialogResult result)
	{
		switch (result) {
		case MNDialogResult.YES:
			Application.OpenURL ("https://support.google.com/googleplay/answer/2954594");
			break;
		case MNDialogResult.NO:
			//cancel
			break;
		}
	}

	public void showLevelName ()
	{
		InfoToast.showToast (levelsystem.getLevelName (), 3f);
	}


	/// <summary>
	/// Button text and icon setters skip a missing object, while the avatar, nick and rank setters
	/// require theirs to exist.
	/// </summary>
	private void setButtonText (string text)
	{
		GameObject editProfileTextObj = GameObject.Find ("EditProfileButtonText");
		if (editProfileTextObj != null) {
			editProfileTextObj.GetComponent<Text> ().text = text;
		}
	}

	private void setAvatar (Sprite avatar)
	{
		GameObject avatarObj = GameObject.Find ("Avatar");
		avatarObj.GetComponent<Image> ().sprite = avatar;
	}

	private void setNick (string nick)
	{
		GameObject nickObj = GameObject.Find ("Nick");
		nickObj.GetComponent<Text> ().text = nick;
	}

	private void setRankImage (Sprite img)
	{
		GameObject rankIconObj = GameObject.Find ("RankIcon");
		rankIconObj.GetComponent<Image> ().sprite = img;
	}

	private void setButtonIcon (Sprite img)
	{
		GameObject editIcon = GameObject.Find ("EditButtonIcon");
		if (editIcon != null) {
			editIcon.GetComponent<Image> ().sprite = img;
		}
	}
}
