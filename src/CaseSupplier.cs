/*
 * Fills a scrolling menu with one button per case by cloning its first child as a template.
 * Built-in cases come first in list order. Custom cases are then inserted just after the first
 * built-in case, with their own tag and optional tint. The template is then destroyed, and the
 * content is resized and scrolled to the top.
 */
using UnityEngine;
using UnityEngine.UI;

using PoqXert.FlipMotion;

public class CaseSupplier : MonoBehaviour
{

	public GameObject specialBadge;

	// Use this for initialization
	void Start()
	{
		Case[] cases = CaseManager.getInstance().cases.ToArray();
		GameObject caseButton = gameObject.transform.GetChild(0).gameObject;
		for(int i = 0; i < cases.Length; i++)
		{
			GameObject go = Instantiate(caseButton);
			go.transform.SetParent(gameObject.transform);
			go.name = "case_" + cases[i].name;
			ItemFrame frame = go.GetComponent<ItemFrame>();
			frame.setIcon(cases[i].image);
			frame.setName(cases[i].name);
			// The ID is the position in the built-in case list; custom cases also count from 0, so
			// setID's flag is what tells the two ranges apart.
			go.GetComponent<MenuCaseButton>().setID(i);
			go.transform.localScale = Vector3.one;
			if(cases[i].shortName == "mysteryCase")
			{
				frame.setTag("SPECIAL");
				frame.setHolder(CaseManager.getInstance().getHolder(SkinRarity.GOLD));
			}
		}
		var customCases = CustomCasesManager.getInstance().getCustomCases();
		for(int i = 0; i < customCases.Count; i++)
		{
			GameObject go = Instantiate(caseButton);
			go.transform.SetParent(gameObject.transform);
			// Destroy is deferred to the end of the frame, so the template still sits at index 0
			// here. With built-in A, B, C and custom X, Y the order becomes template, A, X, Y, B,
			// C, and after destruction A, X, Y, B, C.
			go.transform.SetSiblingIndex(i + 2);
			go.name = "customcase_" + customCases[i].name;
			ItemFrame frame = go.GetComponent<ItemFrame>();
			frame.setIcon(customCases[i].getCase().image);
			frame.setName(customCases[i].name);
			if(customCases[i].tag != string.Empty)
			{
				frame.setTag(customCases[i].tag);
			}
			Color col;
			// An empty color string or one that fails to parse leaves the holder's default color.
			if(customCases[i].baseColor != string.Empty && ColorUtility.TryParseHtmlString(customCases[i].baseColor, out col))
			{
				frame.getHolder().color = col;
			}
			go.GetComponent<MenuCaseButton>().setID(i, true);
			go.transform.localScale = Vector3.one;
			frame.setHolder(CaseManager.getInstance().getHolder(SkinRarity.WHITE));
		}
		Destroy(caseButton);
		ContentSizeFitter _cFitter = gameObject.GetComponent<ContentSizeFitter>();
		if(_cFitter == null)
		{
			_cFitter = gameObject.AddComponent<ContentSizeFitter>();
		}
		_cFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
		_cFitter.SetLayoutVertical();
		// A normalized position of 1 is the top of the scroll view.
		transform.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;

	}
}
