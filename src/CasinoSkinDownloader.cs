/*
 * Keeps a pool of skins for the jackpot, filled from a price service's JSON reply and, when that
 * reply is unusable, from local lists. The constructor seeds the pool from
 * RareSkins.jackpotExpensiveSkins, and getInstance hands out one shared object. downloadList sends
 * the query, and WebQuery then calls parseSkins on success or errorHandler on failure. parseSkins
 * walks the "cheap" and "expensive" arrays through processSkinList, which turns each name and
 * price into a Skin via convertSkin. addToList puts each Skin into this pool and into the
 * JackpotItemsQuery lists. checkDownloadError tops the pool up locally, and getSkinsSet picks from
 * it greedily by price.
 */
using UnityEngine;
using System.Collections.Generic;

using System;
using System.Security.Cryptography;
using System.Linq;

using MiniJSON;

public class CasinoSkinDownloader {

	/// <summary>
	/// Shared instance, created on the first getInstance call.
	/// </summary>
	private static CasinoSkinDownloader instance = null;

	/// <summary>
	/// Pool used by getSkinsSet; sortByPrice leaves it ordered from highest to lowest price.
	/// </summary>
	private List<Skin> items = new List<Skin>();
	private CaseManager caseManager;

	/// <summary>
	/// setUrl fills {version} in the stored template, while downloadList fills {count} only in a
	/// copy, so the template can be reused on every download.
	/// </summary>
	private string url = "https://api.skinprices.example/php_redis/search.php?mode=cheap_expensive&expensive_treshold=3500&expensive_count={count}&version={version}";

	/// <summary>
	/// Set by errorHandler and cleared by parseSkins; checkDownloadError treats it, or a non-empty
	/// lastRespond, as proof that the request has finished.
	/// </summary>
	public bool gotError = false;
	/// <summary>
	/// Raw body of the last successful reply.
	/// </summary>
	public string lastRespond = string.Empty;

	public CasinoSkinDownloader() {
		caseManager = CaseManager.getInstance ();
	
		// Make sure that we have at least possible content in measure of disaster
		foreach (Skin skin in RareSkins.jackpotExpensiveSkins) {
			items.Add (skin);
		}
	}

	public void setUrl(string url) {
		this.url = url.Replace ("{version}", Application.version);
	}

	public static CasinoSkinDownloader getInstance() {
		if (instance == null) {
			instance = new CasinoSkinDownloader ();
		}

		return instance;
	}

	/* Methods to get real skins list using external API */
	public void downloadList() {
		Debug.Log ("Downloading new pool! Items count: " + items.Count);

		float inventoryValue = Inventory.getInstance ().getInventoryValue ();

		// Example: an inventory worth 1000 gives Mathf.RoundToInt(3.33) = 3 sets, while 7500 gives
		// 25, which the cap below lowers to 23; anything under 150 rounds to 0.
		int subcount = Mathf.RoundToInt(inventoryValue / 300); // 1 set for each 300 of inventory value
		if (subcount == 0 && inventoryValue > 250f) { subcount = 1;}
		if (subcount > 23) { subcount = 23; }

		string resultingUrl = url.Replace ("{count}", subcount.ToString());

		// The request is asynchronous, so the pool is only updated later, inside parseSkins.
		WebQuery.getInstance ().sendQuery (resultingUrl, parseSkins, errorHandler, false);
	}

	/// <summary>
	/// The error text is ignored; only the flag is kept for checkDownloadError.
	/// </summary>
	public void errorHandler(string info) {
		gotError = true;
	}

