/*
 * Shows the result screen for a dropped skin. setupResult fills the frame, plays a sound, reports
 * the drop, stores its rarity in OpeningPrepare.lastRarity for the rate prompt, and asks
 * PriceSetter to fill the price label. save adds the skin to the inventory once per result and
 * commits at once for mystery cases or valuable drops. Both save and discard return to the case
 * setup, or to the menu when no case is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultsManager : MonoBehaviour
{
	private Skin dropped;
	private Case selected;
	private SoundPlayer player;
	private ItemFrame frame;
	/// <summary>
	/// Stops save from running twice for one result; cleared in setupResult.
	/// </summary>
	private bool saving = false;

	public void setupResult (Skin skin, Case cs)
	{
		dropped = skin;
		selected = cs;
		saving = false;

		frame = transform.GetChild(0).GetComponent<ItemFrame>();

		frame.setName(skin.getFormattedTitle());
		frame.setLore(skin.getSkinName());
		frame.setHolder(CaseManager.getInstance().getHolder(skin.getSkinRarity()));

		showCondition(skin.getCondition());

		
		frame.setIcon (skin.getImage());

		transform.GetChild(0).localScale = Vector3.one;


		SkinRarity rarity = skin.getSkinRarity();
		

        // Gold, red and pink drops play the positive result sound.
        if (rarity == SkinRarity.GOLD || rarity == SkinRarity.RED || rarity == SkinRarity.PINK)
            SoundPlayer.getInstance().playResult(true);
        else
            SoundPlayer.getInstance().playResult(false);
			

		// "?" does not parse, so the label shows a zero price until PriceSetter fills it.
		setPrice ("?");
		StatsManager.getInstance().reportDrop(skin, cs);
		AchievementsManager.getInstance().reportDrop(skin);

		player = SoundPlayer.getInstance();

		if (Inventory.getInstance().isLimitReached()) {
			// Child 3 is hidden while the inventory is at its limit.
			transform.GetChild (3).gameObject.SetActive (false);
		}
		else {
			transform.GetChild (3).gameObject.SetActive (true);
		}

		OpeningPrepare.lastRarity = rarity;

		PriceSetter.getInstance().SetPrice(skin,
		                                   transform.GetChild(1).GetChild(0).gameObject.GetComponent<Text>(),
		                                   (transform.GetChild(1).GetChild(1).gameObject), null);

	}

	public void showCondition (SkinCondition con)
	{
		frame.setSecondLore(Translator.getInstance().getTranslatedCondition(con));
	}

	public void save ()
	{
		if (saving) {
			return;
		}

		saving = true;

		Inventory.getInstance().addSkin(dropped);

		if (selected != null)
		{
			CaseManager.getInstance().setupOpening(selected);
		}
		else
		{
			TabManager.getInstance().openTab(TabManager.MENU);
		}

		player.playClick();

		// If the dropped item was a mystery case, save the inventory straight away to prevent exploits
		if (selected != null)
			if (selected.shortName == "mysteryCase")
		{
			Inventory.getInstance().CommitImportantValuesChange ();
		}

		// Save the inventory straight away
		if (dropped != null)
			if (dropped.getPrice() > 30 || (dropped.rarity == SkinRarity.GOLD || dropped.rarity == SkinRarity.RED))
		{
			// Commits at once when the price is above 30 or the rarity is gold or red.
			Inventory.getInstance ().CommitImportantEQChange ();
		}
	}

	public void discard ()
	{
		

		if (selected != null) {
			CaseManager.getInstance ().setupOpening (selected);
		}
		else
		{
			TabManager.getInstance().openTab(TabManager.MENU);
		}

		player.playClick ();
	}

	public void share()
	{
		AnalyticsWrapper.logEvent ("shareClicked", (float)dropped.getSkinRarity ().GetHashCode ());
		ShareDrop.getInstance().share(dropped);
	}

	public void checkForRare()
	{
		float val = RareSkins.tryToGetPrice(dropped);

		// A rare price above 1 is used as is; otherwise gold and red fall back to 400 and the rest
		// show 0 with a toast.
		if (val > 1.0f) {
			setPrice (val.ToString () );
			StatsManager.getInstance ().addMoneyEarned (val);
			dropped.setPrice (val);

		} else {

			if (dropped.getSkinRarity() == SkinRarity.GOLD || dropped.getSkinRarity() == SkinRarity.RED)
			{
				val = 400.0f;

				setPrice (val);
				StatsManager.getInstance().addMoneyEarned(val);
				dropped.setPrice(val);
			}
			else
			{
				InfoToast.showToast(Translator.getInstance().getTranslation(Strings.EXPENSIVE_SKIN), 2.0f);
				setPrice (0.0f);
			}
		}
	}

	private float toFloat (string s)
	{
		// Example: "12,50€" becomes "12.50" and parses to 12.5; "--" turns into "00"; anything
		// unparsable gives 0.
		s = s.Replace ("€", string.Empty);
		s = s.Replace ("--", "00");
		s = s.Replace (",", ".");

		float ans = 0;
		bool ok = float.TryParse (s, out ans);

		if (! ok) {
			return 0.0f;
		}

		return ans;
	}

	private void setPrice (string str)
	{
		setPrice (toFloat (str));
	}

	private void setPrice (float f)
	{
		// Writes the formatted amount and currency sign into child 1's first text, hides its
		// second child and shows the text.
		string ans = CurrencyManager.getPrice (f) + " " + CurrencyManager.getSign ();
		
		transform.GetChild(1).GetChild(0).gameObject.GetComponent<Text>().text = ans;
		transform.GetChild(1).GetChild(1).gameObject.SetActive(false);
		transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
	}
}
