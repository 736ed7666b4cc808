/*
 * Waits until Unity's splash screen is gone, plays SplashScreenAnimation once, then stops its own
 * Update; Disable deactivates the object.
 */
using UnityEngine;

public class LoadingFader : MonoBehaviour
{
	private CanvasGroup cg;

	void Start ()
	{
		cg = GetComponent<CanvasGroup> ();
	}

	void Update ()
	{
		if (!Application.isShowingSplashScreen) {
			GetComponent<Animation> ().Play ("SplashScreenAnimation");
			enabled = false;
		}
	}

	public void Disable ()
	{
		gameObject.SetActive (false);
	}
}