	/// <summary>
	/// Runs only with fewer than 15 pooled skins, a reachable network and a finished request. With
	/// more than 24 inventory skins it draws 25 of them at random with replacement, so duplicates
	/// are possible. Otherwise it adds the 27 fixed skins below, some of which repeat. Every skin
	/// goes through addToList, so skins priced between 9 and 30 also land in the reserve list.
	/// </summary>
	public void checkDownloadError() {
		// If getting new value, but skin count is incorrect - generate local based skins pool
		if (items.Count < 15 && Application.internetReachability != NetworkReachability.NotReachable) {
			if (lastRespond != string.Empty || gotError) {
				Debug.LogError ("JACKPOT ERROR DETECTED - CREATING LOCAL LIST");

				List<Skin> inventory = Inventory.getInstance ().getSkins ();
				if (inventory.Count > 24) {
					// Choosing from inventory 25 skins to make a jackpot from them
					for (int i = 0; i < 25; i++) {
						addToList(inventory[UnityEngine.Random.Range(0, inventory.Count)]);
					}
				} else {
					// Choosing from static values 25 skins to make a jackpot from them
					addToList(new Skin("AK-47", "Elite Build", SkinRarity.BLUE, SkinCondition.FACTORY_NEW, false, false, "chroma2", 1.6f));
					addToList(new Skin("AK-47", "Redline", SkinRarity.PINK, SkinCondition.MINIMAL_WEAR, false, false, "phoenix", 4.8f));
					addToList(new Skin("AK-47", "Vulcan", SkinRarity.RED, SkinCondition.FIELD_TESTED, false, false, "huntsman", 23.0f));
					addToList(new Skin("AWP", "Worm God", SkinRarity.VIOLET, SkinCondition.MINIMAL_WEAR, false, false, "falchion", 1.0f));
					addToList(new Skin("AWP", "Corticera", SkinRarity.PINK, SkinCondition.MINIMAL_WEAR, false, false, "esports2014", 5.6f));
					addToList(new Skin("AWP", "Redline", SkinRarity.PINK, SkinCondition.MINIMAL_WEAR, false, false, "winterOffensive", 11.7f));
					addToList(new Skin("Five-SeveN", "Monkey Business", SkinRarity.PINK, SkinCondition.FIELD_TESTED, false, false, "chroma2", 1.5f));
					addToList(new Skin("FAMAS", "Pulse", SkinRarity.VIOLET, SkinCondition.FACTORY_NEW, true, false, "winterOffensive", 5.0f));
					addToList(new Skin("MAC-10", "Neon Rider", SkinRarity.RED, SkinCondition.MINIMAL_WEAR, false, false, "chroma2", 3.7f));
					addToList(new Skin("M4A1-S", "Guardian", SkinRarity.PINK, SkinCondition.MINIMAL_WEAR, false, false, "winterOffensive", 6.0f));
					addToList(new Skin("P90", "Asiimov", SkinRarity.RED, SkinCondition.MINIMAL_WEAR, false, false, "breakout", 10.33f));
					addToList(new Skin("Galil AR", "Eco", SkinRarity.PINK, SkinCondition.MINIMAL_WEAR, false, false, "chroma2", 4.5f));
					addToList(new Skin("Galil AR", "Chatterbox", SkinRarity.RED, SkinCondition.WELL_WORN, false, false, "chroma", 2.5f));
					addToList(new Skin("SCAR-20", "Cardiac", SkinRarity.PINK, SkinCondition.MINIMAL_WEAR, false, false, "vanguard", 2.75f));
					addToList(new Skin("Desert Eagle", "Hypnotic", SkinRarity.PINK, SkinCondition.FACTORY_NEW, false, false, "weaponcase1", 6.5f));
					addToList(new Skin("M4A1-S", "Bright Water", SkinRarity.VIOLET, SkinCondition.MINIMAL_WEAR, false, false, "bravo", 3.0f));
					addToList(new Skin("M4A4", "Asiimov", SkinRarity.RED, SkinCondition.WELL_WORN, false, false, "winterOffensive", 28.0f));
					addToList(new Skin("MAC-10", "Graven", SkinRarity.VIOLET, SkinCondition.MINIMAL_WEAR, false, false, "bravo", 4.0f));

					addToList(new Skin("AK-47", "Elite Build", SkinRarity.BLUE, SkinCondition.FACTORY_NEW, false, false, "chroma2", 1.6f));
					addToList(new Skin("AK-47", "Redline", SkinRarity.PINK, SkinCondition.MINIMAL_WEAR, false, false, "phoenix", 4.8f));
					addToList(new Skin("AK-47", "Vulcan", SkinRarity.RED, SkinCondition.FIELD_TESTED, false, false, "huntsman", 23.0f));
					addToList(new Skin("AWP", "Worm God", SkinRarity.VIOLET, SkinCondition.MINIMAL_WEAR, false, false, "falchion", 1.0f));
					addToList(new Skin("AWP", "Corticera", SkinRarity.PINK, SkinCondition.MINIMAL_WEAR, false, false, "esports2014", 5.6f));
					addToList(new Skin("AWP", "Redline", SkinRarity.PINK, SkinCondition.MINIMAL_WEAR, false, false, "winterOffensive", 11.7f));
					addToList(new Skin("Five-SeveN", "Monkey Business", SkinRarity.PINK, SkinCondition.FIELD_TESTED, false, false, "chroma2", 1.5f));
					addToList(new Skin("R8 Revolver", "Fade", SkinRarity.RED, SkinCondition.FIELD_TESTED, false, false, "revolver", 13.8f));
					addToList(new Skin("PP-Bizon", "Fuel Rod", SkinRarity.VIOLET, SkinCondition.MINIMAL_WEAR, false, false, "revolver", 1.9f));
				}
			}
		}
	}

