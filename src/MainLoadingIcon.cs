/*
 * Shows the second child of ToastCanvas as a loading circle; show(time) hides it again after time
 * seconds through a coroutine, and hide does so immediately.
 */
using UnityEngine;
using System.Collections;

public class MainLoadingIcon : MonoBehaviour
{
	private GameObject circle;

	void Start ()
	{
		circle = transform.GetChild (1).gameObject;
	}

	public static MainLoadingIcon getInstance ()
	{
		return GameObject.Find ("ToastCanvas").GetComponent<MainLoadingIcon> ();
	}

	public void show (float time)
	{
		circle.SetActive (true);
		StartCoroutine (delayedHide (time));
	}

	private IEnumerator delayedHide (float time)
	{
		yield return new WaitForSeconds (time);
		circle.SetActive (false);
	}

	public void hide ()
	{
		circle.SetActive (false);
	}
}
