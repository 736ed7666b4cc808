using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using PoqXert.FlipMotion;
using PoqXert.MessageBox;

/// <summary>
/// Profile tab that shows the nickname and avatar from CustomProfile. OnEnable runs before Start,
/// so on first activation Start's nickname assignment comes last. On later activations a name
/// stored under PLAYERNAME_TAG is shown and the field is locked; otherwise the profile nickname
/// stays editable. ReplaceSprite rebuilds the avatar from a texture and stores it in the profile.
/// </summary>
public class CustomProfileIOSTab : MonoBehaviour
{
	private CustomProfile profile;
	public InputField nickInput;

	public Image avatar;

	// Use this for initialization
	void Start()
	{
		profile = CustomProfile.getInstance();
		nickInput.text = profile.getNick();
		avatar.sprite = profile.getAvatar();
	}

	void OnEnable()
	{
		profile = CustomProfile.getInstance();
		if(PlayerPrefs.HasKey(AppSettings.PLAYERNAME_TAG))
		{
			nickInput.text = PlayerPrefs.GetString(AppSettings.PLAYERNAME_TAG);
			nickInput.interactable = false;
		}
		else
		{
			nickInput.text = profile.getNick();
			nickInput.interactable = true;
		}
	}

	public void saveNick()
	{
		// Both can be null if called before Start or without an assigned field.
		if(profile != null && nickInput != null)
		{
			profile.setNick(nickInput.text);
		}
	}

	public void ImagePickerCallback(string msg)
	{

	}

	void ReplaceSprite(Texture2D tex, float width, float height)
	{
		RectTransform rectTransform = GetComponent<RectTransform>();
		Rect rect = new Rect(0, 0, tex.width, tex.height);
		// Sizes this tab's RectTransform to the texture's pixel size, and that rect's pivot
		// becomes the new sprite's pivot.
		rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, tex.width);
		rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, tex.height);

		// Reuses the current avatar's pixelsPerUnit, so the current sprite must exist when this
		// runs.
		avatar.sprite = Sprite.Create(tex, rect, rectTransform.pivot, avatar.sprite.pixelsPerUnit);
		saveNewAvatar();
	}

	void saveNewAvatar()
	{
		profile.setAvatar(avatar.sprite);
	}

	public void FocusInputField()
	{
		// Selecting the field and simulating a pointer click puts it into edit mode, as a real tap
		// would.
		UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(nickInput.gameObject, null);
		UnityEngine.EventSystems.PointerEventData pointer = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
		nickInput.OnPointerClick(pointer);
	}

	public void openImagePicker()
	{
	}

	public void openCamera()
	{
	}
}
