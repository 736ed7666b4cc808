/*
 * Builds the skin preview list for a case. showCase clears earlier entries, adds a hidden gold
 * knife entry when the case has knives, then adds one frame per skin, resizes the content and
 * scrolls to the top. back returns to the tab matching the case type.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class PreviewSupplier : MonoBehaviour
{
	public GameObject skinPrefab;
	private Case cs;

	void Start()
	{

	}

	//Preview skins case is called by OpeningPrepare.cs and MysteryOpeningPrepare.cs and is used to construct the gui for the tab
	public void showCase(Case cs)
	{
		this.cs = cs;
		List<Skin> skins = new List<Skin>(cs.getSkins());
		skins.Reverse();

		for (int i = 0; i < transform.childCount; i++)
		{
			// Unity's Destroy is deferred to the end of the frame, so the old children still exist
			// while the new ones are added.
			Destroy(transform.GetChild(i).gameObject);
		}

		if (cs.knifeType != KnifeType.NO_KNIVES)
		{
			GameObject knife = Instantiate(skinPrefab);
			knife.transform.SetParent(gameObject.transform);
			knife.name = "knife";
			ItemFrame itemFrame = knife.GetComponent<ItemFrame>();
			itemFrame.setIcon(KnivesManager.getInstance().getHiddenIcon(cs.knifeType));
			itemFrame.setName(KnivesManager.getInstance().getHiddenName(cs.knifeType));
			itemFrame.setLore(string.Empty);
			itemFrame.setHolder(CaseManager.getInstance().getHolder(SkinRarity.GOLD));
			knife.transform.localScale = Vector3.one;

			knife.SetActive(true);
		}


		// Percentages show only when a custom case with showPercents exists for this short name,
		// and only for skins whose chances are above 0.
		CustomCase customCase = CustomCasesManager.getInstance().getCustomCaseByID(cs.shortName);

		foreach (Skin skin in cs.getSkins())
		{
			GameObject skinFrame = Instantiate(skinPrefab);
			skinFrame.transform.SetParent(gameObject.transform);
			skinFrame.name = "skin_" + skin.getID();
			ItemFrame itemFrame = skinFrame.GetComponent<ItemFrame>();
			itemFrame.setIcon(skin.getImage());
			itemFrame.setName(skin.getFormattedTitle());
			itemFrame.setLore(skin.getSkinName());
			itemFrame.setHolder(CaseManager.getInstance().getHolder(skin.getSkinRarity()));
			skinFrame.transform.localScale = Vector3.one;

			if (customCase != null && customCase.showPercents)
			{
				if (skin.chances > 0)
				{
					itemFrame.showPercent(skin.chances);
				}
			}


			skinFrame.SetActive(true);
		}


		ContentSizeFitter sizeFitter = gameObject.GetComponent<ContentSizeFitter>();

		// Added at runtime when missing so the content height follows its entries.
		if (sizeFitter == null)
		{
			sizeFitter = gameObject.AddComponent<ContentSizeFitter>();
		}

		sizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
		sizeFitter.SetLayoutVertical();

		Scrollbar scrollBar = transform.parent.parent.GetChild(2).GetComponent<Scrollbar>();
		scrollBar.value = 1;
		// Set to the middle now; delayedFix moves it to the top after 0.03 s.
		transform.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 0.5f;
		StartCoroutine(delayedFix());
	}

	IEnumerator delayedFix()
	{
		yield return new WaitForSeconds(0.03f);
		transform.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1.0f;
	}

	public void back()
	{
		// mysteryCase is checked before isCustom, so it wins if both match.
		if (cs.shortName == "mysteryCase")
		{
			TabManager.getInstance().openTab(TabManager.MYSTERY);
		}
		else if (cs.isCustom())
		{
			TabManager.getInstance().openTab(TabManager.CUSTOM_CASE);
		}
		else
		{
			TabManager.getInstance().openTab(TabManager.OPENING_PREPARE);
		}
	}
}
