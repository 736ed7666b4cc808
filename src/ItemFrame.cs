/*
 * Drives an item card. Child 1 is the icon, with a percent badge at its child 3, and child 2 is
 * the rarity holder image that holds the name, lore and second-lore texts. Child 3 is a ribbon
 * tag. setSkin fills all of these from a Skin, while the other setters update single parts.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ItemFrame : MonoBehaviour
{
	public ItemFrame()
	{
	}

	public void setSkin(Skin skin)
	{
        // A custom name replaces title and lore: it shows in italics through rich text and the
        // lore is cleared.
        if (skin.customName != null && skin.customName != string.Empty)
        {
            setName("<i>"+skin.customName+"</i>");
            setLore(string.Empty);
        }
        else
        {
            setName(skin.getFormattedTitle());
            setLore(skin.getSkinName());
        }

        setHolder(CaseManager.getInstance().getHolder(skin.getSkinRarity()));
		setIcon(skin.getImage());
	}

    public void setIconAndName(Sprite sprite, string name)
    {
        setIcon(sprite);
        setName(name);
    }

	public void setIcon(Sprite sprite)
	{
        // A null sprite hides the icon object instead of showing an empty image.
        if(sprite == null)
        {
           transform.GetChild(1).gameObject.SetActive(false);
        }
        else
        {
           transform.GetChild(1).gameObject.SetActive(true);
           transform.GetChild(1).GetComponent<Image>().sprite = sprite;
        }
	}

	public void setName(string name)
	{
		transform.GetChild(2).GetChild(0).GetComponent<Text>().text = name;
	}

	public void setLore(string lore)
	{
		transform.GetChild(2).GetChild(1).GetComponent<Text>().text = lore;
	}

	public void setSecondLore(string lore)
	{
		transform.GetChild(2).GetChild(2).GetComponent<Text>().text = lore;
	}

	public void setHolder(Sprite img)
	{
		transform.GetChild(2).GetComponent<Image>().sprite = img;
	}

	public Image getHolder()
	{
		return transform.GetChild(2).GetComponent<Image>();
	}

    public void showPercent(float percent)
    {
        // percent uses default float formatting, e.g. 12.5 gives "12.5%".
        transform.GetChild(1).GetChild(3).GetChild(0).GetComponent<Text>().text = percent + "%";
        transform.GetChild(1).GetChild(3).gameObject.SetActive(true);
    }

    public void setTag(string tag)
    {
        transform.GetChild(3).gameObject.SetActive(true);
        transform.GetChild(3).GetChild(0).GetComponent<Text>().text = tag;

        StartCoroutine(fixLayout());
    }

    // fix offset -> see ribbon prefab
    private IEnumerator fixLayout()
    {
        yield return new WaitForSeconds(0.05f);
        RectTransform rect = transform.GetChild(3).GetComponent<RectTransform>();
        float width = rect.sizeDelta.x;
        // Centres the ribbon on its anchor by shifting it left by half its width, e.g. width 120
        // gives x = -60; y is kept.
        rect.anchoredPosition = new Vector2(-(width / 2), rect.anchoredPosition.y);
    }
}
