/*
 * Drives the mystery case tab by keeping a count of mystery cases in PlayerPrefs, encrypted with
 * SecuredData under a base-converted key. Every add, remove or overwrite rewrites that one entry
 * and saves at once. setupTab folds any legacy plain-integer count into that entry, fills the
 * labels, checks the cooldown and credits cross-promotion rewards. onStart or the rewarded-video
 * callback stores the watch time through setDate, and countCooldown later compares it with
 * cooldownInMinutes to switch the two content panels and set canWatch, which reward and showAd
 * check. startOpening spends one case and hands the case to the OpeningManager on the "roller"
 * object.
 */
using UnityEngine;
using UnityEngine.UI;
using PoqXert.MessageBox;

public class MysteryOpeningPrepare : MonoBehaviour
{
	/// <summary>
	/// Case shown by this tab; set by setupTab and passed on to the preview and the roller.
	/// </summary>
	public Case cs;
	int opened = 0;
	public Translator translator;
	public GameObject canWatchContent;
	public GameObject cantWatchContent;
	/// <summary>
	/// Set by countCooldown: true when no watch time is stored or the stored one is at least
	/// cooldownInMinutes old. It keeps its previous value when the stored date fails to parse.
	/// </summary>
	private bool canWatch = true;

	public PreviewSupplier previewSupplier;
	/// <summary>
	/// PlayerPrefs key for the encrypted last-watch time written by setDate.
	/// </summary>
	private readonly string timeTag = "watchTime";
	/// <summary>
	/// Raw name of the count key; the stored key is SecuredData.toBase of it, while setupTab also
	/// reads this raw name as a legacy plain integer.
	/// </summary>
	private static readonly string countTag = "mysteryBoxes";
	//set below how long cooldown:
	public static int cooldownInMinutes = 15;
	//set below how many cases in one reward:
	public static int casesInReward = 1;

	private CrossPromotionModuleController CrossPromo;
	/// <summary>
	/// Drops per free mystery case cycle, also shown as the goal in the progress label.
	/// </summary>
	public static readonly int freeMysteryDelay = 150;

	public static MysteryOpeningPrepare getInstance()
	{
		// Looks the object up by name on every call, so a scene object named exactly
		// "MysteryOpeningPrepare" must exist.
		return GameObject.Find("MysteryOpeningPrepare").GetComponent<MysteryOpeningPrepare>();
	}

	//This function will setup the gui for the mystery case tab.
	public void setupTab(Case cs)
    {
		
		OfferWall.getInstance().CheckForVirtualCurrencyReward();

		this.cs = cs;
		cs.createList ();
		translator = Translator.getInstance ();

		// Legacy migration: an old unencrypted count under the raw key is added to the secured
		// count and then deleted, so this block runs only once.
		if (PlayerPrefs.HasKey("mysteryBoxes"))
		{
			int boxes = PlayerPrefs.GetInt("mysteryBoxes");

			// Legacy values above 10 are discarded rather than migrated.
			if(boxes > 10)
			boxes = 0;

			// The result is discarded; the call creates the secured entry with "0" when it is
			// absent.
			MysteryOpeningPrepare.getCasesCount();
			MysteryOpeningPrepare.addCases(boxes);
			PlayerPrefs.DeleteKey("mysteryBoxes");
			PlayerPrefs.Save();
		}

		// Labels are found by child index, so the order of this object's children must stay as it
		// is.
		transform.GetChild (0).gameObject.GetComponent<Text> ().text = Translator.getInstance().getTranslation(Strings.INSPECTING) + " <color=#e8ebf0><i>" + cs.name + "</i></color>";
		transform.GetChild(4).GetChild(1).GetChild(0).gameObject.GetComponent<Text>().text = StatsManager.getInstance().getCaseOpened(cs).ToString();
        updateCount();

		// Only warns; the tab still opens with a full inventory.
		if (Inventory.getInstance().getSkins().Count >= Inventory.limit)
			MsgBox.Show(0, Translator.getInstance().getTranslation(Strings.SKINS_LIMIT), Translator.getInstance().getTranslation(Strings.WARNING), click, false, string.Empty, string.Empty, string.Empty);

		countCooldown();

		// Progress in the current cycle: with 320 total drops and a delay of 150, 320 % 150 = 20,
		// shown as "20/150".
		int shopOpens = StatsManager.getInstance().getTotalCasesDropped() % freeMysteryDelay;
		string format = translator.getTranslation(Strings.FREE_MYSTERY_CASE);
		transform.GetChild(5).GetChild(1).GetChild(0).GetChild(1).GetComponent<Text>().text = format.Replace("%",freeMysteryDelay.ToString()) + "\n" + 	
			 translator.getTranslation(Strings.PROGRESS)+": "+ shopOpens+"/"+freeMysteryDelay;

		CrossPromo = FindObjectOfType<CrossPromotionModuleController>();

		// When CheckIfInstalled reports true, a per-package flag key (dots in the package ID
		// turned into underscores) is set to 1, the campaign reward count is credited, and both
		// are saved.
		if (CrossPromo != null)
		if (CrossPromo.CheckIfInstalled ())
		{
			// Grant free package from campaign if user has installed game through campaign and we haven't checked for the reward yet
			PlayerPrefs.SetInt ("DownloadCampaignCasesAdded" + CrossPromo.getPromotedPackageID().Replace(".", "_"), 1);

			// Grant the reward to player
			casesReedemFromDownloadCampaign (CrossPromo.GetDownloadCampaignReward());
				
			PlayerPrefs.Save();
		}
		
		FindObjectOfType<MysteryShopCreator>().Init();

		
	}

