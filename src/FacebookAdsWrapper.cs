/*
 * Unity component on the GameManager object, reached through a static lookup, that loads ads on
 * Android start and reports whether one was shown.
 */
using UnityEngine;

//Script attached to GameManager Object

public class FacebookAdsWrapper : MonoBehaviour {

	private bool isLoaded;

	public static FacebookAdsWrapper getInstance()
	{
		// Searches the scene by name on every call, and throws if no GameManager object exists.
		return GameObject.Find ("GameManager").GetComponent<FacebookAdsWrapper>();
	}

	// Use this for initialization
	void Start () {
		if (Application.platform == RuntimePlatform.Android) {
			LoadInterstitial ();
		}
	}

	public void LoadInterstitial ()
	{
	}

	public bool ShowInterstitial()
	{
		// Always reports that no ad was shown.
		return false;
	}

}
