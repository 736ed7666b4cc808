/*
 * Profile tab with a nickname field and a row of avatar choices. Avatar IDs start at 1 and map to
 * child id-1 of the avatar row, whose Image component is enabled to mark the selection. The chosen
 * ID is kept in PlayerPrefs and restored on Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using PoqXert.MessageBox;

public class CustomProfileTab : MonoBehaviour
{

	CustomProfile profile;
	private int customAvatar = 1;
	readonly private string avatarIDLabel = "avatarID";

	// Use this for initialization
	void Start()
	{
		profile = CustomProfile.getInstance();
		transform.GetChild(2).GetChild(0).GetComponent<InputField>().text = profile.getNick();

		customAvatar = PlayerPrefs.GetInt(avatarIDLabel, 1);
		// Passing false skips the same-ID early return and the disabling of the previous
		// highlight, so the saved avatar is marked even though customAvatar already equals it.
		setAvatar(customAvatar, false);
	}

	public void saveChanges()
	{
		profile.setNick(transform.GetChild(2).GetChild(0).GetComponent<InputField>().text);
	}

	public void setAvatar(int id)
	{
		setAvatar(id, true);
	}

	public void setAvatar(int id, bool checkSame)
	{
		if(checkSame && id == customAvatar)
		{
			return;
		}
		// Example: with 2 selected, picking 4 enables child 3, disables child 1 and saves 4.
		transform.GetChild(3).GetChild(0).GetChild(id - 1).GetComponent<Image>().enabled = true;
		if(checkSame)transform.GetChild(3).GetChild(0).GetChild(customAvatar - 1).GetComponent<Image>().enabled = false;
		customAvatar = id;

		PlayerPrefs.SetInt(avatarIDLabel, id);
		PlayerPrefs.Save();
	}

	public void FocusInputField()
	{
		InputField inputField = transform.GetChild(2).GetChild(0).GetComponent<InputField>();
		UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(inputField.gameObject, null);
		UnityEngine.EventSystems.PointerEventData pointer = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
		inputField.OnPointerClick(pointer);
	}
}
