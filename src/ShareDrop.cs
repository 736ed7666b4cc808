/*
 * Shares a screenshot of a dropped skin with a caption. share captures the screen to a file in the
 * persistent data path, then WaitAndShare waits briefly before passing the text and path to
 * NativeShare and saving the opening result.
 */
using UnityEngine;
using System.Collections;

public class ShareDrop : MonoBehaviour {

    private static ShareDrop instance;

	private string itemName = string.Empty;

	private bool sharing;
	private Texture2D screenImage;

    public static ShareDrop getInstance()
    {
		return GameObject.Find ("GameManager").GetComponent<ShareDrop> ();
    }

    public void share(Skin skin)
    {
		// The sharing flag ignores repeat calls until WaitAndShare has finished.
		if (sharing) {
			return;
		}
		sharing = true;
		string name = skin.getWeapon() + " | " + skin.getSkinName();
		
		if (skin.isStatTrak())
		{
			name = "StatTrak " + name;
		}
		itemName = name;
		string path = "CaseOpenerScreenshot.png";
		string subj = "";
		string scrPath = Application.persistentDataPath + "/" + path;
		// CaptureScreenshot writes the file at the end of the frame, not immediately, so the share
		// waits a quarter second before reading it.
		Application.CaptureScreenshot(path);
		StartCoroutine(WaitAndShare(0.25f, "I just got " + itemName + " from CaseOpener #caseopener #csgo http://share.example/app", scrPath, subj));
	}

	IEnumerator WaitAndShare(float time, string text, string path, string subject) {
		yield return new WaitForSeconds (time);
		GameObject.Find ("ScreenshotShareManager").GetComponent<NativeShare> ().Share (text, path, subject);
		GameObject.Find ("OpeningResult").GetComponent<ResultsManager>().save ();
		sharing = false;
		yield break;

	}
}