	private void click(int id, DialogResult btn)
	{
		MsgBox.Close();
	}

	private void countCooldown()
	{
		System.DateTime now = TimeManager.getInstance().getTime();
		if (PlayerPrefs.HasKey(timeTag))
		{
			string decr = SecuredData.simpleDecrypt(PlayerPrefs.GetString(timeTag));
			System.DateTime lastWatch;

			// A parse failure returns early, leaving both panels and canWatch as they were.
			if (!System.DateTime.TryParse(decr, out lastWatch))
			{
				Debug.LogError("Failed to parse date");
				return;
			}

			System.TimeSpan delta = now.Subtract(lastWatch);

			if (delta.TotalMinutes < cooldownInMinutes) {
				
				cantWatchContent.SetActive(true);
				// Remaining wait shown as hours:minutes with seconds dropped: 5 minutes after the
				// last watch with a 15-minute cooldown, 10 minutes remain and the label reads
				// 00:10.
				delta = lastWatch.AddMinutes(cooldownInMinutes).Subtract(now);
				cantWatchContent.transform.GetChild(0).GetComponent<Text>().text =
					translator.getTranslation(Strings.COOLDOWN) + " "
						+ delta.Hours.ToString("00") + ":" + delta.Minutes.ToString("00");
				canWatchContent.SetActive(false);
				canWatch = false;
			}
			else
			{
				cantWatchContent.SetActive(false);
				canWatchContent.SetActive(true);
				canWatch = true;
			}
		}
		else
		{
			cantWatchContent.SetActive(false);
			canWatchContent.SetActive(true);
			canWatch = true;
		}
	}

	public void previewSkins ()
	{
		TabManager.getInstance ().openTab (TabManager.SKINS_PREVIEW);
		previewSupplier.showCase (cs);
	}

	public void setDate()
	{
		System.DateTime now = TimeManager.getInstance().getTime();
		// Stored as the DateTime's default string, encrypted; countCooldown reads it back with
		// DateTime.TryParse.
		PlayerPrefs.SetString(timeTag, SecuredData.simpleEncrypt(now.ToString()));
		PlayerPrefs.Save();
	}

	public static int getCasesCount()
	{
		string savetag = SecuredData.toBase(countTag);
		
		if (PlayerPrefs.HasKey(savetag))
		{
			string tmpDecr = SecuredData.simpleDecrypt(PlayerPrefs.GetString(savetag));
			int tmp = StringUtils.parseInt(tmpDecr);

			// Temporary mystery fix
			
			if (tmp > 500000)
			{
				// Counts above 500000 read as 0, though the stored value stays unchanged.
				return 0;
			}

			return tmp;
		}
		else
		{
			// The first read creates the entry with an encrypted "0".
			PlayerPrefs.SetString(savetag, SecuredData.simpleEncrypt("0"));
			PlayerPrefs.Save();
			return 0;
		}
	}

	public static void addCases(int c)
	{
		// Adding more than one case first commits the inventory's important values.
		if (c > 1)
			Inventory.getInstance ().CommitImportantValuesChange ();

		// Read-modify-write through getCasesCount, so a stored value above 500000 restarts from 0
		// plus c.
		PlayerPrefs.SetString(SecuredData.toBase(countTag), SecuredData.simpleEncrypt((getCasesCount() + c).ToString()));
		PlayerPrefs.Save();
	}

	public static void setCasesFromCloud(int c)
    {
		// Overwrites the count with the given value instead of adding to it.
		PlayerPrefs.SetString(SecuredData.toBase(countTag), SecuredData.simpleEncrypt(c.ToString()));
		PlayerPrefs.Save();
    }

	public void removeCase()
	{
		// No lower bound here; startOpening calls this only after checking the count is above
		// zero.
		PlayerPrefs.SetString(SecuredData.toBase(countTag), SecuredData.simpleEncrypt((getCasesCount() - 1).ToString()));
		PlayerPrefs.Save();
	}

	public static void resetCases()
    {
		// Sets the count to exactly 2.
		PlayerPrefs.SetString(SecuredData.toBase(countTag), SecuredData.simpleEncrypt("2"));
		PlayerPrefs.Save();
    }