	/// <summary>
	/// Stores the reply and clears the error flag before parsing, so even a reply that is not a
	/// JSON object counts as an answer for checkDownloadError; in that case nothing is added, but
	/// the pool is still re-sorted.
	/// </summary>
	public void parseSkins(string text) {
		lastRespond = text;
		gotError = false;

		var json = Json.Deserialize (text) as Dictionary<string, object>;
		if (json != null) {
			processSkinList (json, "cheap");
			processSkinList (json, "expensive");
		}

		Debug.Log ("Casino items pool size: " + items.Count);
		writeList ();
	}

	// Uncovering key for processing
	public void processSkinList(Dictionary<string, object> json, string listName) {
		List<object> list = new List<object> ();
		list = (List<object>)json [listName];

		for (int i = 0; i < list.Count; i++) {
			Dictionary<string, object> elem = (Dictionary<string, object>)list [i];
			foreach (KeyValuePair<string, object> skinEntry in elem) {
				string code = skinEntry.Key;
				float price = 0f;

				// A plain number is taken as cents, so "1250" becomes 12.5. Otherwise the value
				// must be an object whose "value" field is used as is. Without that field the
				// price stays 0, because TryParse already set it to 0.
				if (float.TryParse (skinEntry.Value.ToString (), out price)) {
					price = price / 100f; // Convert cents to dollars
				} else {
					Dictionary<string, object> info = (Dictionary<string, object>)skinEntry.Value;
					if (info != null && info.ContainsKey ("value")) {
						price = (float)Convert.ToDouble (info ["value"]);
					}

				}

				// Convert to euros to use one currency over game
				price = CurrencyManager.dollarToEuro(price);

				// Once unrolled and measured, process it's content
				convertSkin(code, price);
			}
		}
	}

	/// <summary>
	/// Parses names such as "StatTrak AK-47 | Redline (Field-Tested)". The flag text is removed
	/// first, giving "AK-47 | Redline (Field-Tested)". Then the model "AK-47" is cut off, leaving
	/// "Redline (Field-Tested)", and then the skin name "Redline", leaving " (Field-Tested)" for
	/// the condition check. Skins whose model is unknown, or whose non-knife ID has no case, are
	/// dropped.
	/// </summary>
	public void convertSkin(string code, float price) {
		string fullName = code;

		bool isKnife = false;
		bool isStatTrak = false;
		bool isSouvenir = false;

		if (code.Contains ("StatTrak")) {
			isStatTrak = true;

			code = code.Replace (" StatTrak ", string.Empty).Replace("StatTrak ", string.Empty).Replace("StatTrak", string.Empty); // Removing statTrak sting from result string
		}

		if (code.Contains ("Souvenir")) {
			isSouvenir = true;

			code = code.Replace (" Souvenir ", string.Empty).Replace("Souvenir ", string.Empty).Replace("Souvenir", string.Empty); // Removing united souvenir id from the string
		}

		string model = code.Split (new string[] { " | " }, StringSplitOptions.None)[0]; // Getting name of the skin
		// Replace removes every occurrence of the model text, not just the leading one.
		code = code.Replace (model, string.Empty).Replace (" | ", string.Empty); // Removing model and divider from the name

		model = model.Replace ("+", " "); 

		// A type of "Weapon" marks a model this game has no skin for, so the entry is logged and
		// skipped.
		if (WeaponUtils.getWeaponType (model) == "Weapon") {
			Debug.LogError ("Skin " + fullName + " not found"); // No such skin in the game, ignoring
			return; // The weapon is not skin at all
		}

		if (WeaponUtils.getWeaponType (model) == "Knife") {
			// Special return for knifes
			isKnife = true;
		}

		string skinName = code.Split (new string[] { " (" }, StringSplitOptions.None) [0]; // Getting skin name by split on " ("
		code = code.Replace (skinName, string.Empty); // Removing skin name from the string

		skinName = skinName.Replace ("+", " ");

		// Generic skin for any kind of skin
		Skin skin = new Skin (model, skinName);
		skin.setStatTrak (isStatTrak);
		skin.setSouvenir (isSouvenir);

		// Checking case which possibly contains this skin
		string skinId = skin.getID ();
		// Knives skip the case lookup and get GOLD rarity with no case name. Other skins copy
		// their rarity from the case that CaseManager finds for the ID.
		if (isKnife) {
			skin.setCaseName (string.Empty);
			skin.setSkinRarity (SkinRarity.GOLD);
		} else {
			Case containingCase = caseManager.getCaseBySkinID (skinId);
			if (containingCase == null) {
				Debug.Log ("Case to null");
				return;
			}
			skin.setCaseName (containingCase.shortName);
			skin.setSkinRarity(containingCase.getSkinByID(skinId).getSkinRarity ()); // Rarity from case
		}

		skin.setPrice (price);

		// Processing skin condition
		if (code.Contains ("Factory New")) {
			skin.setCondition (SkinCondition.FACTORY_NEW);
		} else if (code.Contains ("Minimal Wear")) {
			skin.setCondition (SkinCondition.MINIMAL_WEAR);
		} else if (code.Contains ("Field-Tested")) {
			skin.setCondition (SkinCondition.FIELD_TESTED);
		} else if (code.Contains ("Well-Worn")) {
			skin.setCondition (SkinCondition.WELL_WORN);
		} else if (code.Contains ("Battle-Scarred")) {
			skin.setCondition (SkinCondition.BATTLE_SCARRED); 
		}

		addToList (skin);
	}

