/*
 * Menu tab that shows two lock overlays while no social user is signed in. Enabling it starts a
 * poll every half second that hides them after sign-in, and loginMenu hides them at once.
 * tabActive mirrors whether the menu is enabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PoqXert.FlipMotion;

public class MenuManager : MonoBehaviour
{
	static public SkinRarity lastRarity = SkinRarity.BLUE;
	public static bool tabActive;

	void Start()
	{
	}

	void OnEnable()
	{
		tabActive = true;
		showLocks(true);
		StartCoroutine(checkLocks());
	}

	IEnumerator checkLocks()
	{
		// Unity stops coroutines when the object is deactivated, so the loop also ends if the tab
		// is closed before sign-in.
		while(gameObject.activeSelf && !Social.localUser.authenticated)
		{
			yield return new WaitForSeconds(0.5f);
		}
		showLocks(false);
	}

	void OnDisable()
	{
		tabActive = false;
	}

	public static void loginMenu()
	{
		MenuManager menu = FindObjectOfType<MenuManager>();
		if (menu != null)
		{
			menu.showLocks(false);
		}
	}

	void showLocks(bool show)
	{
		transform.GetChild(5).GetChild(1).gameObject.SetActive(show);
		transform.GetChild(6).GetChild(1).gameObject.SetActive(show);
	}
}