	public static void ClearCases()
	{
		PlayerPrefs.SetString(SecuredData.toBase(countTag), SecuredData.simpleEncrypt("0"));
		PlayerPrefs.Save();
	}

	public static void ClearCasesFromCloud()
	{
		PlayerPrefs.SetString(SecuredData.toBase(countTag), SecuredData.simpleEncrypt("0"));
		PlayerPrefs.Save();
	}

	public void onStart()
	{
		// Starts the cooldown from now, then closes the window.
		setDate();

		closePanel();
	}

	public void reward()
	{
		// canWatch holds the result of the last countCooldown run, from setupTab or openPanel.
		if (canWatch)
		{
			countCooldown();
			// Credits casesInReward cases, refreshes the label and schedules a local notification
			// cooldownInMinutes ahead.
			addCases(casesInReward);
            updateCount();
			StatsManager.getInstance().checkNotification();
			showNotification();
		}
		else
		{
			InfoToast.showToast(translator.getTranslation(Strings.COOLDOWN), 2.0f);
		}
	}

	public static void addAdditionalCase()
	{
		addCases(1);
		// Static, so it can credit a case without a tab instance; it only adds and shows a toast.
		InfoToast.showToast(Translator.getInstance().getTranslation(Strings.MYSTERY_ADDED), 2.0f);
	}

	public void casesReedem(int count)
	{
		addCases(count);
        updateCount();
        closePanel();
        SoundPlayer.getInstance().playResult(true);
		InfoToast.showToast(translator.getTranslation(Strings.ITEM_BOUGHT), 2.0f);
	}

	public void casesReedemFromDownloadCampaign(int count)
	{
		addCases(count);
		updateCount();
		SoundPlayer.getInstance().playResult(true);
		InfoToast.showToast(translator.getTranslation(Strings.MYSTERY_ADDED), 2.0f);
	}

	public void casesReedemFromDailyReward(int count)
	{
		addCases(count);
		updateCount();
		SoundPlayer.getInstance().playResult(true);
		InfoToast.showToast("[DailyReward]" + translator.getTranslation(Strings.MYSTERY_ADDED), 2.0f);
	}

	public void showNotification()
	{
		PlatformUtils.sendLocalNotification(cooldownInMinutes, translator.getTranslation(Strings.NOTIFICATION_TITLE), translator.getTranslation(Strings.NOTIFICATION_TEXT));
	}

	//***mystery video is here ***//
	public void showAd()
	{
		if (canWatch)
		{
			// Uses the "mystery" placement; the callback stores the watch time and closes the
			// panel.
			AdHub.getInstance().showRewardedVideo("mystery", mysteryAdDisplayedCallback);
		}
		else
		{
			InfoToast.showToast(translator.getTranslation(Strings.COOLDOWN), 2.0f);
		}
	}

	public void mysteryAdDisplayedCallback()
    {
		setDate();
		closePanel();
	}

	//*** call mystery , called from opening button suppose ***//
	public void openPanel()
	{
		// Child 5 holds a MenuWindow; the cooldown is rechecked every time it opens.
		transform.GetChild(5).GetComponent<MenuWindow>().open();
		countCooldown();
	}

	public void closePanel()
	{
		
		OfferWall.getInstance().CheckForVirtualCurrencyReward();

		transform.GetChild(5).GetComponent<MenuWindow>().close();
	}

	//call from other functions:
	public void updateCount()
	{
		// The "%" in the translated text becomes the highlighted current count.
		transform.GetChild(0).GetChild(0).GetComponent<Text>().text =
			translator.getTranslation(Strings.MYSTERY_INFO)
			.Replace("%", "<color=#e8ebf0>" + getCasesCount() + "</color>");
	}

	//how to start opening:
	public void startOpening()
	{
		// The open is recorded and the roller started before the count is decremented.
		if (getCasesCount() > 0)
		{
			StatsManager.getInstance().addCaseOpened(cs);
			TabManager.getInstance().openTab(TabManager.OPENING);
			GameObject.Find("roller").GetComponent<OpeningManager>().startOpening(cs);
			opened++;
			removeCase();
		}
		else
		{
			InfoToast.showToast(translator.getTranslation(Strings.NO_CASES), 3.0f);
		}

	}

	public void buyProduct(int count)
	{
		IAPManager iap = GameObject.Find("IAPManager").GetComponent<IAPManager>();

		if (iap != null)
		{
			// Pack sizes map to three consumables: 10, then 30 or 35, then 100; any other count
			// buys nothing.
			if (count == 10)
			{
				iap.BuyConsumable1(this);
			} else if (count == 30 || count == 35 ) {
				iap.BuyConsumable2(this);
			} else if (count == 100)
			{
				iap.BuyConsumable3(this);
			} 
		}
	}
}
