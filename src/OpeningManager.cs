/*
 * Runs the case-opening roll. startOpening fills a strip with 35 frames cloned from pattern, each
 * rolled from a probability table chosen by case type, and frame 31 becomes the drop, with a
 * random condition plus StatTrak and souvenir flags. The strip is tweened for nine seconds, and
 * end runs one second later to clear the clones and pass the drop and case to
 * CaseManager.showResult. The souvenir and mystery tables are helpers that roll a uniform 0–100
 * value against cumulative thresholds; the default table is inline and also allows knives and
 * StatTrak.
 */
using UnityEngine;
using UnityEngine.UI;

public class OpeningManager : MonoBehaviour
{
	public GameObject pattern;
	/// <summary>
	/// Rolled item for frame 31, kept until end passes it on.
	/// </summary>
	private Skin dropped;
	private Case selectedCase;
	/// <summary>
	/// Assigned at the top of startOpening; randomMystery reads it, so that helper must run only
	/// after the assignment.
	/// </summary>
	KnivesManager knivesManager;

	public void startOpening(Case cs)
	{
		knivesManager = KnivesManager.getInstance ();

		selectedCase = cs;
		
		pattern.SetActive (true);

		CustomCase customCase = null;

		if (cs.isCustom())
			customCase = CustomCasesManager.getInstance().FindCustomCaseById(cs.shortName);
		

		// Index 31 is the frame the strip stops on and the one that is dropped.
		for (int i = 0; i < 35; i++)
		{ 
			Skin skin = null;

			bool stClass = false;

			// Only these six souvenir names get a table; dust2 shares the overpass table and nuke
			// the mirage one.
			if (cs.souvenir) {

				if (cs.shortName == "cobblestone")
				{
					skin = randomCobblestone (cs);
				}
				else if (cs.shortName == "overpass")
				{
					skin = randomOverpass (cs);
				}
				else if (cs.shortName == "cache")
				{
					skin = randomCache (cs);
				}
				else if (cs.shortName == "mirage")
				{
					skin = randomMirage(cs);
				}
				else if (cs.shortName == "dust2"){
					skin = randomOverpass(cs);
				}
				else if (cs.shortName == "nuke"){
					skin = randomMirage(cs);
				}
			}
			else if (cs.shortName == "mysteryCase")
			{
				skin = randomMystery(cs);
			}else if(cs.isCustom())
			{
				skin = customCase.getRandomSkin();
			}
			 
			else
			{
					// Cumulative shares out of 100: knife 0.55%, red 1.1%, pink 3.3%, violet
					// 18.7%, blue 76.35%. Frames 20–30 and 32–34 cannot show a knife, so there a
					// roll below 0.55 gives red, raising red to 1.65%.
					float rareKnifeProb = UnityEngine.Random.value * 100;

					if (rareKnifeProb < 0.55f && (i < 20 || i == 31))
					{
						skin = knivesManager.getRandomKnifeByType(cs.knifeType);
					}
					else if (rareKnifeProb < 1.65f)
					{
						skin = cs.getSkinByRarity(SkinRarity.RED);
					}
					else if (rareKnifeProb < 4.95f)
					{
						skin = cs.getSkinByRarity(SkinRarity.PINK);
					}
					else if (rareKnifeProb < 23.65f)
					{
						skin = cs.getSkinByRarity(SkinRarity.VIOLET);
					}
					else
					{
						skin = cs.getSkinByRarity(SkinRarity.BLUE);
					}

					// 9% StatTrak chance, only on this default path.
					float stRand = UnityEngine.Random.value * 100;

					// ST Chance
					if (stRand < 9)
					{
						stClass = true;
					}
				}

			GameObject frame = Instantiate(pattern);
			frame.transform.SetParent (transform.GetChild(0).GetChild(0));
			frame.name = "skin_" + i;
			ItemFrame itemFrame = frame.GetComponent<ItemFrame> ();

			// Gold and gloves show the case's hidden knife name and icon in a gold holder, so the
			// strip never reveals them.
			if (skin.getSkinRarity() == SkinRarity.GOLD || skin.isGloves())
			{
				itemFrame.setName(knivesManager.getHiddenName(cs.knifeType));
				itemFrame.setLore(string.Empty);
				itemFrame.setIcon(knivesManager.getHiddenIcon(cs.knifeType));
				itemFrame.setHolder(CaseManager.getInstance().getHolder(SkinRarity.GOLD));
				
			}
			else
			{
				string weap = skin.getWeapon();

				if (stClass) {
					// The prefix only changes the frame label; the drop gets the flag through
					// setStatTrak.
					weap = "StatTrak™ " + weap;
				}

				itemFrame.setName(weap);
				itemFrame.setLore(skin.getSkinName());
				itemFrame.setIcon(skin.getImage());
				itemFrame.setHolder(CaseManager.getInstance().getHolder(skin.getSkinRarity()));
			}

			frame.transform.localScale = Vector3.one;

			//This skin will be dropped
			if (i == 31)
			{
				// Gloves never carry StatTrak.
				if (stClass && skin.isGloves())
					stClass = false;

				// The drop is a new Skin built from the rolled one, then given a condition and
				// flags.
				dropped = new Skin(skin);
				dropped.setCondition(getRandomCondition ());
				dropped.setStatTrak (stClass);
				dropped.setSouvenir (cs.souvenir);

				if (cs.souvenir)
				{
					// Souvenir drops relabel frame 31 with the "Souvenir" prefix.
					itemFrame.setName("Souvenir " + skin.getWeapon());
				}
			}

			//Last skins must be backlight
			if (i < 28)
			{
				// Frames 0–27 lose their shadows, so only 28–34, near the stop point, keep the
				// glow.
				Shadow[] shadows = frame.GetComponentsInChildren<Shadow>(true);

				foreach(Shadow shadow in shadows)
				{
					shadow.enabled = false;
				}
			}
		}

		print ("dropped: " + dropped.toInfoString());

		// Only the skin is passed here; the label arguments are null.
		PriceSetter.getInstance ().SetPrice (dropped, null, null, null);

		// The template is hidden again so only the clones show.
		pattern.SetActive (false);

		int randXVal = UnityEngine.Random.Range (-1100, -1300);
		RectTransform rectTransform = transform.GetChild (0).GetChild (0).gameObject.GetComponent<RectTransform> ();
		// The strip starts at x 5250 and moves left to the random stop value.
		rectTransform.anchoredPosition = new Vector2 (5250, 0);

		SoundPlayer.getInstance().playOpening();

		LeanTween.move(rectTransform, new Vector3(randXVal, 0, 0), 9f).setEase(LeanTweenType.easeOutQuad);
		// end fires at 10 seconds, one second after the 9-second tween.
		LeanTween.delayedCall(10, end);
	}

