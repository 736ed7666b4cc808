/*
 * Drives one receive-option row. Child 0 holds the description text with an icon-font glyph and an
 * image slot, and child 1 holds the button with its label and glyph. The bound ReceiveOption
 * decides the content, and every enable re-runs its onShow so wait timers refresh. A click plays a
 * sound, forwards to the option and closes the enclosing MenuWindow.
 */
using System;
using WelteBex;
using UnityEngine;
using UnityEngine.UI;

public class ReceiveOptionUIManager : MonoBehaviour {
    private ReceiveOption receiveOption;

    void Start() {
        // Clears existing listeners before adding its own, so each click calls clickCallback once.
        transform.GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();
        transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() => { clickCallback(); });
    }

    void OnEnable() {
        // No option is bound yet when the row is first created, so updateButton does nothing then.
        updateButton();
    }

    public void updateButton() {
        if (receiveOption != null) {
            receiveOption.onShow(this);
        }
    }

    /// <summary>
    /// Calls onShow at once; in CustomCaseOptionsCreator.addOption the later setButtonText and
    /// onCreate overwrite its button text until the next enable.
    /// </summary>
    public void setReceiveOption(ReceiveOption option) {
        receiveOption = option;
        setDescriptionIcon(option.descriptionIcon);
        setButtonImage(option.buttonIcon);
        updateButton();
    }

    public void setDescription(string text) {
        transform.GetChild(0).GetComponent<Text>().text = text;
    }

    public void setDescriptionIcon(string code) {
        // Codes with http or https are downloaded as a sprite asynchronously; anything else is
        // treated as an icon-font code.
        if (code.Contains("http://") || code.Contains("https://")) {
            WebQuery.getInstance().downloadSprite(code, iconDownloadedCallback);
        } else {
            XIconFont icon = transform.GetChild(0).GetChild(0).GetComponent<XIconFont>();
            icon.text = icon.GetUnicode(code);
        }
    }

    public void setButtonText(string text) {
        transform.GetChild(1).GetChild(0).GetChild(0).GetComponent<Text>().text = text;
    }

    public void setButtonImage(string code) {
        XIconFont icon = transform.GetChild(1).GetChild(0).GetChild(1).GetComponent<XIconFont>();
        icon.text = icon.GetUnicode(code);
    }

	private void iconDownloadedCallback(Sprite image) {
        // A missing sprite, or one only 1 pixel wide, leaves the glyph showing.
        if (image != null && image.texture.width > 1) {
            transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
            transform.GetChild(0).GetChild(1).gameObject.SetActive(true);
            transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = image;
        }
	}

    private void clickCallback() {
        SoundPlayer.getInstance().playClick();
        receiveOption.onButtonClick(this);
        // Closes the window after every click, including clicks that the option turns down.
        transform.GetComponentInParent<MenuWindow>().close();
    }
}
