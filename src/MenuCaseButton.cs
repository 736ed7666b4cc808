/*
 * A click plays a sound and asks TabManager to open the case preview for the stored id and custom
 * flag; setID(int) leaves isCustom unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuCaseButton : MonoBehaviour
{
	private int id;
	private bool isCustom;

	void Start ()
	{
		GetComponent<Button> ().onClick.AddListener (() => {
			prepareOpening ();
		});
	}

	public void prepareOpening ()
	{
		SoundPlayer.getInstance ().playClick ();
		TabManager.getInstance ().openCasePreview (id, isCustom);
	}

	public void setID (int i)
	{
		id = i;
	}

	public void setID (int i, bool custom)
	{
		id = i;
		isCustom = custom;
	}
}