	void end()
	{
		Transform holder = transform.GetChild(0).GetChild(0);

		// Starts at 1, so the holder's first child is kept.
		for (int i = 1; i < holder.childCount; i++)
		{
			Destroy(holder.GetChild(i).gameObject);
		}

		CaseManager.getInstance().showResult(dropped, selectedCase);
	}

	private SkinCondition getRandomCondition()
	{
		// Shares: factory new 12%, battle scarred 12%, well worn 18% (24–42), minimal wear 24%
		// (42–66), field tested 34%.
		float rand = UnityEngine.Random.value*100;

		if (rand < 12)
		{
			return SkinCondition.FACTORY_NEW;
		}
		else if (rand < 12*2)
		{
			return SkinCondition.BATTLE_SCARRED;
		}
		else if (rand < 12*3.5f)
		{
			return SkinCondition.WELL_WORN;
		}
		else if (rand < 12*5.5f)
		{
			return SkinCondition.MINIMAL_WEAR;
		}
		else
		{
			return SkinCondition.FIELD_TESTED;
		}
	}

	private Skin randomCobblestone(Case cs)
	{
		float rand = UnityEngine.Random.value * 100;

		Skin skin = null;

		// Shares: red 0.15%, pink 0.85%, violet 4%, blue 5.1%, light blue 12.6%, white 77.3%.
		if (rand < 0.15f)
		{
			skin = cs.getSkinByRarity(SkinRarity.RED);
		}
		else if (rand < 1)
		{
			skin = cs.getSkinByRarity(SkinRarity.PINK);
		}
		else if (rand < 5)
		{
			skin = cs.getSkinByRarity(SkinRarity.VIOLET);
		}
		else if (rand < 10.1f)
		{
			skin = cs.getSkinByRarity(SkinRarity.BLUE);
		}
		else if (rand < 22.7f)
		{
			skin = cs.getSkinByRarity(SkinRarity.LIGHT_BLUE);
		}
		else
		{
			skin = cs.getSkinByRarity(SkinRarity.WHITE);
		}

		skin.setSouvenir(true);

		return skin;
	}