	/// <summary>
	/// Prices are in euros by now. Example: 12.0 goes into the reserve list, while 9.0 and 30.0 do
	/// not, because both bounds are exclusive. Every skin, reserved or not, is appended to
	/// JackpotItemsQuery.items and to the local pool.
	/// </summary>
	private void addToList(Skin skin) {
		if (skin.getPrice () > 9f && skin.getPrice () < 30f) { // Expensive skin price limits: add to reserved list
			JackpotItemsQuery.reserveSkins.Add (skin);
		}
		JackpotItemsQuery.items.Add (skin);

		items.Add (skin);
	}

	/// <summary>
	/// Takes a value in coins, converts it to euros and walks the pool from most to least
	/// expensive, taking each skin that still fits. Example: 20 euros against prices 28, 15, 6, 4,
	/// 1 takes 15 (sum 15), skips 6 (21 &gt; 20), then takes 4 (19) and 1 (20). Returns null when
	/// the pool holds 5 skins or fewer.
	/// </summary>
	public List<Skin> getSkinsSet(float value) {
		sortByPrice ();
		value = value / AppSettings.coinsInOneEuro; // Making math based on euro values

		// Simple O(n) algorithm to get skin set
		// Assumption: skins array is sorted by price
		if (items != null && items.Count > 5) {
			// Pool is valid, find best set
			float summarizedValue = 0f;
			List<Skin> result = new List<Skin> ();

			foreach (Skin skin in items) {
				if (summarizedValue + skin.getPrice () <= value) {
					result.Add (skin);
					summarizedValue += skin.getPrice ();
				}
			}

			return result;
		} else {
			return null;
		}
	}

	/* TESTING OUTPUT */

	public int getListSize() {
		return items.Count;
	}

	/// <summary>
	/// Only re-sorts the pool.
	/// </summary>
	public void writeList() {
		sortByPrice ();
	}
		
	/* SERVICE */
	public void sortByPrice() {
		List<KeyValuePair<Skin, float>> skinAndPrice = new List<KeyValuePair<Skin, float>> ();
		foreach (Skin skin in items) {
			skinAndPrice.Add (new KeyValuePair<Skin, float> (skin, skin.getPrice ()));
		}

		List<KeyValuePair<Skin, float>> sortedSkins = skinAndPrice.ToList ();
		sortedSkins.Sort ((firstPair, nextPair) => {
			return firstPair.Value.CompareTo (nextPair.Value);
		});

		items.Clear ();
		foreach (KeyValuePair<Skin, float> skinPair in sortedSkins) {
			items.Add (skinPair.Key);
		}

		items.Reverse ();
	}
}