	private Skin randomOverpass(Case cs)
	{
		float rand = UnityEngine.Random.value * 100;

		Skin skin = null;

		// No red tier: pink 1.3%, violet 4.1%, blue 4.7%, light blue 12.6%, white 77.3%.
		if (rand < 1.3f)
		{
			skin = cs.getSkinByRarity(SkinRarity.PINK);
		}
		else if (rand < 5.4f)
		{
			skin = cs.getSkinByRarity(SkinRarity.VIOLET);
		}
		else if (rand < 10.1f)
		{
			skin = cs.getSkinByRarity(SkinRarity.BLUE);
		}
		else if (rand < 22.7f)
		{
			skin = cs.getSkinByRarity(SkinRarity.LIGHT_BLUE);
		}
		else
		{
			skin = cs.getSkinByRarity(SkinRarity.WHITE);
		}

		skin.setSouvenir(true);

		return skin;
	}

	private Skin randomCache(Case cs)
	{
		float rand = UnityEngine.Random.value * 100;

		Skin skin = null;

		// Violet 4%, blue 20%, light blue 76%; no white tier.
		if (rand < 4)
		{
			skin = cs.getSkinByRarity(SkinRarity.VIOLET);
		}
		else if (rand < 24)
		{
			skin = cs.getSkinByRarity(SkinRarity.BLUE);
		}
		else
		{
			skin = cs.getSkinByRarity(SkinRarity.LIGHT_BLUE);
		}

		skin.setSouvenir(true);

		return skin;
	}

	private Skin randomMirage(Case cs)
	{
		float rand = UnityEngine.Random.value * 100;

		Skin skin = null;

		// Violet 4%, blue 6%, light blue 13%, white 77%.
		if (rand < 4)
		{
			skin = cs.getSkinByRarity(SkinRarity.VIOLET);
		}
		else if (rand < 10)
		{
			skin = cs.getSkinByRarity(SkinRarity.BLUE);
		}
		else if (rand < 23)
		{
			skin = cs.getSkinByRarity(SkinRarity.LIGHT_BLUE);
		}
		else
		{
			skin = cs.getSkinByRarity(SkinRarity.WHITE);
		}

		skin.setSouvenir(true);

		return skin;
	}

	private Skin randomMystery(Case cs)
	{
		float rand = UnityEngine.Random.value * 100;
		Skin skin = null;

		// Knife 0.7%, red 1.4%, pink 3.9%, violet 20%, light blue 18%, blue 56%; unlike the
		// souvenir helpers, no souvenir flag is set.
		if (rand < 0.7f)
		{
			skin = knivesManager.getRandomKnifeByType(cs.knifeType);
		}
		else if (rand < 2.1f)
		{
			skin = cs.getSkinByRarity(SkinRarity.RED);
		}
		else if (rand < 6f)
		{
			skin = cs.getSkinByRarity(SkinRarity.PINK);
		}
		else if (rand < 26f)
		{
			skin = cs.getSkinByRarity(SkinRarity.VIOLET);
		}
		else if (rand < 44f)
		{
			skin = cs.getSkinByRarity(SkinRarity.LIGHT_BLUE);
		}
		else
		{
			skin = cs.getSkinByRarity(SkinRarity.BLUE);
		}

		return skin;
	}
}
